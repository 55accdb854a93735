/// <summary>
/// States of a tile layer, starting with STABLE at value 0.
/// </summary>
public enum E_TileLayeredState
{
	STABLE = 0,
	POPPING,
	READYTODISPOSE,
}
