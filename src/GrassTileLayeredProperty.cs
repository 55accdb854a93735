/*
 * Configures the base tile-layer property with its pop sound, Spine animation and skin names, and
 * flags it poppable and single-hammerable.
 */
using UnityEngine;
using DorteRia;

public class GrassTileLayeredProperty : TileLayeredPropertyBase
{
    public GrassTileLayeredProperty() : base()
    {
        SFX_POP = E_SoundType.OBSTACLE_GLASS_POP;
  
        animation_prefix = "HIDDENTILE";
        animation_pop = "POP";
        animation_idle = "IDLE";
        skinnamebase = "HIDDEN";
        isSpine = true;
        isPoppable = true;
        isSingleHammerable = true;
    }
}
