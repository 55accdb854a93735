// M + A in the level string (BoardCellData.ConvertServerTokenToClientEnumForETC)
public enum E_MissionType
{
	NONE = 0,
	GOLDBAR,
}
