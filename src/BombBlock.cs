/*
 * Bomb special block that starts stable and idle and uses the shared bomb property set.
 */
using DorteRia;

public class BombBlock : SpecialBlockBase
{
    public BombBlock()
    {
        type = E_Blocktype.BOMB;
        _property = Properties.BOMB_BLOCK;
        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetSkin()
    {
        base.SetSkin();
        // Make sound and animation play only after the level has started.
        if (GameState.Instance.IsLevelStarted)
        {
            PlayMakeSound();
            PlayMakeAnimation();
        }
    }
}
