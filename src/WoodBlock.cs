/*
 * Wood box obstacle whose animation names end in its health, e.g. idle at health 3 becomes the
 * idle name plus _3, and whose pop adds a wood box effect.
 */
using DorteRia;

public class WoodBlock : BlockBase
{
    public WoodBlock()
    {
        this.type = E_Blocktype.WOODBLOCK;
        this._property = Properties.WOODBLOCK_BLOCK;
        this._enumGeneralState = E_BlockState.STABLE;
        this._enumMovingState = E_BlockMovingState.IDLE;
    }

    protected override string GetPopAnimationName()
    {
        return this._property.animation_pop + "_" + this.health;
    }

    protected override string GetPopAnimationNameFroSpine()
    {
        return this._property.animation_prefix + this._property.animation_pop + "_" + this.health;
    }

    protected override string GetIdleAnimationName()
    {
        return this._property.animation_idle + "_" + this.health;
    }

    protected override string GetIdleAnimationForSpine()
    {
        return this._property.animation_prefix + this._property.animation_idle + "_" + this.health;
    }

    protected override void PlayExternalPopAnimation()
    {
        // The effect receives the current health along with the position.
        GameEffectManager.Instance.AddWoodBoxPopEffect(this.x, this.y, this.health);
    }
}
