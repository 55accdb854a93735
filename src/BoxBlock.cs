/*
 * Defines a box block whose idle and pop animation names vary with its remaining health. Its pop
 * sound is given the health value and is skipped when the type has no pop sound. Every pop
 * animation also adds a jelly effect at the block's position.
 */
using DorteRia;
using UnityEngine;

public class BoxBlock : BlockBase
{
    public BoxBlock()
    {
        type = E_Blocktype.BOX;
        _property = Properties.BOX_BLOCK;

        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    protected override string GetPopAnimationName()
    {
        return _property.animation_pop + "_" + health;
    }

    protected override string GetPopAnimationNameFroSpine()
    {
        return _property.animation_prefix + _property.animation_pop + "_" + health;
    }

    protected override string GetIdleAnimationName()
    {
        return _property.animation_idle + "_" + health;
    }

    protected override string GetIdleAnimationForSpine()
    {
        return _property.animation_prefix + _property.animation_idle + "_" + health;
    }

    protected override void PlayPopSound()
    {
        if (_property.SFX_POP == E_SoundType.NONE)
        {
            return;
        }

        // Health is passed along with the sound type, so the sound call can respond to the damage
        // level.
        Singleton<GameSoundManager>.Instance.PlaySFX(_property.SFX_POP, health);
    }

    protected override void PlayPopAnimation()
    {
        base.PlayPopAnimation();

        // 젤리효과
        Singleton<GameEffectManager>.Instance.AddJellyPopEffect(x, y);
    }
}
