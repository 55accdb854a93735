namespace DorteRia
{
	// The code names no value: PrefabStorage's entries came from the inspector.
	public enum PrefabStorageType
	{
	}
}
