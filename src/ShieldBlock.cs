/*
 * Shield obstacle whose idle and pop animation names carry its health as a suffix and whose pop
 * adds a shield effect at its position.
 */
using DorteRia;

public class ShieldBlock : BlockBase
{
    public ShieldBlock()
    {
        this.type = E_Blocktype.SHIELD;
        this._property = Properties.SHIELD_BLOCK;
        this._enumGeneralState = E_BlockState.STABLE;
        this._enumMovingState = E_BlockMovingState.IDLE;
    }

    protected override string GetPopAnimationName()
    {
        // E.g. health 2 with pop name P gives P_2; the spine variant prepends the property prefix.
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
        // The effect is placed at the block's display coordinates.
        GameEffectManager.Instance.AddShieldPopEffect(this.x, this.y);
    }
}
