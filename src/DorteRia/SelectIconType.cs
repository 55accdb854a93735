namespace DorteRia {
	// furniture table "type": 1 = a piece of furniture, 2 = paint (wall/floor, no appear animation)
	public enum SelectIconType {
		NORMAL = 1,
		PAINT = 2
	}
}
