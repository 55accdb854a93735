/// <summary>
/// Ice block layer starting at three health unless SetParam supplies a level. Pop, idle and Spine
/// bounce names carry the current health, e.g. POP_3 on the first hit, and each pop also adds an
/// ice effect at the layer's position.
/// </summary>
public class IceBlockLayered : BlockLayeredBase
{
	public IceBlockLayered()
	{
		type				= E_BlockLayeredType.ICE;
		_property			= Properties.ICE_BLOCKLAYERED;
		_enumGeneralState	= E_BlockLayeredState.STABLE;
		health = 3;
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

	protected override string GetBounceAnimationNameFroSpine()
	{
		return _property.animation_prefix + _property.animation_bounce + "_" + health;
	}

	protected override void PlayExternalPopAnimation()
	{
		DorteRia.Singleton<GameEffectManager>.Instance.AddIcePopEffect(x, y);
	}
}
