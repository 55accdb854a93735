/// <summary>
/// Block property set adding double-click activation and post-affect popping flags.
/// </summary>
public class SpecialBlockPropertyBase : BlockPropertyBase
{
    public bool isActivatableByDoubleClick;
    public bool isPostAffect;

    public SpecialBlockPropertyBase()
    {
    }
}
