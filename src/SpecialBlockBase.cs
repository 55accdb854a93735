/*
 * Common base for special blocks; it reads two flags from a SpecialBlockPropertyBase and reports
 * special pops to the board either as popping starts or when it completes.
 */
using DorteRia;

public class SpecialBlockBase : BlockBase
{
    public SpecialBlockBase()
    {
    }

    public bool IsActivatableByDoubleClick()
    {
        SpecialBlockPropertyBase spbp = _property as SpecialBlockPropertyBase;
        return (spbp != null && spbp.isActivatableByDoubleClick);
    }

    public bool IsPostAffect()
    {
        SpecialBlockPropertyBase spbp = _property as SpecialBlockPropertyBase;
        return (spbp != null && spbp.isPostAffect);
    }

    protected override void SetPoppingState()
    {
        base.SetPoppingState();

        // Immediate blocks report when popping starts at zero health; post-affect ones wait for
        // completion, and the user flag is cleared after reporting.
        if (!IsPostAffect() && IsPoppingState() && this.health <= 0 && this.boardcell != null)
        {
            this.boardcell._board.OnSpecialPop(this.boardcell, this);
            isPopByUser = false;
            this.boardcell._board.OnPoppedBySkill(this.boardcell);
        }
    }

    protected override void SetPoppingStateComplete()
    {
        if (this.IsPostAffect() && this.health <= 0 && this.boardcell != null)
        {
            this.boardcell._board.OnSpecialPop(this.boardcell, this);
            isPopByUser = false;
        }
        base.SetPoppingStateComplete();
    }

    public override void SetPopByUser()
    {
        // The user flag is set before the base pop runs.
        isPopByUser = true;
        base.SetPopByUser();
    }
}
