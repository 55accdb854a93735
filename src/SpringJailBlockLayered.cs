/// <summary>
/// Spring jail layer using the rope properties and starting at three health; pop and idle names end
/// in current health while bounce names do not. Pops are silent, and each pop animation request
/// adds a rope pop effect at its position.
/// </summary>
public class SpringJailBlockLayered : BlockLayeredBase
{
	public SpringJailBlockLayered()
	{
		type				= E_BlockLayeredType.SPRINGJAIL;
		_property			= Properties.ROPE_BLOCKLAYERED;
		_enumGeneralState	= E_BlockLayeredState.STABLE;
		health 				= 3;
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

	protected override void PlayPopSound()
	{
		//do nothing
	}

	protected override void PlayPopAnimation()
	{
		base.PlayPopAnimation();
		DorteRia.Singleton<GameEffectManager>.Instance.AddRopeLayeredPopEffect(x, y);
	}
}
