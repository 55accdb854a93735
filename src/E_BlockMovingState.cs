/// <summary>
/// Movement states of a block; IDLE, with value 0, is the default.
/// </summary>
public enum E_BlockMovingState
{
	IDLE = 0,
	DROPPING,
	BOUNCING,
	CUSTOMTARGET,
}
