/*
 * Holds the settings for one block type: its sound choices, behaviour flags and default parameter
 * values. Block constructors assign one of these as _property, and SetParam falls back to its
 * defaults.
 */
using UnityEngine;

public class BlockPropertyBase : BoardObjectPropertyBase
{
    // Block Property

    public E_SoundType SFX_MAKE = E_SoundType.NONE;
    public E_SoundType SFX_POP = E_SoundType.NONE;
    public E_SoundType SFX_DROP = E_SoundType.NONE;
    public E_SoundType SFX_BOUNCE = E_SoundType.NONE;

    // State

    public bool isShufflable;
    public bool isDroppable;
    public bool isSwappable;
    public bool isMatchable;
    public bool isSwapForced;
    public bool isSingleHammerable;
    public bool isPopAffectNear;
    public bool isAffectableByNear;
    public bool isAffectableByNearPoppedBySkill;
    public bool isPopAffectTile;
    public bool IsObstacle;

    public int default_color;
    public int default_direction;
    public int default_distance;

    public bool IsCollectEffect;

    public float extraPopDelay;

    /// <summary>
    /// These three flags and default_level start with set values, while the other flags default to
    /// false.
    /// </summary>
    public bool isPreventCarpet = true;
    public bool isJackInTheBoxable = true;
    public bool isPoppable = true;

    public int default_level = 1;
}
