/*
 * Drives one board block through two state machines that UpdateMe advances each frame: a moving
 * state (idle, accelerating drop, bounce after landing, or flight to a custom target) and a
 * general state (stable, popping, swapping, merging, invincible, waiting for disposal and others).
 * Board code starts transitions through the public Set... methods, and completions report back
 * through boardcell._board callbacks such as onDropComplete, onEmpty, OnPop and onSwapComplete.
 * The Is... queries combine _property flags, both states and any attached BlockLayeredBase, which
 * can veto actions or absorb pops. Skins come from an object pool and play Spine or Animator
 * clips.
 */
using System;
using DorteRia;
using UnityEngine;
using Spine;
using Spine.Unity;
using DG.Tweening;

public class BlockBase : AbstractBlockObject {
    /// <summary>
    /// General state. UpdateGeneralState dispatches on it each frame, and most Set...State helpers
    /// do nothing more than assign it.
    /// </summary>
    protected E_BlockState _enumGeneralState = E_BlockState.STABLE;
    /// <summary>
    /// Countdown shared by POPPING and INVINCIBLE. Each of those Set...State methods reloads it,
    /// and the matching Update method decrements it until it goes below zero.
    /// </summary>
    protected float _fStateTimer;
    /// <summary>
    /// When true, the landing, bounce, custom-target and popping completions do not hand the block
    /// on to a further drop cell. SetPoppingState sets it once health reaches zero, and
    /// SetSuspendMoving sets it from outside.
    /// </summary>
    protected bool _bSuspendMoving;

    protected E_BlockMovingState _enumMovingState = E_BlockMovingState.IDLE;
    /// <summary>
    /// Unit direction from the block toward its movement goal, set by SetMovingVector or
    /// SetKnockBack. Speed is a signed scalar along it, so a negative speed moves the block the
    /// opposite way.
    /// </summary>
    protected Vector2 _v2MovingVector = new Vector2(0, 0);
    protected float _fMovingSpeed = 0;
    /// <summary>
    /// Acceleration, start delay and goal used only by the CUSTOMTARGET moving state, all filled in
    /// by SetCustomTargetMove.
    /// </summary>
    protected float _fCustomAcceleration = 0;
    protected float _fCustomDelay = 0;
    protected Vector2 _v2CustomTargetPosition = new Vector2(0, 0);

    /// <summary>
    /// True while a one-shot clip (pop, make, bounce, merge) runs. The completion callbacks clear
    /// it, and IsReadyToDisposeState waits for it to be false.
    /// </summary>
    protected bool _bStateAnimationPlaying = false;

    /// <summary>
    /// Distance-driven fade and grow handled in UpdateAlphaScale. _bPlayingAlpha and _bPlayingScale
    /// choose which of the two channels is animated, and the origin is the position that
    /// PlayAlphaScale may record.
    /// </summary>
    protected bool _bPlayingAlphaScale = false;
    protected bool _bPlayingAlpha = false;
    protected bool _bPlayingScale = false;
    protected Vector2 _v2PlayingAlphaOriginPos;

    /// <summary>
    /// Optional overlay on this block. The position and visibility setters mirror to it, and many
    /// queries as well as SetPop defer to it.
    /// </summary>
    protected BlockLayeredBase _layered = null;

    // 이번 Check에서 Board 컨트롤러에 의해 Target이 되었는지 확인
    public int countTargeted = 0;
    // Target이 되었지만 유저의 투입에 의해 Pop당한사람인지 구분
    public bool isPopByUser = false;

    /// <summary>
    /// Holds skill.IsCarpet only while one of the SetPopBy... skill methods is running SetPop; it
    /// is reset to false right after.
    /// </summary>
    public bool IsPopBySomthingCarpeted;

    public bool IsFurtherActionPrevented;

    /// <summary>
    /// Swap effect objects handed in by SetSwap and SetFakeSwap. The update methods keep them
    /// positioned on the block, and the completions hide them.
    /// </summary>
    protected GameObject _goSwapEffect;

    protected GameObject _goSwapEffectBack;

    //------------------------(접근자)
    // Display 설정값을 Layered에도 대입
    public override bool visible {
        set {
            base.visible = value;
            if(_layered != null) {
                _layered.visible = value;
            }
        }
    }

    public override float x {
        set {
            base.x = value;
            if(_layered != null) {
                _layered.x = value;
            }
        }
    }

    public override float y {
        set {
            base.y = value;
            if(_layered != null) {
                _layered.y = value;
            }
        }
    }

    public override float z {
        set {
            // Only the block's own z is shifted back by the type index times OFFSET_TYPE_Z; the
            // layered object receives the unshifted value. For example, type index 2 and value 10
            // give the base 10 - 2*OFFSET_TYPE_Z.
            base.z = value - (((int)type) * GameEngineConfig.OFFSET_TYPE_Z);
            if (_layered != null) {
                _layered.z = value;
            }
        }
    }

    public BlockLayeredBase layered {
        get { return _layered; }
        set { _layered = value; }
    }

    //-------(외부에서 불려지는 함수들)

    // Release 로직으로 진입
    public override void Destroy() {
        // Tears down in dependency order: the layered object goes first, then the completion hook
        // that SetSkin registered, so no callback reaches this block after the skin goes back to
        // the pool. The skeleton is re-enabled because a static idle pose leaves it disabled and
        // the pooled skin is reused later. _goSkin is cleared only when a pool item exists.
        if(_layered != null) {
            _layered.Destroy();
            _layered = null;
        }
        if (_goSkin != null)
        {
            if (_bIsAnimationControlledBySpine)
            {
                if (_skeletonSkin != null)
                {
                    _skeletonSkin.enabled = true;
                    _skeletonSkin.AnimationState.Complete -= OnAnimationCompleteForSpine;
                    _skeletonSkin = null;
                }
            }
            else
            {
                if (_aniSkin != null)
                {
                    DorteRiaAnimationManager.RemovePersistentCompleteCallBack(_aniSkin, OnAnimationComplete);
                    _aniSkin = null;
                }
            }
            if (_poolItem != null)
            {
                IngameObjectPoolManager.Instance.ReleaseItem(_poolItem);
                _poolItem = null;
                _goSkin = null;
            }
        }
    }

    // SetParam - 블럭의 기본 설정값을 넣는다, L, C, D, S
    public override void SetParam(GameBoardObjectParameter param_) {
        // A value of -1 in any of L, C, D or S means "use the default from _property". For
        // example, L = -1 with default_level 2 gives health 2, while L = 3 gives 3. A null
        // parameter leaves all four values unchanged.
        if (param_ == null)
            return;
        health      = (param_.L == -1) ? _property.default_level : param_.L;
        color       = (param_.C == -1) ? _property.default_color : param_.C;
        direction   = (param_.D == -1) ? _property.default_direction : param_.D;
        distance    = (param_.S == -1) ? _property.default_distance : param_.S;

    }

    // SetSkin - Skin적용하다
    public override void SetSkin() {
        // Takes a skin instance from the object pool by GetSkinName, registers it with the display
        // manager, and subscribes the completion callback that matches the animation backend;
        // Destroy undoes these steps. It finishes by starting the idle loop.
        _bIsAnimationControlledBySpine = (_property.isSpine) ? true : false;
        _poolItem = IngameObjectPoolManager.Instance.GetItem(GetSkinName());
        _goSkin = _poolItem.GetItem();
        GameBoardDisplayManager.Instance.AddBlockObject(_goSkin);
        if (_bIsAnimationControlledBySpine)
        {
            _skeletonSkin = _goSkin.GetComponent<SkeletonAnimation>();
            _skeletonSkin.AnimationState.Complete += OnAnimationCompleteForSpine;
        }
        else
        {
            _aniSkin = _goSkin.GetComponent<Animator>();
            DorteRiaAnimationManager.AddPersistentCompleteCallBack(_aniSkin, OnAnimationComplete);
        }
        PlayIdleAnimation();
    }

    // GetSkinName - 적용되어야 하는 Skin 리소스의 이름을 가져온다.
    public override string GetSkinName() {
        return _property.skinnamebase;
    }

    public virtual void RefreshSkin() {
    }

    public virtual void SetAdditionalData() {
    }

    // AssignBoardCell - BoardCell 에서 불림
    public void AssignBoardCell(BoardCell boardcell_) {
        // A block belongs to one cell at a time, so a second assignment is logged and ignored.
        // lastboardcell keeps the cell even after DetachFromBoardCell clears boardcell.
        if (boardcell != null) {
            Debug.Log("[BaseBlock] 이미 다른셀에 할당되어있다");
            return;
        }
        boardcell = boardcell_;
        lastboardcell = boardcell;
    }

    // DetachFromBoardCell - BoardCell 에서 불림
    public void DetachFromBoardCell() {
        if(boardcell == null) {
            Debug.Log("[BaseBlock] 이미 할당되어있는 셀이 없다");
            return;
        }
        boardcell = null;
    }

    // AttachBlockLayered
    public void AttachBlockLayered(BlockLayeredBase blocklayered_) {
        // Returns with an error log when an overlay is already attached. Otherwise the new overlay
        // is bound to this block and placed at the block's stored coordinates, with z raised by
        // the same type offset that the z setter subtracts.
        if(_layered != null) {
            Debug.LogError("[BaseBlock][AttachBlockLayered] 레이어드가 없다");
            return;
        }
        _layered = blocklayered_;
        _layered.AssignBlock(this);
        _layered.x = _fx;
        _layered.y = _fy;
        _layered.z = _fz + (((int)type) * GameEngineConfig.OFFSET_TYPE_Z);
    }

    // DetachBlockLayered
    public void DetachBlockLayered() {
        // The board is told which overlay left while boardcell is still known. CheckDrop runs
        // afterward because an overlay can forbid dropping through IsPreventDrop, and this gives
        // the freed block its chance to fall.
        if(_layered == null) {
            Debug.LogError("[BaseBlock][DetachBlockLayered] 레이어드가 없다");
            return;
        }
        if(boardcell != null) {
            boardcell._board.OnBlockLayeredRemoved(boardcell, _layered);
        }
        _layered = null;
        CheckDrop();
    }

    // UpdateMe - Update에 의해 불림
    public override void UpdateMe(float delta_) {
        // Order matters here. Fading and movement run first, so the general state sees a moving
        // state that turned IDLE this same frame; the swap, fake swap and merge completions rely
        // on that.
        UpdateAlphaScale(delta_);
        UpdateMstate(delta_);
        UpdateGeneralState(delta_);
    }

    protected void UpdateAlphaScale(float delta_) {
        // While the board is frozen, neither fading nor movement advances. UpdateGeneralState
        // still runs, so the popping and invincibility timers keep counting.
        if (GameState.Instance.IsBoardFreeze)
            return;

        float curLen = 0;
        float origLen = 0;
        if(_bPlayingAlphaScale) {
            // Both ratios use the larger of |dx| and |dy|, clamped to one cell height, and map
            // zero distance to 1 and a full cell or more to 0. With a cell height of 100, a block
            // 30 from its origin and 70 from its cell gives origLen 0.7 and curLen 0.3, so the
            // value used is 0.7. This needs boardcell to be set.
            origLen = Mathf.Max(Mathf.Abs(_v2PlayingAlphaOriginPos.x - _fx), Mathf.Abs(_v2PlayingAlphaOriginPos.y - _fy));
            origLen = Mathf.Min(origLen, GameEngineConfig.BOARDCELL_HEIGHT);
            origLen = Mathf.Abs(GameEngineConfig.BOARDCELL_HEIGHT - origLen) / GameEngineConfig.BOARDCELL_HEIGHT;
            curLen = Mathf.Max(Mathf.Abs(boardcell.displayX - _fx), Mathf.Abs(boardcell.displayY - _fy));
            curLen = Mathf.Min(curLen, GameEngineConfig.BOARDCELL_HEIGHT);
            curLen = Mathf.Abs(GameEngineConfig.BOARDCELL_HEIGHT - curLen) / GameEngineConfig.BOARDCELL_HEIGHT;

            // Only the channels that PlayAlphaScale started at a value other than 1 are driven;
            // the other channel keeps its value.
            if(_bPlayingAlpha) {
                Alpha = Mathf.Max(curLen, origLen);
            }
            if(_bPlayingScale) {
                Scale = Mathf.Max(curLen, origLen);
            }
            if(Alpha >= 1.0f) {
                Alpha = 1.0f;
            }
            if(Scale >= 1.0f) {
                Scale = 1.0f;
            }
            // curLen reaches 1 only when the block sits exactly on its cell's display position. At
            // that point the effect ends and both channels reset to 1.
            if(curLen >= 1.0f) {
                StopAlphaScale();
            }
        }
    }

    protected void UpdateMstate(float delta_) {
        if (GameState.Instance.IsBoardFreeze)
            return;

        // Dispatches to the handler for the current moving state. A handler may switch the state
        // itself by calling a completion method.
        switch (_enumMovingState) {
            case E_BlockMovingState.IDLE :
                UpdateIdleMState(delta_);
                break;
            case E_BlockMovingState.DROPPING :
                UpdateDroppingMState(delta_);
                break;
            case E_BlockMovingState.BOUNCING :
                UpdateBouncingMState(delta_);
                break;
            case E_BlockMovingState.CUSTOMTARGET :
                UpdateCustomTargetMState(delta_);
                break;
        }
        // The current speed is stored on the cell every frame, even at 0 while idle. SetDropTo
        // also stores it before the block leaves a cell.
        if(boardcell != null)
            boardcell.recordPreviousBlockSpeed(_fMovingSpeed);
    }

    // 여러 MovingState 전환 펑션
    protected void SetIdleMState() {
        // Clears direction and speed. A later drop therefore starts from rest unless the caller
        // sets a speed first, as SetNewBlock and SetKnockBack do.
        _enumMovingState = E_BlockMovingState.IDLE;
        _v2MovingVector.x = 0;
        _v2MovingVector.y = 0;
        _fMovingSpeed = 0;
    }

    protected void SetDropMState() {
        _enumMovingState = E_BlockMovingState.DROPPING;
        // Aims at the current cell, so boardcell must be non-null. Speed is left untouched, which
        // lets a block chained from one cell to the next keep its momentum.
        SetMovingVector(boardcell.displayX, boardcell.displayY);
    }

    protected virtual void SetDropMStateComplete() {
        StopAlphaScale();

        // On landing, if the route from this cell yields a next cell and moving is not suspended,
        // the block continues straight into that cell without bouncing. Otherwise it bounces.
        BoardCell nextboardcell = BoardUtil.FindDropToBoardCell(boardcell.dropToRouteVertices);
        if((nextboardcell != null) && (_bSuspendMoving == false)) {
            SetDropTo(nextboardcell);
        } else {
            SetBounceMState();
        }
    }

    protected void SetBounceMState() {
        _enumMovingState = E_BlockMovingState.BOUNCING;
        // Reverses and damps the speed. For example, landing at 1000 with a correction factor of
        // 0.3 gives -300, which carries the block back along its direction away from the cell
        // until acceleration returns it.
        _fMovingSpeed = -_fMovingSpeed * GameEngineConfig.BOUNCING_VELOCITY_CORRECTION_FACTOR;
        PlayBounceSound();
    }

    protected void SetBounceMStateComplete() {
        // After the bounce, the block checks again for a next cell, and this time IsDroppable is
        // required, unlike in SetDropMStateComplete. Otherwise the drop is reported to the board
        // and the bounce clip plays.
        BoardCell nextboardcell = BoardUtil.FindDropToBoardCell(boardcell.dropToRouteVertices);
        if(IsDroppable() && (nextboardcell != null) && (_bSuspendMoving == false)) {
            SetDropTo(nextboardcell);
        } else {
            SetIdleMState();
            boardcell._board.onDropComplete(boardcell);
            PlayBounceAnimation();

        }
    }

    protected void SetCustomTargetMState() {
        _enumMovingState = E_BlockMovingState.CUSTOMTARGET;
        SetMovingVector(_v2CustomTargetPosition.x, _v2CustomTargetPosition.y);
    }

    protected virtual void SetCustomTargetMStateComplete() {
        // Idle is set first so that IsDroppableState, which needs an IDLE moving state, can pass.
        // Without a cell nothing is reported, and with IsFurtherActionPrevented set the board gets
        // no onDropComplete either.
        SetIdleMState();
        if(boardcell == null)
            return;
        if(IsFurtherActionPrevented)
            return;
        BoardCell nextboardcell = BoardUtil.FindDropToBoardCell(boardcell.dropToRouteVertices);
        if(IsDroppableState() && (nextboardcell != null) && (_bSuspendMoving == false)) {
            SetDropTo(nextboardcell);
        } else {
            boardcell._board.onDropComplete(boardcell);
        }
    }

    protected void UpdateIdleMState(float delta_) {

    }

    protected void UpdateDroppingMState(float delta_) {
        // When the block moves on both axes, each step is scaled by
        // DROP_DIAGNAL_CORRECTION_FACTOR; straight moves use 1.
        float _v1 = ((_v2MovingVector.x != 0) && (_v2MovingVector.y != 0)) ? GameEngineConfig.DROP_DIAGNAL_CORRECTION_FACTOR : 1;

        // Constant-acceleration step: s = v*dt + a*dt²/2, then v += a*dt, capped at
        // DROP_MAXVELOCITY. From rest with a = 2000 and dt = 0.02, s is 0.4 and v becomes 40. The
        // diagonal factor scales both terms of s but not the speed update.
        float distanceDelta = _fMovingSpeed * _v1 * delta_ + GameEngineConfig.DROP_ACCELERATION * _v1 * delta_ * delta_ / 2;
        x += _v2MovingVector.x * distanceDelta;
        y += _v2MovingVector.y * distanceDelta;
        _fMovingSpeed = _fMovingSpeed + GameEngineConfig.DROP_ACCELERATION * delta_;
        if(_fMovingSpeed > GameEngineConfig.DROP_MAXVELOCITY) {
            _fMovingSpeed = GameEngineConfig.DROP_MAXVELOCITY;
        }
        if(boardcell == null)
            return;
        bool bXG = false;
        bool bYG = false;
        // Arrival is tested per axis by the sign of the direction: the coordinate must reach or
        // pass the cell position. An axis with a zero component uses >=, which already holds when
        // that coordinate equals the target. Any overshoot is snapped back, and the landing logic
        // runs only once both axes have arrived.
        if(_v2MovingVector.x < 0) {
            if(x <= boardcell.displayX) {
                bXG = true;
            }
        } else {
            if(x >= boardcell.displayX) {
                bXG = true;
            }
        }
        if(_v2MovingVector.y < 0) {
            if(y <= boardcell.displayY) {
                bYG = true;
            }
        } else {
            if(y >= boardcell.displayY) {
                bYG = true;
            }
        }
        if(bXG)
            x = boardcell.displayX;
        if(bYG)
            y = boardcell.displayY;
        if(bXG && bYG) {
            SetDropMStateComplete();
        }
    }

    protected void UpdateBouncingMState(float delta) {
        // Same integration as dropping, but without the diagonal factor. Speed starts negative
        // after SetBounceMState, so the block first moves away from the cell; the moving axis
        // passes the arrival test only once the block comes back to or past the cell.
        float distanceDelta = _fMovingSpeed * delta + GameEngineConfig.DROP_ACCELERATION * delta * delta / 2;
        x += _v2MovingVector.x * distanceDelta;
        y += _v2MovingVector.y * distanceDelta;
        _fMovingSpeed = _fMovingSpeed + GameEngineConfig.DROP_ACCELERATION * delta;
        if(_fMovingSpeed > GameEngineConfig.DROP_MAXVELOCITY) {
            _fMovingSpeed = GameEngineConfig.DROP_MAXVELOCITY;
        }
        if(boardcell == null)
            return;
        bool bXG = false;
        bool bYG = false;
        if(_v2MovingVector.x < 0) {
            if(x <= boardcell.displayX) {
                bXG = true;
            }
        } else {
            if(x >= boardcell.displayX) {
                bXG = true;
            }
        }
        if(_v2MovingVector.y < 0) {
            if(y <= boardcell.displayY) {
                bYG = true;
            }
        } else {
            if(y >= boardcell.displayY) {
                bYG = true;
            }
        }
        if(bXG)
            x = boardcell.displayX;
        if(bYG)
            y = boardcell.displayY;
        if(bXG && bYG) {
            SetBounceMStateComplete();
        }
    }

    protected void UpdateCustomTargetMState(float delta) {
        // An optional delay holds the block still. Motion begins on the first frame after the
        // delay reaches zero or below; SetMerging uses a delay of 0.1.
        if(_fCustomDelay > 0) {
            _fCustomDelay -= delta;
            return;
        }
        float _v1 = ((_v2MovingVector.x != 0) && (_v2MovingVector.y != 0)) ? GameEngineConfig.DROP_DIAGNAL_CORRECTION_FACTOR : 1;

        // Same kinematics as dropping, but using _fCustomAcceleration, with speed still capped at
        // DROP_MAXVELOCITY. It runs even without a board cell because the goal is a fixed point.
        float distanceDelta = _fMovingSpeed * _v1 * delta + _fCustomAcceleration * _v1 * delta * delta / 2;
        x += _v2MovingVector.x * distanceDelta;
        y += _v2MovingVector.y * distanceDelta;
        _fMovingSpeed = _fMovingSpeed + _fCustomAcceleration * delta;
        if(_fMovingSpeed > GameEngineConfig.DROP_MAXVELOCITY) {
            _fMovingSpeed = GameEngineConfig.DROP_MAXVELOCITY;
        }
        bool bXG = false;
        bool bYG = false;
        if(_v2MovingVector.x < 0) {
            if(x <= _v2CustomTargetPosition.x) {
                bXG = true;
            }
        } else {
            if(x >= _v2CustomTargetPosition.x) {
                bXG = true;
            }
        }
        if(_v2MovingVector.y < 0) {
            if(y <= _v2CustomTargetPosition.y) {
                bYG = true;
            }
        } else {
            if(y >= _v2CustomTargetPosition.y) {
                bYG = true;
            }
        }
        // Snaps to the goal per axis. Once both axes have arrived, SetCustomTargetMStateComplete
        // runs and may start a drop.
        if(bXG)
            x = _v2CustomTargetPosition.x;
        if(bYG)
            y = _v2CustomTargetPosition.y;
        if(bXG && bYG) {
            SetCustomTargetMStateComplete();
        }
    }

    protected virtual void UpdateGeneralState(float delta_) {
        // READYTODISPOSE, RESERVED, INVINCIBLEBYEXTERNAL and CUSTOMSTATE have no per-frame work;
        // they change only through external calls.
        switch (_enumGeneralState) {
            case E_BlockState.STABLE :
                UpdateStableState(delta_);
                break;
            case E_BlockState.POPPING :
                UpdatePoppingState(delta_);
                break;
            case E_BlockState.SWAP :
                UpdateSwapState(delta_);
                break;
            case E_BlockState.MERGING :
                UpdateMergingState(delta_);
                break;
            case E_BlockState.READYTODISPOSE :
                break;
            case E_BlockState.INVINCIBLE :
                UpdateInvincibleState(delta_);
                break;
            case E_BlockState.RESERVED :
                break;
            case E_BlockState.FAKESWAP :
                UpdateFakeSwapState(delta_);
                break;
            case E_BlockState.HOLDINGBYSKILL :
                UpdateHoldingBySkillState(delta_);
                break;
            case E_BlockState.INVINCIBLEBYEXTERNAL :
                break;
            case E_BlockState.OBSTACLEACTION:
                UpdateObstacelActionState(delta_);
                break;
            case E_BlockState.CUSTOMSTATE :
                // state효과는 계속 반복
                break;
        }
    }

    protected void SetReserverdState() {
        _enumGeneralState = E_BlockState.RESERVED;
    }

    protected void SetObstacelActionState() {
        _enumGeneralState = E_BlockState.OBSTACLEACTION;
    }

    /// <summary>
    /// The base update for OBSTACLEACTION finishes on its first frame and returns the block to
    /// STABLE.
    /// </summary>
    protected virtual void SetObstacelActionStateComplete() {
        SetStableState();
    }

    protected virtual void UpdateObstacelActionState(float delta_) {
        SetObstacelActionStateComplete();
    }

    protected void SetHoldingBySkillState() {
        _enumGeneralState = E_BlockState.HOLDINGBYSKILL;
    }

    protected void SetHoldingBySkillStateComplete() {

    }

    protected void UpdateHoldingBySkillState(float delta_) {

    }

    protected void SetFakeSwapState() {
        _enumGeneralState = E_BlockState.FAKESWAP;
    }

    protected void SetFakeSwapStateComplete() {
        // Hides both effects, restores the row-based depth that SetFakeSwap may have lowered, and
        // returns to STABLE.
        if(_goSwapEffect != null) {
            _goSwapEffect.SetActive(false);
        }
        if (_goSwapEffectBack != null)
        {
            _goSwapEffectBack.SetActive(false);
        }

        z = boardcell.Row * GameEngineConfig.OFFSET_ROW_Z; // Mission: z축 Row별 정렬
        SetStableState();
    }

    protected void UpdateFakeSwapState(float delta_) {
        if(_goSwapEffect != null) {
            _goSwapEffect.transform.localPosition = new Vector3(x, y);
        }
        if (_goSwapEffectBack != null)
        {
            _goSwapEffectBack.transform.localPosition = new Vector3(x, y);
        }
        // A fake swap flies to the partner position and back. When movement stops on the block's
        // own cell, the return leg is done. Otherwise the block is at the far point, so the front
        // effect is hidden and released, the back effect is shown, and a return flight to the cell
        // starts.
        if (_enumMovingState == E_BlockMovingState.IDLE) {
            if(x == boardcell.displayX && y == boardcell.displayY) {
                SetFakeSwapStateComplete();
            } else {
                if(_goSwapEffect != null) {
                    _goSwapEffect.SetActive(false);
                    _goSwapEffect = null;
                }
                if (_goSwapEffectBack != null)
                {
                    _goSwapEffectBack.SetActive(true);
                    _goSwapEffectBack.transform.localPosition = new Vector3(x, y);
                }
                SetMoveToMyBoardCellPosition(GameEngineConfig.SWAP_INITIAL_VELOCITY, GameEngineConfig.DROP_ACCELERATION);
            }
        }
    }

    protected void SetStableState() {
        _enumGeneralState = E_BlockState.STABLE;
    }

    protected void SetStableStateComplete() {

    }

    protected void UpdateStableState(float delta_) {

    }

    protected virtual void SetPoppingState() {
        _enumGeneralState = E_BlockState.POPPING;
        // The timer is POP_DELAY_TIME plus the type's extraPopDelay, and UpdatePoppingState
        // finishes the pop after it. Health drops by one per pop, and only the hit that brings it
        // to 0 or below suspends moving and reports OnPop. A block with health 2 therefore
        // survives its first pop.
        _fStateTimer = GameEngineConfig.POP_DELAY_TIME + _property.extraPopDelay;
        PlayPopAnimation();
        PlayPopSound();
        health--;
        if(health <= 0) {
            _bSuspendMoving = true;
        }
        if(boardcell != null && health <= 0) {
            boardcell._board.OnPop(boardcell, this);
        }
    }

    protected virtual void SetPoppingStateComplete() {
        // A surviving block may start a drop while its state is still POPPING (IsDroppableState
        // allows that), and then returns to STABLE. A destroyed block frees its cell, reports it
        // empty and waits for disposal.
        if(health > 0) {
            BoardCell nextboardcell = BoardUtil.FindDropToBoardCell(boardcell.dropToRouteVertices);
            if(IsDroppableState() && (nextboardcell != null) && (_bSuspendMoving == false)) {
                SetDropTo(nextboardcell);
            }
            SetStableState();
        } else {
            if(boardcell != null) {
                boardcell.DetachBlock();
                boardcell._board.onEmpty(boardcell);
                boardcell = null;
            }
            SetReadyToDispose();
        }
    }

    protected void UpdatePoppingState(float delta_) {
        _fStateTimer -= delta_;
        if(_fStateTimer < 0) {
            SetPoppingStateComplete();
        }
    }

    protected void SetSwapState() {
        _enumGeneralState = E_BlockState.SWAP;
    }

    protected virtual void SetSwapStateComplete() {
        if(_goSwapEffect != null) {            
           _goSwapEffect.SetActive(false);
        }
        // The board hears of the completed swap only while the block has a cell and further action
        // is not prevented. The z reset that follows reads boardcell.Row.
        if((boardcell != null) && (IsFurtherActionPrevented == false)) {
            boardcell._board.onSwapComplete(boardcell);
        }
        z = boardcell.Row * GameEngineConfig.OFFSET_ROW_Z;  // Mission: z축 Row별 정렬
        SetStableState();
    }

    protected void UpdateSwapState(float delta_) {
        if(_goSwapEffect != null) {
            _goSwapEffect.transform.localPosition = new Vector3(x, y);
        }
        // The swap ends once the custom-target move issued by SetSwap has arrived and set the
        // moving state to IDLE.
        if(_enumMovingState == E_BlockMovingState.IDLE) {
            SetSwapStateComplete();
        }
    }

    protected void SetMergingState() {
        _enumGeneralState = E_BlockState.MERGING;
    }

    protected void SetMergingStateComplete() {
        // Merging ends the block's life. Once the move to the merge target has finished, its cell
        // is freed and reported empty.
        if(boardcell != null) {
            boardcell.DetachBlock();
            boardcell._board.onEmpty(boardcell);
            boardcell = null;
        }
        SetReadyToDispose();
    }

    protected void UpdateMergingState(float delta_) {
        if(_enumMovingState == E_BlockMovingState.IDLE) {
            SetMergingStateComplete();
        }
    }

    protected void SetInvincibleState(float timer = 0) {
        _enumGeneralState = E_BlockState.INVINCIBLE;
        // A timer of 0 selects the default INVINCIBLE_TIME. So SetInvincible() lasts
        // INVINCIBLE_TIME, while SetInvincible(1.5f) lasts 1.5.
        if(timer == 0) {
            _fStateTimer = GameEngineConfig.INVINCIBLE_TIME;
        } else {
            _fStateTimer = timer;
        }
    }
    protected void SetInvincibleStateComplete() {
        // CheckDrop runs after invincibility ends because IsDroppableState refused drops while the
        // state was INVINCIBLE.
        SetStableState();
        CheckDrop();
    }

    protected void UpdateInvincibleState(float delta_) {
        _fStateTimer -= delta_;
        if(_fStateTimer < 0) {
            SetInvincibleStateComplete();
        }
    }

    public bool IsPreventCarpet() {
        if(_property.isPreventCarpet){
            return true;
        }
        // An overlay with health left prevents carpet, regardless of the block's own flag.
        if(_layered != null && _layered.health > 0) {
            return true;
        }
        return false;
    }

    public bool IsPopAffactTile() {
        return _property.isPopAffectNear;
    }

    public bool IsSingleHammerAble() {
        // A single hammer is allowed if either the overlay or the block's own property allows it.
        if(_layered != null && _layered.IsSingleHammerAble()) {
            return true;
        }
        return _property.isSingleHammerable;
    }

    public bool IsCrossHammerAble() {
        return true;
    }

    public bool IsRainbowAble() {
        // Only NORMAL blocks in STABLE or SWAP qualify; the moving state is not checked.
        return (type == E_Blocktype.NORMAL) && (_enumGeneralState == E_BlockState.STABLE || _enumGeneralState == E_BlockState.SWAP);
    }

    public bool IsShufflable() {
        bool bBase = true;
        // Any overlay makes the block unshufflable; otherwise the property flag decides.
        return (_layered == null) && (_property.isShufflable == bBase);
    }

    public bool IsPoppingState() {
        return _enumGeneralState == E_BlockState.POPPING;
    }

    public bool IsDroppable() {
        if(_layered != null && _layered.IsPreventDrop()) {
            return false;
        }
        return _property.isDroppable;
    }

    public bool IsDroppableState() {
        // All of these must hold: health not exactly 0, not targeted in the current check,
        // droppable by both property and overlay, general state STABLE, POPPING or HOLDINGBYSKILL,
        // and an IDLE moving state.
        return (health != 0)
            && (countTargeted == 0)
            && IsDroppable()
            && ((_enumGeneralState == E_BlockState.STABLE)
            ||(_enumGeneralState == E_BlockState.POPPING)
            || (_enumGeneralState == E_BlockState.HOLDINGBYSKILL))
            && (_enumMovingState == E_BlockMovingState.IDLE);
    }

    public bool IsSwappable() {
        if(_layered != null && _layered.IsPreventSwap()) {
            return false;
        }
        return _property.isSwappable;
    }

    public bool IsSwappableState() {
        return IsSwappable() && IsStableState();
    }

    public bool IsMatchable() {
        // An overlay blocks matching when it forbids it or is itself not stable.
        if(_layered != null) {
            if(_layered.IsPreventMatch() || (_layered.IsStableState() == false)) {
                return false;
            }
        }
        return _property.isMatchable;
    }

    public bool IsMatchableState() {
        // A block still bouncing after landing already counts as matchable, but one that is
        // dropping or flying to a custom target does not.
        return IsMatchable()
            && (countTargeted == 0)
            && (_enumGeneralState == E_BlockState.STABLE)
            && ((_enumMovingState == E_BlockMovingState.IDLE) || (_enumMovingState == E_BlockMovingState.BOUNCING));
    }

    public virtual bool IsKnockBackable() {
        return true;
    }

    public bool IsKnockBackableState() {
        return IsKnockBackable()
            && (_enumGeneralState == E_BlockState.STABLE)
            && (_enumMovingState == E_BlockMovingState.IDLE)
            && ((_layered != null) ? _layered.IsStableState() == false : true);
    }

    public bool IsSwapForced() {
        return _property.isSwapForced;
    }

    public bool IsReadyToDisposeState() {
        bool bBase = true;
        // Disposal waits for the READYTODISPOSE state, for any one-shot clip to finish, and for an
        // attached overlay to be ready as well.
        return (_bStateAnimationPlaying == false)
            && (_enumGeneralState == E_BlockState.READYTODISPOSE)
            && ((_layered == null) ? true : (_layered.IsReadyToDisposeState() == bBase));
    }

    public bool IsStableState() {
        // Stable means both state machines are at rest and, when present, the overlay is stable
        // too.
        return (_enumGeneralState == E_BlockState.STABLE)
            && (_enumMovingState == E_BlockMovingState.IDLE)
            && ((_layered == null) ? true : (_layered.IsStableState()));
    }

    public bool IsPoppable() {
        // With an overlay the block counts as poppable regardless of its property, since SetPop
        // routes the hit to the overlay.
        return ((_layered != null) ? true : _property.isPoppable);
    }

    public bool IsPoppableState() {
        // Requires STABLE but, unlike IsMatchableState, ignores the moving state.
        return IsPoppable()
            && (countTargeted == 0)
            && (_enumGeneralState == E_BlockState.STABLE)
            && ((_layered != null) ? _layered.IsStableState() : true);
    }

    public bool IsLayered() {
        return _layered != null;
    }

    public bool IsJackInTheBoxable() {
        return _property.isJackInTheBoxable;
    }

    public bool IsObstacle() {
        return _property.IsObstacle || (_layered != null && _layered.IsObstacle());
    }

    public bool IsCollectEffectNeeded() { return _property.IsCollectEffect; }

    public virtual void SetInvinsibleByExternal() {
        // Only a STABLE block can enter this state, and SetUninvinsibleByExternal reverts only
        // this exact state, so blocks in any other state pass through both calls unchanged.
        if(_enumGeneralState != E_BlockState.STABLE) {
            return;
        }
        _enumGeneralState = E_BlockState.INVINCIBLEBYEXTERNAL;
    }

    public virtual void SetUninvinsibleByExternal() {
        if(_enumGeneralState == E_BlockState.INVINCIBLEBYEXTERNAL) {
            SetStableState();
        }
    }

    public virtual void SetSuspendMoving(bool value) {
        _bSuspendMoving = value;
    }

    public virtual void SetSoftTerminate() {
        // Ends the block at once, with no pop delay. The overlay is terminated, the external pop
        // clip plays, OnPop is reported (plus OnSpecialPop when this is a SpecialBlockBase), and
        // the cell is freed. Clearing _bStateAnimationPlaying lets IsReadyToDisposeState pass
        // without waiting for a clip.
        if(_layered != null) {
            _layered.SetSoftTerminate();
        }
        PlayExternalPopAnimation();
        if(boardcell != null) {
            boardcell._board.OnPop(boardcell, this);
            var spConcrete = this as SpecialBlockBase;
            if(spConcrete != null) {
                boardcell._board.OnSpecialPop(boardcell, spConcrete);
            }
        }
        if(boardcell != null) {
            boardcell.DetachBlock();
            boardcell._board.onEmpty(boardcell);
            boardcell = null;
        }
        _bStateAnimationPlaying = false;
        SetReadyToDispose();
    }

    public virtual void SetTerminate(bool iscollect_=false) {
        // Like SetSoftTerminate but without clips and without touching the overlay. OnPop is
        // reported only when iscollect_ is true.
        if(boardcell != null) {
            if(iscollect_) {
                boardcell._board.OnPop(boardcell, this);
            }
            boardcell.DetachBlock();
            boardcell._board.onEmpty(boardcell);
            boardcell = null;
        }
        _bStateAnimationPlaying = false;
        SetReadyToDispose();
    }

    public virtual void SetHoldBySkill() {
        SetHoldingBySkillState();
    }

    public virtual void SetUnholdBySkill() {
        if(_enumGeneralState == E_BlockState.HOLDINGBYSKILL) {
            SetStableState();
        }
    }

    public virtual void SetInvincible(float timer = 0) {
        SetInvincibleState(timer);
    }

    public virtual void SetPop(bool affectnear_ = false, bool byskill_=false) {
        // The guards run in order: a popping block ignores further pops, an overlay absorbs the
        // hit in place of the block, and a block already at 0 health ignores it. Then the pop
        // starts. With affectnear_ and the property flag set, neighbours get OnAffectNear, and a
        // skill pop of an affect-near block also reports OnPoppedBySkill.
        if(_enumGeneralState == E_BlockState.POPPING) {
            return;
        }
        if(_layered != null) {
            _layered.SetPop();
            return;
        }
        if(health <= 0) {
            return;
        }
        SetPoppingState();
        if(affectnear_ && (boardcell != null) && _property.isPopAffectNear) {
            boardcell._board.OnAffectNear(boardcell);
        }
        if(_property.isPopAffectNear && byskill_) {
            boardcell._board.OnPoppedBySkill(boardcell);
        }
        PlayExternalPopAnimation();
    }

    public virtual void SetPopByLineRemove(SkillLineRemove skill) {
        // IsPopBySomthingCarpeted is true only for the duration of SetPop, so code reached from it
        // can read the skill's carpet flag.
        IsPopBySomthingCarpeted = skill.IsCarpet;
        SetPop(false, true);
        IsPopBySomthingCarpeted = false;
    }

    public virtual void SetPopByBomb(SkillBomb skill) {
        IsPopBySomthingCarpeted = skill.IsCarpet;
        SetPop(false, false);
        IsPopBySomthingCarpeted = false;
    }

    public virtual void SetPopByBomb2(SkillBomb2 skill) {
        IsPopBySomthingCarpeted = skill.IsCarpet;
        SetPop(false, true);
        IsPopBySomthingCarpeted = false;
    }

    public virtual void SetPopByFinale() {
        SetPop(false, false);
    }

    public virtual void SetPopByMarble() {
        SetPop(false, true);
    }

    /// <summary>
    /// The only variant that passes affectnear_ = true, so neighbours are affected when the
    /// property allows it.
    /// </summary>
    public virtual void SetPopByRainbow() {
        SetPop(true, true);
    }

    public virtual void SetPopBySkill() {
        SetPop(false, true);
    }
    public virtual void SetPopByUser() {
        SetPop(false, false);
    }

    public virtual void SetPopByHammer() {
        SetPop(false, false);
    }

    public virtual void SetPopByCombine() {
        SetPop(false, true);
    }

    public virtual void SetPopByETC() {
        SetPop(false, false);
    }

    /// <summary>
    /// Empty in the base class; unlike the other SetPopBy variants, it does not call SetPop.
    /// </summary>
    public virtual void SetPopByEngine() {

    }

    public virtual void SetAffectedByNear() {
        // A neighbour pop hits the overlay if the overlay accepts such hits. Otherwise the block
        // pops only when its property allows neighbour effects, and no further neighbour chain
        // starts because affectnear_ is false.
        if((_layered != null) && _layered.IsAffectableByNear()) {
            _layered.SetPop();
            return;
        }
        if(_property.isAffectableByNear == false) {
            return;
        }
        SetPop(false, false);
    }

    public void SetAffectedByPoppedBySkill() {
        // Same routing as SetAffectedByNear, but using the flags for neighbours of a block popped
        // by a skill.
        if((_layered != null) && _layered.IsAffectableByNearPoppedBySkill()) {
            _layered.SetPop();
            return;
        }
        if(_property.isAffectableByNearPoppedBySkill == false) {
            return;
        }
        SetPop(false, false);
    }

    public void HintOn() {

    }

    public void HintOff() {

    }

    public void SetFakeSwap(Vector2 targetpoint , GameObject swapeffect_ , GameObject swapeffectback_ , bool isfirst = false) {
        // Shows the front effect and hides the back effect, both placed on the block. isfirst
        // lowers z by 15 below the row depth. The block then flies toward targetpoint at swap
        // speed, and UpdateFakeSwapState handles the return leg.
        _goSwapEffect = swapeffect_;
        _goSwapEffect.SetActive(true);
        _goSwapEffectBack = swapeffectback_;
        _goSwapEffectBack.SetActive(false);
        _goSwapEffectBack.transform.localPosition = new Vector3(x, y);
        _goSwapEffect.transform.localPosition = new Vector3(x, y);

        if (isfirst)
        {
            z = boardcell.Row * GameEngineConfig.OFFSET_ROW_Z - 15; // Mission: z축 Row별 정렬 
        }
        
        SetCustomTargetMove(targetpoint , GameEngineConfig.SWAP_INITIAL_VELOCITY , GameEngineConfig.DROP_ACCELERATION , 0);
        SetFakeSwapState();
    }

    public void SetReserved() {
        SetReserverdState();
    }

    public void SetReleased() {
        if(_enumGeneralState == E_BlockState.RESERVED) {
            SetStableState();
        }
    }

    public void SetKnockBack(Vector2 vector , float _power = 800) {
        // Only a knockbackable, idle, STABLE block reacts. The direction is stored negated and
        // normalized, with speed -_power (800 by default), so the first steps carry the block
        // along the given vector away from its cell. BOUNCING then brings it back and completes
        // like a landing bounce.
        if(!IsKnockBackableState()) {
            return;
        }
        _v2MovingVector.x = -vector.x;
        _v2MovingVector.y = -vector.y;
        _v2MovingVector.Normalize();
        _fMovingSpeed = -_power;
        _enumMovingState = E_BlockMovingState.BOUNCING;
    }

    public void SetSwap(GameObject swapeffect , bool isfirst= false) {
        // Shows the effect and flies the block to boardcell's display position as it stands at
        // call time, then enters SWAP until the move ends.
        _goSwapEffect = swapeffect;
        _goSwapEffect.SetActive(true);
        _goSwapEffect.transform.localPosition = new Vector3(x, y);

        if (isfirst)
        {
            z = boardcell.Row * GameEngineConfig.OFFSET_ROW_Z - 15; // Mission: z축 Row별 정렬             
        }

        SetCustomTargetMove(new Vector2(boardcell.displayX, boardcell.displayY) , GameEngineConfig.SWAP_INITIAL_VELOCITY , GameEngineConfig.DROP_ACCELERATION , 0);
        SetSwapState();
    }

    public void SetMoveToMyBoardCellPosition(float initialspeed_ , float acceleration_ = 0) {
        SetCustomTargetMove(new Vector2(boardcell.displayX , boardcell.displayY) , initialspeed_ , acceleration_ , 0);
    }

    public void SetPreProcessForMergingOrigin() {
        // Consumes one health point of the merge-origin block without entering POPPING, so it
        // neither plays the pop clip nor frees its cell here. It uses the same guards as SetPop: a
        // final hit suspends moving and reports OnPop, neighbours are affected by property, and
        // the clip flag is cleared.
        if(_enumGeneralState == E_BlockState.POPPING) {
            return;
        }
        if(_layered != null) {
            _layered.SetPop();
            return;
        }
        if(health <= 0) {
            return;
        }
        health--;
        if(health <= 0) {
            _bSuspendMoving = true;
        }
        if(boardcell != null && health <= 0) {
            boardcell._board.OnPop(boardcell, this);
        }
        if(boardcell != null && _property.isPopAffectNear) {
            boardcell._board.OnAffectNear(boardcell);
        }
        if(_bStateAnimationPlaying) {
            _bStateAnimationPlaying = false;
        }
    }

    public void SetPreProcessForMerging() {
        // Pop for a merge partner. It uses the same three guards as SetPop, enters POPPING and
        // affects neighbours by property, but skips SetPop's external pop clip.
        if(_enumGeneralState == E_BlockState.POPPING) {
            return;
        }
        if(_layered != null) {
            _layered.SetPop();
            return;
        }
        if(health <= 0) {
            return;
        }

        SetPoppingState();
        if(boardcell != null && _property.isPopAffectNear) {
            boardcell._board.OnAffectNear(boardcell);
        }
    }

    public void SetMerging(BoardCell target) {
        // Continues only if preprocessing actually entered POPPING, which is not the case when an
        // overlay took the hit or health was already gone. Non-NORMAL types stay in POPPING and
        // finish by timer. NORMAL blocks play the merge clip, fly to the target after a 0.1 delay
        // with acceleration 1, and switch to MERGING, which replaces the pop timer.
        SetPreProcessForMerging();
        if(_enumGeneralState != E_BlockState.POPPING) {
            return;
        }

        if(type != E_Blocktype.NORMAL) { // Rock일 경우 PlayMergeAnimation 을 하지 않고 바로 터질 수 있도록
            return;             
        }

        PlayMergeAnimation();
        SetCustomTargetMove(new Vector2(target.displayX , target.displayY) , GameEngineConfig.MERGE_VELOCITY , 1 , 0.1f);

        SetMergingState();
    }

    public virtual void SetReadyToDispose() {
        // Terminal state. It also ends any fade so the skin returns to full alpha and scale.
        _enumGeneralState = E_BlockState.READYTODISPOSE;
        StopAlphaScale();
    }

    public void CheckDrop() {
        // Either way the board is informed. A block that cannot drop, or whose route yields no
        // next cell, reports onDropComplete right away; otherwise SetDropTo moves it.
        if(!IsDroppableState()) {
            if(boardcell != null) {
                boardcell._board.onDropComplete(boardcell);
            }
            return;
        }
        if(boardcell == null)
            return;
        BoardCell nextboardcell = BoardUtil.FindDropToBoardCell(boardcell.dropToRouteVertices);

        if(nextboardcell != null) {
            SetDropTo(nextboardcell);
        } else {
            if(boardcell != null)
                boardcell._board.onDropComplete(boardcell);
        }
    }

    public void PlayAlphaScale(float initalpha_ , float initscale_ , bool recordstartposition_ = false) {
        // The origin is recorded only when asked; otherwise UpdateAlphaScale uses whatever origin
        // was stored earlier. A channel starting at exactly 1 is not animated, so (0, 1) fades
        // alpha in and leaves scale at 1.
        if(recordstartposition_) {
            _v2PlayingAlphaOriginPos = new Vector2(_fx , _fy);
        }
        _bPlayingAlphaScale = true;
        Alpha = initalpha_;
        Scale = initscale_;
        _bPlayingAlpha = (initalpha_ == 1) ? false : true;
        _bPlayingScale = (initscale_ == 1) ? false : true;
    }

    protected void StopAlphaScale() {
        // *상단에서 떨어지는 상태(DropTo)에서 Drop이 불려 drop에서 상단으로 player가 move 하는 경우있음
        if(_bPlayingAlphaScale == false) { return; }

        Alpha = 1;
        Scale = 1;
        _bPlayingAlphaScale = false;
    }

    public void SetNewBlock(float speed) {
        // A new block enters at 95% of the given speed with alpha and scale at 0, then drops
        // toward the cell it is attached to while UpdateAlphaScale grows it.
        _fMovingSpeed = speed * 0.95f;
        PlayAlphaScale(0 , 0 , false);
        SetDropMState();

        SetStableState();
    }

    protected virtual void SetDropTo(BoardCell target) {
        // Hands the block from its current cell to target: speed is recorded on the old cell, the
        // block is detached and attached, and only then is the old cell reported empty. For a
        // non-normal route vertex, y jumps to target.displayY + 100 and the block starts again
        // from alpha and scale 0.
        bool isdropnormal = boardcell.dropToRouteVertices.IsNormalVertex(target);
        BoardCell curBoardCell = boardcell;
        boardcell.recordPreviousBlockSpeed(_fMovingSpeed);
        boardcell.DetachBlock();
        boardcell = target;
        boardcell.AttachBlock(this);
        curBoardCell._board.onEmpty(curBoardCell);

        if(isdropnormal == false) {
            y = target.displayY + 100;
            PlayAlphaScale(0 , 0 , false);
        }

        SetDropMState();
    }

    public void SetCustomTargetMove(Vector2 targetpoint_ , float initialspeed_ , float acceleration_ = 0, float delay = 0) {
        // Goal, speed, acceleration and delay are stored before the state switch because
        // SetCustomTargetMState computes the direction from the current position to this goal.
        _v2CustomTargetPosition = targetpoint_;
        _fMovingSpeed = initialspeed_;
        _fCustomAcceleration = acceleration_;
        _fCustomDelay = delay;

        SetCustomTargetMState();
    }

    protected void SetMovingVector(float targetx_ , float targety_) {
        // If the block already sits on the target, Unity's Normalize leaves a zero vector, and
        // both axes pass the >= arrival test on the next update.
        _v2MovingVector.x = targetx_ - x;
        _v2MovingVector.y = targety_ - y;

        _v2MovingVector.Normalize();
    }


    protected virtual void OnAnimationComplete() {
        // Ignored unless a one-shot state clip was playing, so completions of looping clips do
        // nothing. When a clip ends while the block is STABLE, the idle loop resumes.
        if(_bStateAnimationPlaying == false)
            return;
        _bStateAnimationPlaying = false;
        switch(_enumGeneralState) {
            case E_BlockState.STABLE:
                PlayIdleAnimation();
                break;
        }
    }

    protected virtual void StopAnimation() {
        if (_bStateAnimationPlaying == false)
            return;
        _bStateAnimationPlaying = false;
    }

    protected virtual void OnAnimationCompleteForSpine(TrackEntry trackEntry)
    {
        // Spine counterpart with the same rule. It is subscribed in SetSkin and removed in
        // Destroy.
        if (_bStateAnimationPlaying == false)
            return;
        _bStateAnimationPlaying = false;
        switch (_enumGeneralState)
        {
            case E_BlockState.STABLE:
                PlayIdleAnimation();
                break;
        }
    }

    protected virtual void PlayMergeAnimation()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayMergeAnimationForSpine();
            return;
        }
        if (_aniSkin == null)
            return;
        DorteRiaAnimationManager.PlayMecanimLoop(_aniSkin, GetMergeAnimationName());
        _bStateAnimationPlaying = true;
    }

    protected virtual void PlayMergeAnimationForSpine()
    {
        if (_skeletonSkin == null)
            return;
        _skeletonSkin.enabled = true;
        _skeletonSkin.AnimationState.SetAnimation(0, GetMergeAnimationForSpine(), false);
        _bStateAnimationPlaying = false;
    }

    protected virtual string GetMergeAnimationName()
    {
        return "SPECIALMATCH";
    }

    protected virtual string GetMergeAnimationForSpine()
    {
        return "SPECIALMATCH";
    }

    public virtual void PlayIdleAnimation()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayIdelAnimationForSpine();
            return;
        }
        if (_aniSkin == null)
            return;
        DorteRiaAnimationManager.PlayMecanimLoop(_aniSkin, GetIdleAnimationName());
        _bStateAnimationPlaying = false;
    }

    protected virtual void PlayIdelAnimationForSpine()
    {
        if (_skeletonSkin == null)
            return;
        _skeletonSkin.enabled = true;
        _skeletonSkin.AnimationState.SetAnimation(0, GetIdleAnimationForSpine(), true);
        // For static-idle types, the skeleton is advanced one fixed step and LateUpdate applies
        // the pose; then the component is disabled. The other Spine play methods and Destroy
        // re-enable it.
        if(_property.isStaticIdle) {
            _skeletonSkin.Update(Time.fixedDeltaTime);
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

    protected virtual void PlayBounceAnimation()
    {
        // The bounce clip plays only for NORMAL and BRINGDOWN types, and never over another
        // one-shot clip.
        if (((type != E_Blocktype.NORMAL) &&(type != E_Blocktype.BRINGDOWN)) || _bStateAnimationPlaying)
            return;
        if (_bIsAnimationControlledBySpine)
        {
            PlayBounceAnimationForSpine();
            return;
        }
        if (_aniSkin == null)
            return;
        DorteRiaAnimationManager.PlayMecanim(_aniSkin, _property.animation_bounce, null);
        _bStateAnimationPlaying = true;
    }

    protected virtual void PlayBounceAnimationForSpine()
    {
        if (_skeletonSkin == null)
            return;
        _skeletonSkin.enabled = true;
        _skeletonSkin.AnimationState.SetAnimation(0, _property.animation_bounce, false);
        _bStateAnimationPlaying = true;
        // The overlay bounces along with the Spine skin.
        if(_layered != null) {
            _layered.PlayBounceAnimation();
        }
    }

    protected virtual void PlayPopAnimation()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayPopAnimationForSpine();
            return;
        }
        if (_aniSkin == null)
            return;
        // An empty pop name skips the clip and leaves _bStateAnimationPlaying unchanged.
        if (_property.animation_pop == string.Empty)
            return;
        DorteRiaAnimationManager.PlayMecanim(_aniSkin, GetPopAnimationName(), null);
        _bStateAnimationPlaying = true;
    }

    protected virtual void PlayPopAnimationForSpine()
    {
        if (_skeletonSkin == null)
            return;
        // A skeleton without the pop animation just hides the block and clears the clip flag, so
        // disposal does not wait on a completion event.
        if (_skeletonSkin.skeleton.data.FindAnimation(GetPopAnimationNameFroSpine()) == null)
        {
            visible = false;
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

    public virtual void PlayMakeAnimation()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayMakeAnimationForSpine();
            return;
        }
        if (_aniSkin == null)
            return;
        DorteRiaAnimationManager.PlayMecanim(_aniSkin, GetMakeAnimationName(), null);
        _bStateAnimationPlaying = true;
    }

    protected virtual void PlayMakeAnimationForSpine()
    {
        if (_skeletonSkin == null)
            return;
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

    public virtual void PlayHintAnimation()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayHintAnimationForSpine();
            return;
        }
        if (_aniSkin == null)
            return;
        DorteRiaAnimationManager.PlayMecanimLoop(_aniSkin, GetHintAnimationName());
        // Looping clips such as idle, hint and countdown clear _bStateAnimationPlaying, so
        // disposal never waits on them.
        _bStateAnimationPlaying = false;
    }

    protected virtual void PlayHintAnimationForSpine()
    {
        if (_skeletonSkin == null)
            return;
        _skeletonSkin.enabled = true;
        _skeletonSkin.AnimationState.SetAnimation(0, GetHintAnimationNameFroSpine(), true);
        _bStateAnimationPlaying = false;
    }

    protected virtual string GetHintAnimationName()
    {
        return _property.animation_hint;
    }

    protected virtual string GetHintAnimationNameFroSpine()
    {
        return _property.animation_prefix + _property.animation_hint;
    }

    public virtual void PlayCountdownAnimaiton()
    {
        if (_bIsAnimationControlledBySpine)
        {
            PlayCountdownAnimaitonForSpine();
            return;
        }
        if (_aniSkin == null)
            return;
        _bStateAnimationPlaying = false;
        DorteRiaAnimationManager.PlayMecanim(_aniSkin, GetCountdownAnimationName(), null);
    }

    protected virtual void PlayCountdownAnimaitonForSpine()
    {
        if (_skeletonSkin == null)
            return;
        _skeletonSkin.enabled = true;
        _bStateAnimationPlaying = false;
        _skeletonSkin.AnimationState.SetAnimation(0, GetCountdownAnimationNameForSpine(), true);
    }

    protected virtual string GetCountdownAnimationName()
    {
        return _property.animation_countdown;
    }

    protected virtual string GetCountdownAnimationNameForSpine()
    {
        return _property.animation_prefix + _property.animation_countdown;
    }

    protected virtual void PlayExternalPopAnimation()
    {
    }
    protected virtual void PlayMakeSound()
    {
        // NONE means this type has no make sound; the pop and bounce sounds follow the same rule.
        if (_property.SFX_MAKE == E_SoundType.NONE)
            return;
        GameSoundManager.Instance.PlaySFX(_property.SFX_MAKE);
    }
    protected virtual void PlayPopSound()
    {
        if (_property.SFX_POP == E_SoundType.NONE)
            return;
        GameSoundManager.Instance.PlaySFX(_property.SFX_POP);
    }

    protected virtual void PlayBounceSound()
    {
        if (_property.SFX_BOUNCE == E_SoundType.NONE)
            return;
        GameSoundManager.Instance.PlaySFX(_property.SFX_BOUNCE);
    }
}
