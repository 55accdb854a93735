/*
 * Bonus bomb special block created stable and idle; engine-requested pops pass false for both near
 * and skill flags.
 */
using DorteRia;

public class BonusBombBlock : SpecialBlockBase
{
    public BonusBombBlock()
    {
        type = E_Blocktype.BONUSBOMB;
        _property = Properties.BONUSBOMB_BLOCK;
        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetSkin()
    {
        base.SetSkin();
    }

    public override void SetPopByEngine()
    {
        SetPop(false, false);
    }
}
