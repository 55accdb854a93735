/// <summary>
/// States of a layered block; STABLE comes first, with value 0.
/// </summary>
public enum E_BlockLayeredState
{
	STABLE = 0,
	POPPING,
	INVINCIBLE,
	READYTODISPOSE,
}
