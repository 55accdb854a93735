using UnityEngine;

/// <summary>
/// Per-type layered-tile settings: sounds (NONE is silent), pop and hammer flags, and defaults that
/// SetParam uses for -1 values.
/// </summary>
public class TileLayeredPropertyBase : BoardObjectPropertyBase
{
    public E_SoundType SFX_MAKE = E_SoundType.NONE;
    public E_SoundType SFX_POP = E_SoundType.NONE;
    
    public bool isPoppable;
    public bool isSingleHammerable;

    public int default_color;
    public int default_direction;
    public int default_distance;

    public bool IsObstacle = true;
    public int default_level = 1;

}
