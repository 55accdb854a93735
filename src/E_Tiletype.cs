// T + A/B in the level string (BoardCellData.ConvertServerTokenToClientEnumForTile)
public enum E_Tiletype
{
	NONE = 0,
	NORMAL,
	PIPE,
}
