/*
 * Fills the tile, tile-layer and block-layer property objects with skin and animation names and
 * with the rules each layer sets. These rules cover the isPrevent flags for drop, swap and match,
 * hammer and near-pop behaviour, and obstacle status. Properties keeps one shared instance of
 * each.
 */
using UnityEngine;

public class NormalTileProperty : TilePropertyBase
{
    public NormalTileProperty()
    {
        skinnamebase = "TILE";
    }
}

public class PipeTileProperty : TilePropertyBase
{
    public PipeTileProperty()
    {
        animation_prefix = "PIPE";

        skinnamebase = "PIPE";
        isSpine = true;
    }
}

/// <summary>
/// Neither poppable nor single-hammerable, and its make animation is named START.
/// </summary>
public class CarpetTileLayeredProperty : TileLayeredPropertyBase
{
    public CarpetTileLayeredProperty()
    {
        SFX_MAKE = E_SoundType.OBSTACLE_CARPET_MAKE;

        animation_prefix = "CARPET";
        animation_idle = "IDLE";
        animation_make = "START";

        skinnamebase = "CARPET";
        iconnamebase = "CARPET";
        isSpine = true;

        isPoppable = false;
        isSingleHammerable = false;
    }
}

/// <summary>
/// Sets isPreventDrop and isPreventSwap but leaves isPreventMatch false. Neighbouring pops do not
/// affect it.
/// </summary>
public class SpringJailBlockLayeredProperty : BlockLayeredPropertyBase
{
    public SpringJailBlockLayeredProperty()
    {
        SFX_POP = E_SoundType.NONE;

        animation_prefix = "ROPE";
        animation_pop = "POP";
        animation_idle = "IDLE";

        skinnamebase = "ROPE";
        iconnamebase = "ROPE";
        isSpine = true;


        isPreventDrop = true;
        isPreventSwap = true;
        isPreventMatch = false;
        isSingleHammerable = true;

        isAffectableByNear = false;

        IsObstacle = true;

        default_level = 1;

        IsCollectEffect = true;
    }
}

/// <summary>
/// Sets all three isPrevent flags. It is affected by neighbouring pops, including those caused by
/// skills.
/// </summary>
public class SlimeBlockLayeredProperty : BlockLayeredPropertyBase
{
    public SlimeBlockLayeredProperty()
    {
        SFX_POP = E_SoundType.NONE;

        animation_prefix = "JELLY";
        animation_pop = "POP";
        animation_idle = "IDLE";

        skinnamebase = "JELLY";
        iconnamebase = "SLIME_BEAR";
        isSpine = true;

        isPreventDrop = true;
        isPreventSwap = true;
        isPreventMatch = true;
        isSingleHammerable = true;

        isAffectableByNear = true;
        isAffectableByNearPoppedBySkill = true;

        IsObstacle = true;

        default_level = 1;
    }
}

/// <summary>
/// Sets only isPreventSwap among the isPrevent flags. It is the only layer here with a bounce
/// animation, and it assigns no default_level.
/// </summary>
public class IceBlockLayeredProperty : BlockLayeredPropertyBase
{
	public IceBlockLayeredProperty()
    {
        SFX_POP = E_SoundType.OBSTACLE_ICE_POP;

		animation_prefix = "ICE";
        animation_pop = "POP";
        animation_idle = "IDLE";
		animation_bounce = "BOUNCE";

		skinnamebase = "ICE";
		iconnamebase = "ICE";
		isSpine = true;

		isPreventDrop = false;
		isPreventSwap = true;
		isPreventMatch = false;
		isSingleHammerable = true;

		isAffectableByNear = false;
		isAffectableByNearPoppedBySkill = false;

		IsObstacle = true;

        IsCollectEffect = true;
    }
}
