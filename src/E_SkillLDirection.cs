/// <summary>
/// Four compass directions in clockwise order, starting with NORTH at value 0.
/// </summary>
public enum E_SkillLDirection
{
	NORTH,
	EAST,
	SOUTH,
	WEST,
}
