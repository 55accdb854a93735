/// <summary>
/// Skill type enum that declares no members; its default value is 0.
/// </summary>
public enum E_SkillType
{
}
