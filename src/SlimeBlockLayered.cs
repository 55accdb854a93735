/// <summary>
/// Slime block layer with the base default health unless SetParam sets one; pop and idle names end
/// in current health, bounce names do not. Each pop animation request also adds a jelly effect at
/// its position, even when the base finds nothing to play.
/// </summary>
public class SlimeBlockLayered : BlockLayeredBase
{
	public SlimeBlockLayered()
	{
		type				= E_BlockLayeredType.SLIME;
		_property			= Properties.SLIME_BLOCKLAYERED;
		_enumGeneralState	= E_BlockLayeredState.STABLE;
	}

	public override string GetSkinName()
	{
		return _property.skinnamebase;
	}

	protected override string GetPopAnimationName()
	{
		return _property.animation_pop + "_" + health;
	}

	protected override string GetPopAnimationNameFroSpine()
	{
		return _property.animation_prefix + _property.animation_pop + "_" + health;
	}

	protected override string GetIdleAnimationName()
	{
		return _property.animation_idle + "_" + health;
	}

	protected override string GetIdleAnimationNameFroSpine()
	{
		return _property.animation_prefix + _property.animation_idle + "_" + health;
	}

	protected override void PlayPopAnimation()
	{
		base.PlayPopAnimation();
		DorteRia.Singleton<GameEffectManager>.Instance.AddJellyPopEffect(x, y);
	}
}
