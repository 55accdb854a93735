/*
 * Boomerang special block that plays its make effects once the level has started, and returns to
 * idle after a state animation ends in the stable state.
 */
using DorteRia;
using Spine;

public class BoomerangBlock : SpecialBlockBase
{
    public BoomerangBlock()
    {
        type = E_Blocktype.BOOMERANG;
        _property = Properties.BOOMERANG_BLOCK;
        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    protected override void OnAnimationCompleteForSpine(TrackEntry trackEntry)
    {
        // Completion events count only while a state animation is flagged; clearing the flag makes
        // repeated events no-ops.
        if (!_bStateAnimationPlaying)
            return;
        _bStateAnimationPlaying = false;
        switch (_enumGeneralState)
        {
            case E_BlockState.STABLE:
                PlayIdleAnimation();
                break;
        }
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
