/*
 * Base for layered tiles: loads a pooled Spine or Animator skin, then runs a STABLE, POPPING,
 * READYTODISPOSE state machine driven by UpdateMe. SetPop spends one health and starts a timed
 * pop. When the timer runs out, the tile returns to STABLE if health remains. Otherwise it
 * detaches from its tile and waits to be disposed. SetSkin must run before any animation plays,
 * and Destroy undoes its registrations.
 */
using System;
using DorteRia;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using UnityEngine.Events;
using AnimationState = Spine.AnimationState;

public class TileLayeredBase : AbstractTileLayeredObject
{
    protected E_TileLayeredState                _enumGeneralState;
    
    protected float                             _fStateTimer;
    /// <summary>
    /// True while a one-shot pop or make animation runs. Completion callbacks clear it, and
    /// disposal waits for it.
    /// </summary>
    protected bool                              _bStateAnimationPlaying;

    public TileLayeredBase()
    {

    }

    /// <summary>
    /// Re-enables the skeleton, which a static idle may have disabled, before the skin returns to
    /// the pool. Skins without a pool item are removed from the display and destroyed.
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
                _poolItem = null;
                _goSkin = null;
            }
            else
            {
                DorteRia.Singleton<GameBoardDisplayManager>.Instance.RemoveTileObject(_goSkin);
                UnityEngine.Object.Destroy(_goSkin);
                _goSkin = null;
            }
        }

        if (_aniSkin != null)
        {
            DorteRiaAnimationManager.RemovePersistentCompleteCallBack(_aniSkin, OnAnimationComplete);
        }
    }

    /// <summary>
    /// A value of -1 means "use the property default". For example, L = -1 gives default_level,
    /// which is 1 unless the property sets another.
    /// </summary>
    public override void SetParam(GameBoardObjectParameter param_)
    {
        if (param_ == null) return;
        
        health    = param_.L == -1? _property.default_level : param_.L;
        color     = param_.C == -1? _property.default_color : param_.C;
        direction = param_.D == -1? _property.default_direction : param_.D;
        distance  = param_.S == -1? _property.default_distance : param_.S;
    }

    /// <summary>
    /// isSpine chooses between a SkeletonAnimation and an Animator; the matching completion
    /// callback is registered, then idle starts.
    /// </summary>
    public override void SetSkin()
    {
        _bIsAnimationControlledBySpine = _property.isSpine;

        _poolItem       = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem(GetSkinName());
        _goSkin         = _poolItem.GetItem();
        DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddTileObject(_goSkin);

        if (_bIsAnimationControlledBySpine)
        {
            _skeletonSkin = _goSkin.GetComponent<SkeletonAnimation>();
            _skeletonSkin.AnimationState.Complete += new AnimationState.TrackEntryDelegate(OnAnimationCompleteForSpine);
        }
        else
        {
            _aniSkin = _goSkin.GetComponent<UnityEngine.Animator>();
            DorteRiaAnimationManager.AddPersistentCompleteCallBack(_aniSkin, OnAnimationComplete);
        }

        PlayIdleAnimation();
    }

    public override string GetSkinName()
    {
        return _property.skinnamebase;
    }

    /// <summary>
    /// A second assignment is ignored while a tile is held.
    /// </summary>
    public void AssignTile(TileBase tile_)
    {
        if (tile != null)
        {
            return;
        }

        tile = tile_;
    }

    public void DetachFromTile()
    {
        if (tile == null)
        {
            return;
        }

        tile = null;
    }

    public override void UpdateMe(float delta_)
    {
        UpdateGeneralState(delta_);
    }

    /// <summary>
    /// Only POPPING does timed work; the other states wait for outside calls.
    /// </summary>
    protected void UpdateGeneralState(float delta_)
    {
        switch (_enumGeneralState)
        {
            case E_TileLayeredState.STABLE:
                break;
            case E_TileLayeredState.POPPING:
                UpdatePoppingState(delta_);
                break;
            case E_TileLayeredState.READYTODISPOSE:
                break;
        }
    }

    protected virtual void SetStableState()
    {
        _enumGeneralState = E_TileLayeredState.STABLE;
        PlayIdleAnimation();

    }

    protected void SetStableStateComplete()
    {

    }

    protected void UpdateStableState(float delta_)
    {

    }

    /// <summary>
    /// Animation and sound start before health drops, so overridden name builders see the pre-pop
    /// health.
    /// </summary>
    protected virtual void SetPoppingState()
    {
        _enumGeneralState = E_TileLayeredState.POPPING;
        _fStateTimer      = GameEngineConfig.POP_DELAY_TIME;

        PlayPopAnimation();
        PlayPopSound();
        
        --health;
    }

    /// <summary>
    /// Health left returns the tile to idle. At zero it leaves its tile, and it is marked ready to
    /// dispose even if no tile was held.
    /// </summary>
    protected void SetPoppingStateComplete()
    {
        //레이드가 존재하나규
        if (health > 0)
        {
            SetStableState();
            return;
        }
        else if (tile != null)
        {
            tile.DetachTileLayered();
            tile = null;
        }

        SetReadyToDispose();
    }

    /// <summary>
    /// The pop completes on the first update that drives the timer below zero. A 0.5 timer with
    /// steps of 0.2 completes on the third update.
    /// </summary>
    protected void UpdatePoppingState(float delta_)
    {
        _fStateTimer -= delta_;

        if (_fStateTimer < 0)
        {
            SetPoppingStateComplete();
        }

    }


    public bool IsReadyToDisposeState()
    {
        // Both must hold, so a tile whose pop animation is still running is not disposed yet.
        return !_bStateAnimationPlaying && _enumGeneralState == E_TileLayeredState.READYTODISPOSE;
    }

    public bool IsStableState()
    {
        return _enumGeneralState == E_TileLayeredState.STABLE;
    }

    public bool IsSingleHammerAble()
    {
        return _property.isSingleHammerable;
    }

    public bool IsPoppable()
    {
        return _property.isPoppable;
    }
    
    public bool IsPoppableState()
    {
        return (IsPoppable() && _enumGeneralState == E_TileLayeredState.STABLE);
    }

    /// <summary>
    /// Ignored while already popping or once health is at zero.
    /// </summary>
    public void SetPop()
    {
        if (_enumGeneralState == E_TileLayeredState.POPPING)
        {
            return;
        }
        
        if (health <= 0) return;
        
        SetPoppingState();
    }

    public void SetReadyToDispose()
    {
        _enumGeneralState = E_TileLayeredState.READYTODISPOSE;
    }

    protected virtual void OnAnimationComplete()
    {
        // Completions of animations not started as state animations, such as idle, are ignored.
        if (!_bStateAnimationPlaying)
        {
            return;
        }

        _bStateAnimationPlaying = false;

        switch (_enumGeneralState)
        {
            // After a make animation, STABLE falls back to idle; POPPING waits for the timer
            // instead.
            case E_TileLayeredState.STABLE:
                PlayIdleAnimation();
            break;
            
            case E_TileLayeredState.POPPING:
            break;
        }

    }

    protected virtual void OnAnimationCompleteForSpine(TrackEntry trackEntry)
    {
        if (!_bStateAnimationPlaying)
        {
            return;
        }

        _bStateAnimationPlaying = false;

        switch (_enumGeneralState)
        {
            case E_TileLayeredState.STABLE:
                PlayIdleAnimation();
            break;
            
            case E_TileLayeredState.POPPING:
            break;
        }

    }

    protected virtual void PlayPopAnimation()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayPopAnimationForSpine();
            return;
        }
        
        // With no Animator or no pop name nothing plays, and the playing flag is left unchanged.
        if (_aniSkin == null || _property.animation_pop == String.Empty) return;
        
        DorteRiaAnimationManager.PlayMecanim(_aniSkin, GetPopAnimationName());
        
        _bStateAnimationPlaying = true;
    }

    protected virtual void PlayPopAnimationForSpine()
    {
        if (_skeletonSkin == null) return;

        // A missing Spine animation clears the flag so disposal is not blocked waiting on it.
        if (_skeletonSkin.skeleton.data.FindAnimation(GetPopAnimationNameFroSpine()) == null)
        {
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
    
    protected virtual void PlayIdleAnimation()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayIdelAnimationForSpine();
            return;
        }
        
        if (_aniSkin == null) return;
        
        DorteRiaAnimationManager.PlayMecanimLoop(_aniSkin, GetIdleAnimationName());
        
        _bStateAnimationPlaying = false;
    }

    protected virtual void PlayIdelAnimationForSpine()
    {
        if (_skeletonSkin == null) return;

        _skeletonSkin.enabled = true;

        _skeletonSkin.AnimationState.SetAnimation(0, GetIdleAnimationForSpine(), false);

        // Static idles are advanced one fixed step and posed, then the component is disabled to
        // freeze that frame.
        if (_property.isStaticIdle)
        {
            _skeletonSkin.Update(UnityEngine.Time.fixedDeltaTime);
            _skeletonSkin.LateUpdate();
            _skeletonSkin.enabled = false;
        }
    }

    protected virtual string GetIdleAnimationName()
    {
        return _property.animation_idle;
    }

    protected virtual string GetIdleAnimationForSpine()
    {
        return _property.animation_prefix + _property.animation_idle;
    }

    /// <summary>
    /// Marks a state animation, so its completion in STABLE replays idle.
    /// </summary>
    public virtual void PlayMakeAnimation()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayMakeAnimationForSpine();
            return;
        }
        
        if (_aniSkin == null) return;
        
        DorteRiaAnimationManager.PlayMecanim(_aniSkin, GetMakeAnimationName());
        
        _bStateAnimationPlaying = true;
    }

    protected virtual void PlayMakeAnimationForSpine()
    {
        if (_skeletonSkin == null) return;


        _skeletonSkin.enabled = true;
        _skeletonSkin.AnimationState.SetAnimation(0, GetMakeAnimationNameFroSpine(), false);
        
        _bStateAnimationPlaying = true;
    }

    protected virtual string GetMakeAnimationName()
    {
        return _property.animation_make;
    }

    protected virtual string GetMakeAnimationNameFroSpine()
    {
        return _property.animation_prefix + _property.animation_make;
    }

    protected virtual void PlayPopSound()
    {
        //퐁 소리 재생
        if (_property.SFX_POP == E_SoundType.NONE) return;

        DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(_property.SFX_POP);
    }
    
    public virtual void PlayMakeSound()
    {
        if (_property.SFX_MAKE == E_SoundType.NONE) return;

        DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(_property.SFX_MAKE);
    }
}
