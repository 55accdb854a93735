// L + A/B/C in the level string (BoardCellData.ConvertServerTokenToClientEnumForBlockLayered)
public enum E_BlockLayeredType
{
	NONE = 0,
	SPRINGJAIL,
	SLIME,
	ICE,
}
