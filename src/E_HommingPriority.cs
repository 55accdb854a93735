// Board.GetHommingTarget takes the lowest value first; 0 (bring-down object) gets the special check of Board.CheckInSecondaryList
public enum E_HommingPriority
{
	BRINGDOWNOBJECT = 0,
	BIGPLATE,
	JACKINTHEBOX,
	BOX,
	BUBBLE,
	JAMTILE,
	HIDDENOBJECT,
	HIDDENOBJECTSINGLESIZE,
	OBSTACLEMISSION,
	NORMALBLOCKMISSION,
	OBSTACLE,
	NORMALBLOCK,
	SPECIALBLOCK,
	NONE,
}
