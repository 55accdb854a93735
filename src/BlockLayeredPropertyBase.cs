/// <summary>
/// Per-type settings for block layers: make and pop sounds, flags against drop, swap, match and
/// hammering, neighbour reactions, and defaults used when a parameter is -1.
/// </summary>
public class BlockLayeredPropertyBase : BoardObjectPropertyBase
{
	public E_SoundType SFX_MAKE;
	public E_SoundType SFX_POP;

	public bool isPreventDrop;
	public bool isPreventSwap;
	public bool isPreventMatch;
	public bool isSingleHammerable;
	public bool isAffectableByNear;
	public bool isAffectableByNearPoppedBySkill;
	public int  default_color;
	public int	default_direction;
	public int	default_distance;
	public int	default_level			= 1;
	public bool IsCollectEffect;
	public bool IsObstacle				= true;
	
	public BlockLayeredPropertyBase() { }
	
}
