/*
 * Defines the fixed per-type data for blocks. Each block property class is only a constructor that
 * fills inherited fields of BlockPropertyBase or SpecialBlockPropertyBase: sounds, Spine
 * animation, skin and icon names, drop, swap, match, pop and hammer flags, near-pop rules,
 * obstacle status and default color, level, direction and distance. A field a constructor leaves
 * unassigned keeps the value its base class gives it. Properties then creates one instance of
 * each, plus the tile and layered property classes and GoldBarProperty, as static fields shared by
 * every reader.
 */
using UnityEngine;

/// <summary>
/// Not swappable, matchable or poppable, yet swap-forced, droppable and single-hammerable, and its
/// pop reaches tiles but not neighbours. Unlike BonusBombBlockProperty it sets isPostAffect and
/// uses the TNT skin. It assigns no animation_prefix or isSpine, so those keep the
/// SpecialBlockPropertyBase values.
/// </summary>
public class BigBonusBombBlockProperty : SpecialBlockPropertyBase
{
    public BigBonusBombBlockProperty()
    {
        SFX_MAKE = E_SoundType.BLOCK_MATCH_SPECIAL;

        animation_make = "MAKE";
        animation_idle = "BONUSIDLE";
        animation_pop = "POP";

        skinnamebase = "TNT";

        isPreventCarpet = false;
        isShufflable = false;
        isDroppable = true;
        isSwappable = false;
        isMatchable = false;
        isPoppable = false;
        isSwapForced = true;
        isSingleHammerable = true;

        isPopAffectNear = false;
        isAffectableByNear = false;
        isPopAffectTile = true;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        isActivatableByDoubleClick = false;
        isPostAffect = true;
    }
}

/// <summary>
/// An obstacle that is neither droppable nor swappable but is poppable and has isAffectableByNear
/// set. Its default_level of 7 is the only default above 1 in this file, and isJackInTheBoxable is
/// cleared.
/// </summary>
public class BigPlateBlockProperty : BlockPropertyBase
{
    public BigPlateBlockProperty()
    {
        SFX_POP = E_SoundType.OBSTACLE_LIPSTICK_COLLECT;

        animation_prefix = string.Empty;
        animation_pop = "POP";
        animation_idle = "IDLE";

        skinnamebase = "BIGPLATE";
        iconnamebase = "BIGPLATE";
        isSpine = true;

        isJackInTheBoxable = false;
        isShufflable = false;
        isDroppable = false;
        isSwappable = false;
        isMatchable = false;
        isPoppable = true;
        isSwapForced = false;
        isSingleHammerable = true;

        isPopAffectNear = false;
        isAffectableByNear = true;
        isPopAffectTile = false;

        IsObstacle = true;

        default_color = 0;
        default_level = 7;

        default_direction = 0;
        default_distance = 0;

        IsCollectEffect = true;
    }
}

/// <summary>
/// A swappable, swap-forced special that can be activated by double click and whose pop affects
/// neighbours and tiles. Among the swappable specials in this file, it is the only one with
/// isPostAffect true.
/// </summary>
public class BombBlockProperty : SpecialBlockPropertyBase
{
    public BombBlockProperty()
    {
        SFX_MAKE = E_SoundType.BLOCK_MATCH_SPECIAL;

        animation_prefix = "BOMB";
        animation_make = "MAKE";
        animation_idle = "IDLE";
        animation_pop = "POP";
        animation_hint = "HINT";

        // BOMB_SPINE is also the skin of BonusBomb, Horizontal and Vertical, and those types
        // differ in their animation prefix and animation names.
        skinnamebase = "BOMB_SPINE";
        iconnamebase = "BOMB";
        isSpine = true;

        isPreventCarpet = false;
        isShufflable = false;
        isDroppable = true;
        isSwappable = true;
        isMatchable = false;
        isSwapForced = true;
        isSingleHammerable = true;

        isPopAffectNear = true;
        isAffectableByNear = false;
        isPopAffectTile = true;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        isActivatableByDoubleClick = true;
        isPostAffect = true;
        IsCollectEffect = true;
        isStaticIdle = false;
    }
}

/// <summary>
/// Has the same flag set as BigBonusBombBlockProperty except that isPostAffect is false. It also
/// sets isSpine and isStaticIdle and takes the BONUSBOMB animation prefix.
/// </summary>
public class BonusBombBlockProperty : SpecialBlockPropertyBase
{
    public BonusBombBlockProperty()
    {
        SFX_MAKE = E_SoundType.BLOCK_MATCH_SPECIAL;

        animation_prefix = "BONUSBOMB";
        animation_make = "MAKE";
        animation_idle = "IDLE";
        animation_pop = "POP";

        skinnamebase = "BOMB_SPINE";

        isSpine = true;
        isPreventCarpet = false;
        isShufflable = false;
        isDroppable = true;
        isSwappable = false;
        isMatchable = false;
        isPoppable = false;

        isSwapForced = true;

        isSingleHammerable = true;

        isPopAffectNear = false;
        isAffectableByNear = false;
        isPopAffectTile = true;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        isActivatableByDoubleClick = false;
        isPostAffect = false;
        isStaticIdle = false;
    }
}

/// <summary>
/// Uses the PLANE animation prefix with the WILD_SPINE skin it shares with RainbowBlockProperty,
/// and an empty pop animation as Rainbow has. Unlike Rainbow, it is swap-forced and can be
/// activated by double click.
/// </summary>
public class BoomerangBlockProperty : SpecialBlockPropertyBase
{
    public BoomerangBlockProperty()
    {
        SFX_MAKE = E_SoundType.BLOCK_MATCH_SPECIAL;

        animation_prefix = "PLANE";
        animation_make = "MAKE";
        animation_idle = "IDLE";
        animation_pop = string.Empty;
        animation_hint = "HINT";

        skinnamebase = "WILD_SPINE";
        iconnamebase = "PLANE";
        isSpine = true;

        isPreventCarpet = false;
        isShufflable = false;
        isDroppable = true;
        isSwappable = true;
        isMatchable = false;
        isSwapForced = true;
        isSingleHammerable = true;

        isPopAffectNear = true;
        isAffectableByNear = false;
        isPopAffectTile = true;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        isActivatableByDoubleClick = true;
        isPostAffect = false;
        IsCollectEffect = true;
        isStaticIdle = false;
    }
}

/// <summary>
/// Both sounds are NONE, and it is swappable but not swap-forced. It is the only
/// SpecialBlockPropertyBase type here with isSingleHammerable false. It assigns no
/// animation_prefix, isSpine or IsObstacle, so those keep their base values.
/// </summary>
public class ToyBallBlockProperty : SpecialBlockPropertyBase
{
    public ToyBallBlockProperty()
    {
        SFX_POP = E_SoundType.NONE;
        SFX_MAKE = E_SoundType.NONE;

        animation_make = "MAKE";
        animation_idle = "IDLE";
        animation_pop = "POP";

        skinnamebase = "BOOMERANG";
        isPreventCarpet = false;
        isShufflable = false;
        isDroppable = true;
        isSwappable = true;
        isMatchable = false;
        isSwapForced = false;
        isSingleHammerable = false;

        isPopAffectNear = true;
        isAffectableByNear = false;
        isPopAffectTile = true;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        isActivatableByDoubleClick = false;
        isPostAffect = false;
    }
}

/// <summary>
/// Shares the BOMB2 prefix and every flag with VerticalBlockProperty and differs only in its
/// HORIZONTAL-suffixed animation names and icon. These two are the only types here that set
/// animation_countdown and extraPopDelay, both with a delay of 0.2f.
/// </summary>
public class HorizontalBlockProperty : SpecialBlockPropertyBase
{
    public HorizontalBlockProperty()
    {
        SFX_MAKE = E_SoundType.BLOCK_MATCH_SPECIAL;

        animation_prefix = "BOMB2";
        animation_make = "MAKEHORIZONTAL";
        animation_idle = "IDLEHORIZONTAL";
        animation_pop = "POPHORIZONTAL";
        animation_hint = "HINTHORIZONTAL";

        animation_countdown = "WILDHORIZONTAL";

        skinnamebase = "BOMB_SPINE";
        iconnamebase = "HORIZONTAL";
        isSpine = true;

        isPreventCarpet = false;

        isShufflable = false;
        isDroppable = true;
        isSwappable = true;
        isMatchable = false;
        isSwapForced = true;
        isSingleHammerable = true;

        isPopAffectNear = true;
        isAffectableByNear = false;
        isPopAffectTile = true;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        isActivatableByDoubleClick = true;
        isPostAffect = false;
        extraPopDelay = 0.2f;
        IsCollectEffect = true;
        isStaticIdle = false;
    }
}

/// <summary>
/// Swappable, but neither swap-forced nor activatable by double click. Its pop animation is
/// string.Empty.
/// </summary>
public class RainbowBlockProperty : SpecialBlockPropertyBase
{
    public RainbowBlockProperty()
    {
        SFX_MAKE = E_SoundType.BLOCK_MATCH_SPECIAL;

        animation_prefix = "WILD";
        animation_make = "MAKE";
        animation_idle = "IDLE";
        animation_pop = string.Empty;
        animation_hint = "HINT";

        skinnamebase = "WILD_SPINE";

        iconnamebase = "WILD";
        isSpine = true;

        isPreventCarpet = false;

        isShufflable = false;
        isDroppable = true;
        isSwappable = true;
        isMatchable = false;
        isSwapForced = false;
        isSingleHammerable = true;

        isPopAffectNear = true;
        isAffectableByNear = false;
        isPopAffectTile = true;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        isActivatableByDoubleClick = false;
        isPostAffect = false;
        IsCollectEffect = true;
        isStaticIdle = false;
    }
}

/// <summary>
/// Differs from HorizontalBlockProperty only in its VERTICAL-suffixed animation names and
/// iconnamebase.
/// </summary>
public class VerticalBlockProperty : SpecialBlockPropertyBase
{
    public VerticalBlockProperty()
    {
        SFX_MAKE = E_SoundType.BLOCK_MATCH_SPECIAL;

        animation_prefix = "BOMB2";
        animation_make = "MAKEVERTICAL";
        animation_idle = "IDLEVERTICAL";
        animation_pop = "POPVERTICAL";
        animation_hint = "HINTVERTICAL";

        animation_countdown = "WILDVERTICAL";

        skinnamebase = "BOMB_SPINE";

        iconnamebase = "VERTICAL";
        isSpine = true;

        isPreventCarpet = false;

        isShufflable = false;
        isDroppable = true;
        isSwappable = true;
        isMatchable = false;
        isSwapForced = true;
        isSingleHammerable = true;

        isPopAffectNear = true;
        isAffectableByNear = false;
        isPopAffectTile = true;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        isActivatableByDoubleClick = true;
        isPostAffect = false;
        extraPopDelay = 0.2f;
        IsCollectEffect = true;
        isStaticIdle = false;
    }
}

/// <summary>
/// A fixed obstacle that is not droppable, swappable or matchable. It has isAffectableByNear set
/// but isAffectableByNearPoppedBySkill cleared. Its pop sound is NONE.
/// </summary>
public class WoodBlockProperty : BlockPropertyBase
{
    public WoodBlockProperty()
    {
        SFX_POP = E_SoundType.NONE;

        animation_prefix = "WOODBOX";
        animation_pop = "POP";
        animation_idle = "IDLE";

        skinnamebase = "WOODBOX";
        iconnamebase = "WOODBLOCK";
        isSpine = true;

        isShufflable = false;
        isDroppable = false;
        isSwappable = false;
        isMatchable = false;
        isSwapForced = false;
        isSingleHammerable = true;

        isPopAffectNear = false;
        isAffectableByNear = true;
        isAffectableByNearPoppedBySkill = false;
        isPopAffectTile = false;

        IsObstacle = true;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        IsCollectEffect = true;
    }
}

/// <summary>
/// Uses the SAND prefix and skin and is the only obstacle here with a make sound. It sets no
/// animation names and no IsCollectEffect.
/// </summary>
public class BubbleBlockProperty : BlockPropertyBase
{
    public BubbleBlockProperty()
    {
        SFX_POP = E_SoundType.OBSTACLE_SAND_POP;
        SFX_MAKE = E_SoundType.OBSTACLE_SAND_MAKE;

        animation_prefix = "SAND";
        skinnamebase = "SAND";
        iconnamebase = "BUBBLE";
        isSpine = true;

        isShufflable = false;
        isDroppable = false;
        isSwappable = false;
        isMatchable = false;
        isSwapForced = false;
        isSingleHammerable = true;

        isPopAffectNear = false;
        isAffectableByNear = true;
        isAffectableByNearPoppedBySkill = false;
        isPopAffectTile = false;

        IsObstacle = true;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;
    }
}

/// <summary>
/// The only type in this file that is shufflable or matchable, and the only one with a bounce
/// sound. Its pop affects neighbours and tiles, but it is not affected by near pops itself.
/// </summary>
public class NormalBlockProperty : BlockPropertyBase
{
    public NormalBlockProperty()
    {
        SFX_BOUNCE = E_SoundType.BLOCK_DROP;

        skinnamebase = "NORMAL_SPINE";
        iconnamebase = "NORMAL";
        isSpine = true;

        isPreventCarpet = false;

        isShufflable = true;
        isDroppable = true;
        isSwappable = true;
        isMatchable = true;
        isSwapForced = false;
        isSingleHammerable = true;

        isPopAffectNear = true;
        isAffectableByNear = false;
        isPopAffectTile = true;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        IsCollectEffect = true;
    }
}

/// <summary>
/// A fixed obstacle with the TRUCK prefix and skin. isJackInTheBoxable is cleared here, as it also
/// is for BigPlate and Bringdown.
/// </summary>
public class JackInTheBoxBlockProperty : BlockPropertyBase
{
    public JackInTheBoxBlockProperty()
    {
        SFX_POP = E_SoundType.NONE;

        animation_prefix = "TRUCK";
        animation_pop = "POP";
        animation_idle = "IDLE";

        skinnamebase = "TRUCK";
        iconnamebase = "JACKINTHEBOX";
        isSpine = true;

        isJackInTheBoxable = false;
        isShufflable = false;
        isDroppable = false;
        isSwappable = false;
        isMatchable = false;
        isSwapForced = false;
        isSingleHammerable = true;

        isPopAffectNear = false;
        isAffectableByNear = true;
        isAffectableByNearPoppedBySkill = false;
        isPopAffectTile = false;

        IsObstacle = true;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        IsCollectEffect = true;
        isStaticIdle = false;
    }
}

/// <summary>
/// Droppable and swappable, but not poppable, matchable or single-hammerable. It has no near or
/// tile effect, and IsObstacle is false, yet it still has a pop sound and a POP animation.
/// </summary>
public class BringdownBlockProperty : BlockPropertyBase
{
    public BringdownBlockProperty()
    {
        SFX_POP = E_SoundType.OBSTACLE_BRINGDOWN_POP;

        animation_prefix = "BRINGDOWN";
        animation_pop = "POP";
        animation_idle = "IDLE";

        skinnamebase = "BRINGDOWN";
        iconnamebase = "BRINGDOWN";
        isSpine = true;

        isJackInTheBoxable = false;
        isShufflable = false;
        isDroppable = true;
        isSwappable = true;
        isMatchable = false;
        isPoppable = false;
        isSwapForced = false;
        isSingleHammerable = false;

        isPopAffectNear = false;
        isAffectableByNear = false;
        isPopAffectTile = false;

        IsObstacle = false;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        IsCollectEffect = true;
        isStaticIdle = false;
    }
}

/// <summary>
/// The only obstacle here that is also droppable and swappable. It has isAffectableByNear set.
/// </summary>
public class ShieldBlockProperty : BlockPropertyBase
{
    public ShieldBlockProperty()
    {
        SFX_POP = E_SoundType.NONE;

        animation_prefix = "CUSION";
        animation_pop = "POP";
        animation_idle = "IDLE";

        skinnamebase = "CUSION";
        iconnamebase = "SHIELD";
        isSpine = true;

        isShufflable = false;
        isDroppable = true;
        isSwappable = true;
        isMatchable = false;
        isSwapForced = false;
        isSingleHammerable = true;

        isPopAffectNear = false;
        isAffectableByNear = true;
        isPopAffectTile = false;

        IsObstacle = true;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        IsCollectEffect = true;
    }
}

/// <summary>
/// Uses the JELLYRING prefix with the JELLY skin and SLIME_BEAR icon it shares with
/// SlimeBlockLayeredProperty. It is the only block type in this file that sets
/// isAffectableByNearPoppedBySkill to true.
/// </summary>
public class BoxBlockProperty : BlockPropertyBase
{
	public BoxBlockProperty()
    {
        SFX_POP = E_SoundType.NONE;

		animation_prefix = "JELLYRING";
		animation_pop = "POP";
        animation_idle = "IDLE";

		skinnamebase = "JELLY";
		iconnamebase = "SLIME_BEAR";
		isSpine = true;

		isShufflable = false;
        isDroppable = false;
        isSwappable = false;
        isMatchable = false;
        isSwapForced = false;
		isSingleHammerable = true;

		isPopAffectNear = false;
		isAffectableByNear = true;
		isAffectableByNearPoppedBySkill = true;
		isPopAffectTile = false;

		IsObstacle = true;

        default_color = 0;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        IsCollectEffect = true;
    }
}

/// <summary>
/// The only type here with default_color 1 instead of 0. It sets no animation names and no isSpine,
/// so those come from BlockPropertyBase.
/// </summary>
public class GamchoBlockProperty : BlockPropertyBase
{
    public GamchoBlockProperty()
    {
        SFX_POP = E_SoundType.NONE;

        skinnamebase = "GAMCHO";
        iconnamebase = "GAMCHO";

        isShufflable = false;
        isDroppable = false;
        isSwappable = false;
        isMatchable = false;
        isSwapForced = false;
        isSingleHammerable = true;

        isPopAffectNear = false;
        isAffectableByNear = true;
        isAffectableByNearPoppedBySkill = false;
        isPopAffectTile = false;

        IsObstacle = true;

        default_color = 1;
        default_level = 1;

        default_direction = 0;
        default_distance = 0;

        IsCollectEffect = true;
    }
}

/// <summary>
/// Derives from no property base, so it carries no behaviour flags. Its skin, icon and four
/// animation names are all field initializers.
/// </summary>
public class GoldBarProperty
{
    public string skinnamebase = "HIDDEN_OBJECT";
    public string iconnamebase = "HIDDEN_OBJECT";

    public string animation_idle = "IDLE";
    public string animation_pop = "POP";
    public string animation_make = "GEN";
    public string animation_bounce = "BOUNCE";
}

/// <summary>
/// Each static field is created once, before the class is first used, and is shared by every
/// reader, so changing a member of one of these objects changes it for every user of that field.
/// Some field names differ from the class they hold (SAND_TILELAYERED holds
/// GrassTileLayeredProperty, ROPE_BLOCKLAYERED holds SpringJailBlockLayeredProperty), so trace them
/// by class name.
/// </summary>
public class Properties
{
    public static BlockPropertyBase NORMAL_BLOCK = new NormalBlockProperty();

    public static BlockPropertyBase VERTICAL_BLOCK = new VerticalBlockProperty();
    public static BlockPropertyBase HORIZONTAL_BLOCK = new HorizontalBlockProperty();
    public static BlockPropertyBase BOMB_BLOCK = new BombBlockProperty();
    public static BlockPropertyBase RAINBOW_BLOCK = new RainbowBlockProperty();
    public static BlockPropertyBase BRINGDOWN_BLOCK = new BringdownBlockProperty();
    public static BlockPropertyBase BOX_BLOCK = new BoxBlockProperty();
    public static BlockPropertyBase BOOMERANG_BLOCK = new BoomerangBlockProperty();
    public static BlockPropertyBase WOODBLOCK_BLOCK = new WoodBlockProperty();
    public static BlockPropertyBase SHIELD_BLOCK = new ShieldBlockProperty();
    public static BlockPropertyBase BONUSBOMB_BLOCK = new BonusBombBlockProperty();
    public static BlockPropertyBase BIGBONUSBOMB_BLOCK = new BigBonusBombBlockProperty();
    public static BlockPropertyBase BUBBLE_BLOCK = new BubbleBlockProperty();
    public static BlockPropertyBase JACKINTHEBOX_BLOCK = new JackInTheBoxBlockProperty();
    public static BlockPropertyBase BIGPLATE_BLOCK = new BigPlateBlockProperty();

    public static BlockPropertyBase GAMCHO_BLOCK = new GamchoBlockProperty();

    public static TilePropertyBase NORMAL_TILE = new NormalTileProperty();
    public static TilePropertyBase PIPE_TILE = new PipeTileProperty();

    public static TileLayeredPropertyBase SAND_TILELAYERED = new GrassTileLayeredProperty();
    public static TileLayeredPropertyBase CARPET_TILELAYERED = new CarpetTileLayeredProperty();

    public static BlockLayeredPropertyBase ROPE_BLOCKLAYERED = new SpringJailBlockLayeredProperty();
    public static BlockLayeredPropertyBase SLIME_BLOCKLAYERED = new SlimeBlockLayeredProperty();
    public static BlockLayeredPropertyBase ICE_BLOCKLAYERED = new IceBlockLayeredProperty();

    public static GoldBarProperty HIDDEN_OBJECT = new GoldBarProperty();
}
