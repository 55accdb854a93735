/*
 * Big bonus bomb special block, created stable and idle with its shared property set.
 */
using DorteRia;

public class BigBonusBombBlock : SpecialBlockBase
{
    public BigBonusBombBlock()
    {
        type = E_Blocktype.BIGBONUSBOMB;
        _property = Properties.BIGBONUSBOMB_BLOCK;
        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetSkin()
    {
        base.SetSkin();
    }

    /// <summary>
    /// Engine-requested pops pass false for both the near and the skill flags.
    /// </summary>
    public override void SetPopByEngine()
    {
        SetPop(false, false);
    }
}
