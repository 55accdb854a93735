/// <summary>
/// Static tuning values for skill speeds and rainbow pop delay.
/// </summary>
public class GameSkillConfig
{
	public static float SKILL_LINE_REMOVE_SPEED = 1200f * 2f;
	public static float SKILL_RAINBOW_NORMAL_DELAY = 0.1f;
    public static float SKILL_WILDWILD_SPEED = 1200f;
}
