/// <summary>
/// Shared skin and animation settings for board objects; Spine animation names are animation_prefix
/// joined to these names, and isStaticIdle freezes the idle pose after one update.
/// </summary>
public abstract class BoardObjectPropertyBase
{
	public bool		isSpine;

	public string	skinnamebase		= string.Empty;
	public string	iconnamebase		= string.Empty;
	public string	animation_prefix	= string.Empty;
	public string	animation_idle		= "IDLE";
	public string	animation_pop		= "POP";
	public string	animation_make		= "MAKE";
	public string	animation_bounce	= "BOUNCE";
	public string	animation_hint		= "HINT";
	public string	animation_countdown = "WILD";

	public bool		isStaticIdle		= true;

	protected BoardObjectPropertyBase(){ }
}
