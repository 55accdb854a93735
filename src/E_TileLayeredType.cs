// Y + A/B in the level string (BoardCellData.ConvertServerTokenToClientEnumForTileLayered)
public enum E_TileLayeredType
{
	NONE = 0,
	GRASS,
	CARPET,
}
