/*
 * Horizontal special block, built stable and idle; when created during a started level it plays
 * its make sound and animation.
 */
using DorteRia;

public class HorizontalBlock : SpecialBlockBase
{
    public HorizontalBlock()
    {
        type = E_Blocktype.HORIZONTAL;
        _property = Properties.HORIZONTAL_BLOCK;
        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetSkin()
    {
        base.SetSkin();
        if (GameState.Instance.IsLevelStarted)
        {
            PlayMakeSound();
            PlayMakeAnimation();
        }
    }
}
