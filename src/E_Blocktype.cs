// B + A..N in the level string, in that order (BoardCellData.ConvertServerTokenToClientEnumForBlock); the last three are made by the game only
public enum E_Blocktype
{
	NONE = 0,
	NORMAL,
	BOOMERANG,
	HORIZONTAL,
	VERTICAL,
	BOMB,
	BRINGDOWN,
	BOX,
	RAINBOW,
	WOODBLOCK,
	SHIELD,
	BUBBLE,
	JACKINTHEBOX,
	BIGPLATE,
	GAMCHO,
	BONUSBOMB,
	BIGBONUSBOMB,
	TOYBALL,
}
