/*
 * Runs a layer sitting on a block through a timed state machine: SetPop enters POPPING, spends one
 * health and plays pop animation and sound, then UpdateMe counts a 0.3 s timer down. When it runs
 * out, the layer either returns to STABLE and asks its block to CheckDrop, or, at zero health,
 * detaches from the block and becomes READYTODISPOSE. SetSkin takes a pooled skin and hooks a
 * completion callback for Spine or Animator, and Destroy must undo both. _bStateAnimationPlaying
 * marks a pop animation in flight and holds off disposal until its completion arrives.
 */
using UnityEngine;

public class BlockLayeredBase : AbstractBlockLayeredObject
{
	protected E_BlockLayeredState	_enumGeneralState;
	/// <summary>
	/// Seconds left in POPPING or INVINCIBLE; not read in other states.
	/// </summary>
	protected float					_fStateTimer;
	/// <summary>
	/// True only while a pop animation started by PlayPopAnimation runs; idle and bounce leave it
	/// false, so completion callbacks ignore them.
	/// </summary>
	protected bool					_bStateAnimationPlaying;

	public BlockLayeredBase() { }

	/// <summary>
	/// Teardown mirrors SetSkin: the Spine handler is unsubscribed and the skeleton re-enabled,
	/// since static idle may have disabled it, before a pooled skin goes back to the pool; a skin
	/// without a pool item is removed from the display manager and destroyed.
	/// </summary>
	public override void Destroy()
	{
		if (_goSkin != null)
		{
			if (_skeletonSkin != null)
			{
				_skeletonSkin.enabled = true;
				_skeletonSkin.AnimationState.Complete -= OnAnimationCompleteForSpine;
				_skeletonSkin = null;
			}

			if (_poolItem != null)
			{
				DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
				_poolItem	= null;
				_goSkin		= null;
			}
			else
			{
				DorteRia.Singleton<GameBoardDisplayManager>.Instance.RemoveBlockObject(_goSkin);
				Object.Destroy(_goSkin);
				_goSkin = null;
			}
		}

		// The Animator callback is removed separately because Animator skins get _aniSkin rather
		// than _skeletonSkin in SetSkin.
		if (_aniSkin != null)
			DorteRiaAnimationManager.RemovePersistentCompleteCallBack(_aniSkin, OnAnimationComplete);
	}

	/// <summary>
	/// A -1 field means the entry was absent, so the property default is used; e.g. entry "L2"
	/// gives health 2, overriding any health a subclass constructor set, while no L entry gives
	/// default_level.
	/// </summary>
	public override void SetParam(GameBoardObjectParameter param_) 
	{
		if (param_ == null)
			return;

		health		= param_.L == -1 ? _property.default_level : param_.L;
		color		= param_.C == -1 ? _property.default_color : param_.C;
		direction	= param_.D == -1 ? _property.default_direction : param_.D;
		distance	= param_.S == -1 ? _property.default_distance : param_.S;
	}

	public override void SetSkin()
	{
		// The property decides once per skin whether Spine or Animator animations and callbacks
		// are used.
		_bIsAnimationControlledBySpine	= _property.isSpine;

		_poolItem	= DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem(GetSkinName());
		_goSkin		= _poolItem.GetItem();
		DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddBlockObject(_goSkin);

		if (_bIsAnimationControlledBySpine)
		{
			_skeletonSkin	= _goSkin.GetComponent<Spine.Unity.SkeletonAnimation>();
			_skeletonSkin.AnimationState.Complete += OnAnimationCompleteForSpine;
		}
		else
		{
			_aniSkin	= _goSkin.GetComponent<Animator>();
			DorteRiaAnimationManager.AddPersistentCompleteCallBack(_aniSkin, OnAnimationComplete);
		}

		PlayIdleAnimation();
	}

	public override string GetSkinName()
	{
		return _property.skinnamebase;
	}

	/// <summary>
	/// Keeps the first block; while one is attached, later calls are ignored, so DetachFromBlock
	/// must come before reassigning.
	/// </summary>
	public void AssignBlock(BlockBase block_)
	{
		if (block != null)
			return;

		block = block_;
	}

	/// <summary>
	/// Clears only this side of the link; the block's own reference to this layer is not touched
	/// here.
	/// </summary>
	public void DetachFromBlock()
	{
		if (block == null)
			return;

		block = null;
	}

	public override void UpdateMe(float delta_)
	{
		UpdateGeneralState(delta_);
	}

	/// <summary>
	/// Only POPPING and INVINCIBLE have timed work; STABLE and READYTODISPOSE wait for external
	/// calls or animation callbacks.
	/// </summary>
	protected void UpdateGeneralState(float delta_)
	{
		switch (_enumGeneralState)
		{
		case E_BlockLayeredState.STABLE:
			break;

		case E_BlockLayeredState.POPPING:				UpdatePoppingState(delta_);
			break;

		case E_BlockLayeredState.INVINCIBLE:
			UpdateInvincibleState(delta_);
			break;

		case E_BlockLayeredState.READYTODISPOSE:
			break;
		}
	}

	/// <summary>
	/// CheckDrop runs on every return to STABLE, whether from a pop with health left or from
	/// invincibility, so the block re-evaluates dropping once the layer settles.
	/// </summary>
	protected virtual void SetStableState()
	{
		_enumGeneralState = E_BlockLayeredState.STABLE;

		if (block != null)
			block.CheckDrop();
	}

	protected void SetStableStateComplete()
	{
	}

	protected void UpdateStableState(float delta_)
	{
	}

	/// <summary>
	/// Animation and sound run before health is decremented, so health-suffixed names use the value
	/// before the hit: an ice layer at 3 plays POP_3 and is left at 2.
	/// </summary>
	protected virtual void SetPoppingState()
	{
		_enumGeneralState	= E_BlockLayeredState.POPPING;
		_fStateTimer		= 0.3f;

		PlayPopAnimation();
		PlayPopSound();

		--health;
	}

	/// <summary>
	/// Health left means back to STABLE; at zero the layer tells its block to drop it, forgets the
	/// block and waits for disposal.
	/// </summary>
	protected void SetPoppingStateComplete()
	{
		if (health > 0)
		{
			SetStableState();
			return;
		}

		if (block != null)
		{
			block.DetachBlockLayered();
			block = null;
		}

		SetReadyToDispose();
	}

	/// <summary>
	/// Completion fires on the first update that pushes the timer below zero, not at exactly zero.
	/// </summary>
	protected virtual void UpdatePoppingState(float delta_)
	{
		_fStateTimer -= delta_;
		if (_fStateTimer < 0)
			SetPoppingStateComplete();
	}

	/// <summary>
	/// Lasts GameEngineConfig.INVINCIBLE_TIME; SetPop is not blocked by this state, since it only
	/// checks for POPPING and spent health.
	/// </summary>
	protected void SetInvincibleState()
	{
		_enumGeneralState = E_BlockLayeredState.INVINCIBLE;
		_fStateTimer	  = GameEngineConfig.INVINCIBLE_TIME;
	}

	protected void SetInvincibleStateComplete()
	{
		SetStableState();
	}

	protected void UpdateInvincibleState(float delta_)
	{
		_fStateTimer -= delta_;
		if (_fStateTimer < 0)
			SetInvincibleStateComplete();
	}

	public bool IsPreventDrop()
	{
		return _property.isPreventDrop;
	}

	public bool IsPreventSwap()
	{
		return _property.isPreventSwap;
	}

	public bool IsPreventMatch()
	{
		return _property.isPreventMatch;
	}

	public bool IsAffectableByNear()
	{
		return _property.isAffectableByNear;
	}

	public bool IsAffectableByNearPoppedBySkill()
	{
		return _property.isAffectableByNearPoppedBySkill;
	}

	/// <summary>
	/// Needs both the dispose state and no pop animation in flight, so a pop whose timer ends first
	/// is still shown to the end.
	/// </summary>
	public bool IsReadyToDisposeState()
	{
		return (_bStateAnimationPlaying == false) && (_enumGeneralState == E_BlockLayeredState.READYTODISPOSE);
	}

	public bool IsStableState()
	{
		return _enumGeneralState == E_BlockLayeredState.STABLE;
	}

	public bool IsSingleHammerAble()
	{
		return _property.isSingleHammerable;
	}

	public bool IsObstacle()
	{
		return _property.IsObstacle;
	}

	public bool IsCollectEffectNeeded()
	{
		return _property.IsCollectEffect;
	}

	/// <summary>
	/// Skips the pop timer, animation and health, removing the layer from its block at once.
	/// </summary>
	public void SetSoftTerminate()
	{
		if (block != null)
		{
			block.DetachBlockLayered();
			block = null;
		}

		SetReadyToDispose();
	}

	/// <summary>
	/// Repeated hits during the 0.3 s pop, or after health reaches zero, are ignored; the external
	/// hook runs after the pop state is set up.
	/// </summary>
	public void SetPop()
	{
		if (_enumGeneralState == E_BlockLayeredState.POPPING) return;
		if (health <= 0) return;

		SetPoppingState();
		PlayExternalPopAnimation();
	}

	public void SetReadyToDispose()
	{
		_enumGeneralState = E_BlockLayeredState.READYTODISPOSE;
	}

	/// <summary>
	/// Reacts only to pop animations, and clearing the flag is what lets IsReadyToDisposeState
	/// pass. If the timer already returned the layer to STABLE, idle restarts and the block
	/// rechecks drop; other states only clear the flag.
	/// </summary>
	protected virtual void OnAnimationComplete()
	{
		if (!_bStateAnimationPlaying)
			return;

		_bStateAnimationPlaying = false;

		switch (_enumGeneralState)
		{
		case E_BlockLayeredState.STABLE:
			PlayIdleAnimation();
			if (block != null)
				block.CheckDrop();
			break;
		}
	}

	/// <summary>
	/// Spine counterpart of OnAnimationComplete with the same rules; Spine raises Complete for any
	/// finished track entry, so the flag check filters out idle and bounce.
	/// </summary>
	protected virtual void OnAnimationCompleteForSpine(Spine.TrackEntry trackEntry)
	{
		if (!_bStateAnimationPlaying)
			return;

		_bStateAnimationPlaying = false;

		switch (_enumGeneralState)
		{
		case E_BlockLayeredState.STABLE:
			PlayIdleAnimation();
			if (block != null)
				block.CheckDrop();
			break;
		}
	}
	/// <summary>
	/// Animator path: with no skin or an empty pop name nothing plays and the flag stays false, so
	/// disposal does not wait.
	/// </summary>
	protected virtual void PlayPopAnimation() 
	{
		if (_bIsAnimationControlledBySpine)
		{
			PlayPopAnimationForSpine();
			return;
		}

		if (_aniSkin == null || (_property.animation_pop == string.Empty))
			return;

		DorteRiaAnimationManager.PlayMecanim(_aniSkin, GetPopAnimationName());
		_bStateAnimationPlaying = true;
	}

	/// <summary>
	/// If the skeleton data lacks the pop animation, the layer is hidden at once instead of
	/// animating, and disposal is not delayed.
	/// </summary>
	protected virtual void PlayPopAnimationForSpine()
	{
		if (_skeletonSkin == null)
			return;

		if (_skeletonSkin.skeleton.data.FindAnimation(GetPopAnimationNameFroSpine()) == null)
		{
			visible					= false;
			_bStateAnimationPlaying = false;
			return;
		}

		_skeletonSkin.enabled = true;
		_skeletonSkin.AnimationState.SetAnimation(0, GetPopAnimationNameFroSpine(), false);

		_bStateAnimationPlaying = true;
	}
	
	protected virtual string GetPopAnimationName()
	{
		return _property.animation_pop;
	}

	protected virtual string GetPopAnimationNameFroSpine()
	{
		return _property.animation_prefix + _property.animation_pop;
	}

	/// <summary>
	/// The Animator path will not cut off a running pop animation; the Spine path has no such
	/// check.
	/// </summary>
	protected virtual void PlayIdleAnimation()
	{
		if (_bIsAnimationControlledBySpine)
		{
			PlayIdelAnimationForSpine();
			return;
		}

		if (_bStateAnimationPlaying || (_aniSkin == null) || (_property.animation_idle == string.Empty))
			return;

		DorteRiaAnimationManager.PlayMecanimLoop(_aniSkin, GetIdleAnimationName());
		_bStateAnimationPlaying = false;
	}

	/// <summary>
	/// Loops idle; with isStaticIdle, one fixed step plus LateUpdate pose the first frame, then the
	/// skeleton is disabled so it stops animating. Each later Spine call re-enables it before
	/// setting an animation.
	/// </summary>
	protected virtual void PlayIdelAnimationForSpine()
	{
		if (_skeletonSkin == null)
			return;

		_skeletonSkin.enabled = true;
		_skeletonSkin.AnimationState.SetAnimation(0, GetIdleAnimationNameFroSpine(), true);

		if (_property.isStaticIdle)
		{
			_skeletonSkin.Update(Time.fixedDeltaTime);
			_skeletonSkin.LateUpdate();
			_skeletonSkin.enabled = false;
		}
	}

	protected virtual string GetIdleAnimationName()
	{
		return _property.animation_idle;
	}

	protected virtual string GetIdleAnimationNameFroSpine()
	{
		return _property.animation_prefix + _property.animation_idle;
	}
	
	/// <summary>
	/// Skipped while a pop animation runs; bounce never sets the flag, so its completion triggers
	/// no idle restart.
	/// </summary>
	public virtual void PlayBounceAnimation()
	{
		if (_bStateAnimationPlaying)
			return;

		if (_bIsAnimationControlledBySpine)
		{
			PlayBounceAnimationForSpine();
			return;
		}

		if (_aniSkin == null)
			return;

		DorteRiaAnimationManager.PlayMecanim(_aniSkin, GetBounceAnimationName());
		_bStateAnimationPlaying = false;
	}

	/// <summary>
	/// Called directly, this bypasses the pop-in-flight check and only refuses when health is
	/// spent.
	/// </summary>
	public virtual void PlayBounceAnimationForSpine()
	{
		if ((_skeletonSkin == null) || (health <= 0))
			return;

		_skeletonSkin.enabled = true;
		_skeletonSkin.AnimationState.SetAnimation(0, GetBounceAnimationNameFroSpine(), false);

		_bStateAnimationPlaying = false;
	}

	protected virtual string GetBounceAnimationName()
	{
		return _property.animation_bounce;
	}

	protected virtual string GetBounceAnimationNameFroSpine()
	{
		return _property.animation_prefix + _property.animation_bounce;
	}

	protected virtual void PlayExternalPopAnimation()
	{
		//do nothing
		//override if needed
	}

	/// <summary>
	/// Properties with SFX_POP set to NONE pop silently.
	/// </summary>
	protected virtual void PlayPopSound()
	{
		if (_property.SFX_POP == E_SoundType.NONE)
			return;

		DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(_property.SFX_POP);
	}
}
