/*
 * Grass layer whose animation names end in the current health, with a hidden-tile pop effect at
 * its position each time it pops.
 */
using DorteRia;
using UnityEngine;

public class GrassTileLayered : TileLayeredBase
{
    public GrassTileLayered() : base()
    {
        type = E_TileLayeredType.GRASS;
        
        _property = Properties.SAND_TILELAYERED;
        _enumGeneralState = E_TileLayeredState.STABLE;
    }

    protected override void SetPoppingState()
    {
        // The base pops before it lowers health, so at health 2 the Mecanim pop plays
        // "prefix+pop_2" and the next idle uses "_1".
        base.SetPoppingState();
        
        Singleton<GameEffectManager>.Instance.AddHiddenTilePopEffect(_fx, _fy);
    }

    protected override string GetPopAnimationName()
    {
        return _property.animation_prefix + _property.animation_pop +"_" + health;
    }

    protected override string GetIdleAnimationName()
    {
        return _property.animation_idle + "_" + health;
    }

    protected override string GetIdleAnimationForSpine()
    {
        return _property.animation_prefix + _property.animation_idle + "_" + health;
    }
}
