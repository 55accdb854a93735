/*
 * Jack-in-the-box obstacle that stores pending steps when hit and later drives across the board in
 * one fixed direction, leaving a normal block of its color behind each step. Hits go through
 * Collect, which raises a step count and lights a pooled ready effect; if the cell ahead is
 * already blocked, the box plays its exit sequence at once. Run enters the obstacle-action state,
 * and UpdateObstacelActionState then calls CheckAndMove whenever movement is idle, until steps run
 * out or a dead end is found. A dead end triggers a two-stage pop, a 1280-unit fly-off and
 * termination once movement stops.
 */
using DorteRia;
using Spine;
using System.Collections.Generic;
using UnityEngine;

public class JackInTheBoxBlock : BlockBase
{
    /// <summary>
    /// Grid step per move in column and row units, set from distance in SetDirectionVector.
    /// </summary>
    private Vector2Int _v2Direction;
    /// <summary>
    /// Pending steps; each hit adds one and each successful move removes one.
    /// </summary>
    private int _intCount;
    private PoolItemContainer _picReadyEffect;
    private GameObject _goReadyEffect;
    /// <summary>
    /// Set once the cell ahead cannot take the box; after that, movement and idle animation no
    /// longer resume.
    /// </summary>
    private bool _bReachDeadEnd;
    /// <summary>
    /// Becomes true when the final exit step starts its fly-off move; termination waits on it.
    /// </summary>
    private bool _bFinishStepDone;
    /// <summary>
    /// Blocks further collection once the box has committed to leaving.
    /// </summary>
    private bool _bAlreadyCollected;
    /// <summary>
    /// Per-direction animation prefix; every spine animation name below is built on it.
    /// </summary>
    private string _strAnimationBase = string.Empty;

    public JackInTheBoxBlock()
    {
        type = E_Blocktype.JACKINTHEBOX;
        _property = Properties.JACKINTHEBOX_BLOCK;
        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;

        // The ready effect is taken from the pool once, placed on the inner effect layer and
        // hidden until a hit shows it.
        _picReadyEffect = IngameObjectPoolManager.Instance.GetItem("TRUCKREADY");
        _goReadyEffect = _picReadyEffect.GetItem();
        GameBoardDisplayManager.Instance.AddInnerEffect(_goReadyEffect);
        _goReadyEffect.SetActive(false);
    }

    public Vector2Int v2Direction
    {
        get { return _v2Direction; }
    }

    public override void Destroy()
    {
        // Step handlers are removed before base destruction so none of the exit steps can fire
        // afterwards; the pooled effect is returned after the base runs.
        if (_skeletonSkin != null)
        {
            _skeletonSkin.AnimationState.Complete -= OnPreFinishStep1AnimationComplete;
            _skeletonSkin.AnimationState.Complete -= OnPreFinishStep2AnimationComplete;
            _skeletonSkin.AnimationState.Complete -= OnFinishStep1AnimationComplete;
            _skeletonSkin.AnimationState.Complete -= OnFinishStep2AnimationComplete;
        }
        base.Destroy();
        if (_picReadyEffect != null)
        {
            IngameObjectPoolManager.Instance.ReleaseItem(_picReadyEffect);
            _picReadyEffect = null;
        }
    }

    public override void SetParam(GameBoardObjectParameter param_)
    {
        if (param_ == null)
            return;

        // A field value of -1 means use the property default, e.g. S = -1 takes default_distance.
        health = param_.L == -1 ? _property.default_level : param_.L;
        color = param_.C == -1 ? _property.default_color : param_.C;
        direction = param_.D == -1 ? _property.default_direction : param_.D;
        distance = param_.S == -1 ? _property.default_distance : param_.S;

        // Must follow the distance assignment, since the direction vector and animation prefix are
        // derived from distance.
        SetDirectionVector();
    }

    protected override void OnAnimationComplete()
    {
        if (!_bStateAnimationPlaying)
            return;
        _bStateAnimationPlaying = false;
        
        // Once a dead end is reached the exit sequence owns the animation, so idle or move must
        // not replace it.
        if (_bReachDeadEnd) return;

        switch (_enumGeneralState)
        {
            case E_BlockState.STABLE: PlayIdleAnimation(); break;
            case E_BlockState.OBSTACLEACTION: PlayMoveAnimation(); break;
        }
    }

    private void SetDirectionVector()
    {
        // Distance 0 to 3 picks one of four unit steps, e.g. 1 gives (1, 0), plus a matching
        // animation suffix; any other value leaves a zero vector and keeps the previous prefix.
        _v2Direction = new Vector2Int(0, 0);

        switch (this.distance)
        {
            case 0:
                this._v2Direction.y = -1;
                _strAnimationBase = _property.animation_prefix + "DOWN";
                break;
            case 1:
                this._v2Direction.x = 1;
                _strAnimationBase = _property.animation_prefix + "LEFT";
                break;
            case 2:
                this._v2Direction.y = 1;
                _strAnimationBase = _property.animation_prefix + "UP";
                break;
            case 3:
                this._v2Direction.x = -1;
                _strAnimationBase = _property.animation_prefix + "RIGHT";
                break;
        }
    }

    /// <summary>
    /// Every pop source, including skills, bombs, finale, marble, rainbow and hammer, only adds a
    /// pending step through Collect.
    /// </summary>
    public override void SetPop(bool affectnear_, bool byskill_ = false)
    {
        Collect();
    }

    public override void SetPopByLineRemove(SkillLineRemove skill)
    {
        Collect();
    }

    public override void SetPopByBomb(SkillBomb skill)
    {
        Collect();
    }

    public override void SetPopByBomb2(SkillBomb2 skill)
    {
        Collect();
    }

    public override void SetPopByFinale()
    {
        Collect();
    }

    public override void SetPopByMarble()
    {
        Collect();
    }

    public override void SetPopByRainbow()
    {
        Collect();
    }

    public override void SetPopByHammer()
    {
        Collect();
    }

    public override void SetAffectedByNear()
    {
        // A layered object takes neighbouring hits first; the box itself is collected only if its
        // property allows near effects.
        if (_layered != null && _layered.IsAffectableByNear())
        {
            _layered.SetPop();
            return;
        }

        if (!_property.isAffectableByNear)
            return;

        Collect();
    }

    private void Collect()
    {
        if (_bAlreadyCollected) return;

        // While the box is already moving, a hit only adds a step; otherwise it also shows the
        // ready effect and checks whether it can move at all.
        ++_intCount;
        if (_enumGeneralState != E_BlockState.OBSTACLEACTION)
        {
            SetReady(true);
            CheckPreCollect();
        }
    }

    private void CheckPreCollect()
    {
        // If the first cell ahead is missing or refuses a box, the count is dropped and the exit
        // sequence starts at once, e.g. for a box facing the board edge.
        BoardCell targetcell = this.boardcell._board.getBoardCellByPos(this.boardcell.Col + _v2Direction.x, this.boardcell.Row + _v2Direction.y);

        if ((targetcell == null) || (targetcell.IsJackInTheBoxable() == false))
        {
            SetReady(false);
            _intCount = 0;
            _bReachDeadEnd = true;
            _bAlreadyCollected = true;
            StartPreCollectStep();
        }
    }

    private void StartPreCollectStep()
    {
        // Spine completion now goes to the step handlers instead of the normal animation callback.
        _enumGeneralState = E_BlockState.CUSTOMSTATE;
        _skeletonSkin.AnimationState.Complete -= OnAnimationCompleteForSpine;
        _skeletonSkin.AnimationState.Complete += OnPreFinishStep1AnimationComplete;
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "POP2", false);
        if (boardcell != null) boardcell._board.OnPop(boardcell, this);

        GameSoundManager.Instance.PlaySFX(E_SoundType.OBSTACLE_TRUCK_OUT);
    }

    private void OnPreFinishStep1AnimationComplete(TrackEntry trackEntry)
    {
        _skeletonSkin.AnimationState.Complete -= OnPreFinishStep1AnimationComplete;
        _skeletonSkin.AnimationState.Complete += OnPreFinishStep2AnimationComplete;
        GameBoardDisplayManager.Instance.AddOuterEffect(_goSkin);
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "POP1", false);
    }

    private void OnPreFinishStep2AnimationComplete(TrackEntry trackEntry)
    {
        _skeletonSkin.AnimationState.Complete -= OnPreFinishStep2AnimationComplete;
        // The early exit ends by looping the pop animation and returning to stable; Run later
        // resumes it through the final step.
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "POP1", true);
        SetStableState();
    }

    /// <summary>
    /// Single step without the deadlock and waiting checks that CheckAndMove applies; false with no
    /// pending steps or a blocked cell, true after moving and refilling the old cell.
    /// </summary>
    public bool Move()
    {
        if (_intCount == 0)
            return false;

        SetReady(false);

        BoardCell old = this.boardcell;

        BoardCell targetcell = this.boardcell._board.getBoardCellByPos(this.boardcell.Col + _v2Direction.x, this.boardcell.Row + _v2Direction.y);
        if ((targetcell == null) || (targetcell.IsJackInTheBoxable() == false))
        {
            return false;
        }

        --_intCount;

        MoveToTargetPosition(targetcell);
        CreateNewNormalBlockOnOldPosition(old);

        return true;
    }

    private void MoveToTargetPosition(BoardCell target)
    {
        // Any block already in the target is soft-terminated, then the box changes cells before
        // sliding there at belt speed.
        if (target.block != null)
            target.block.SetSoftTerminate();

        boardcell.DetachBlock();
        DetachFromBoardCell();
        AssignBoardCell(target);
        target.AttachBlock(this);

        SetMoveToMyBoardCellPosition(GameEngineConfig.BELT_VELOCITY);
    }

    private void CreateNewNormalBlockOnOldPosition(BoardCell old)
    {
        // The vacated cell receives a fresh normal block in the box's color, so the box leaves no
        // empty cell behind.
        GameBoardObjectParameter param = new GameBoardObjectParameter();
        param.C = this.color;

        BlockBase newblock = GameBoardManager.Instance.AllocBlock(E_Blocktype.NORMAL, param);

        newblock.x = old.displayX;
        newblock.y = old.displayY;

        old.AttachBlock(newblock);

        newblock.AssignBoardCell(old);
        newblock.PlayMakeAnimation();
        newblock.SetInvincible(0.0f);
    }

    /// <summary>
    /// Drops pending steps without moving.
    /// </summary>
    public void ClearCount()
    {
        _intCount = 0;
    }

    protected override void UpdateObstacelActionState(float delta_)
    {
        // Both collected and dead-end boxes wait here for the fly-off to finish and movement to
        // stop before termination.
        if (_bAlreadyCollected)
        {
            if (_bFinishStepDone && _enumMovingState == E_BlockMovingState.IDLE)
            {
                SetTerminate();
            }

            return;
        }

        if (_bReachDeadEnd)
        {
            if (_bFinishStepDone && _enumMovingState == E_BlockMovingState.IDLE)
            {
                SetTerminate();
            }

            return;
        }

        // When idle, try a step; a false result ends the action normally, or starts the exit
        // sequence if the step found a dead end.
        if (_enumMovingState == E_BlockMovingState.IDLE && CheckAndMove() == false)
        {
            if (_bReachDeadEnd == false)
            {
                SetObstacelActionStateComplete();
                PlayIdleAnimation();
            }
            else
            {
                StartCollectStep();
            }
        }
    }

    /// <summary>
    /// Same two-stage pop as the early path but ending in the fly-off; _bFinishStepDone is cleared
    /// so termination waits.
    /// </summary>
    private void StartCollectStep()
    {
        _bFinishStepDone = false;
        _skeletonSkin.AnimationState.Complete -= OnAnimationCompleteForSpine;
        _skeletonSkin.AnimationState.Complete += OnFinishStep1AnimationComplete;
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "POP2", false);
        if (boardcell != null) boardcell._board.OnPop(boardcell, this);

        GameSoundManager.Instance.PlaySFX(E_SoundType.OBSTACLE_TRUCK_OUT);
    }

    private void OnFinishStep1AnimationComplete(TrackEntry trackEntry)
    {
        _skeletonSkin.AnimationState.Complete -= OnFinishStep1AnimationComplete;
        _skeletonSkin.AnimationState.Complete += OnFinishStep2AnimationComplete;
        GameBoardDisplayManager.Instance.AddOuterEffect(_goSkin);
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "POP1", false);
    }

    private void OnFinishStep2AnimationComplete(TrackEntry trackEntry)
    {
        _skeletonSkin.AnimationState.Complete -= OnFinishStep2AnimationComplete;
        
        // Loops OUT, releases the cell and notifies the board, then sends the box 1280 units on,
        // e.g. direction (0, 1) adds 1280 to y.
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "OUT", true);

        if (boardcell != null)
        {
            boardcell.DetachBlock();
            boardcell._board.onEmpty(boardcell);
            boardcell.DispatchEvent(E_BoardCellEvent.JACKINTHEBOX_REMOVED, this);
            boardcell = null;
        }

        _bFinishStepDone = true;

        SetCustomTargetMove(new Vector2(x + _v2Direction.x * 1280.0f, y + _v2Direction.y * 1280.0f), GameEngineConfig.MERGE_VELOCITY, 1.0f);

        GameSoundManager.Instance.PlaySFX(E_SoundType.OBSTACLE_TRUCK_OUT2);
    }

    private bool CheckAndMove()
    {
        // The ready effect is hidden on each attempt, even when no step is pending.
        SetReady(false);

        if (_intCount == 0)
            return false;

        BoardCell old = this.boardcell;

        BoardCell targetcell = this.boardcell._board.getBoardCellByPos(this.boardcell.Col + _v2Direction.x, this.boardcell.Row + _v2Direction.y);

        // Steps are dropped if the chain of moving boxes ahead leads back to this one, since each
        // would wait on the next.
        if (CheckDeadLockSituation(targetcell))
        {
            _intCount = 0;
            return false;
        }

        // A moving box ahead that does not face this one should clear the cell, so report progress
        // without moving and retry on the next idle update.
        if (IsTargetJackIntheBoxNotTowardsMe(targetcell))
        {
            return true;
        }

        if ((targetcell == null) || (targetcell.IsJackInTheBoxable() == false))
        {
            _intCount = 0;
            _bReachDeadEnd = true;
            return false;
        }

        --_intCount;

        MoveToTargetPosition(targetcell);
        CreateNewNormalBlockOnOldPosition(old);

        // The old cell reports the box leaving only on this path, not in Move.
        old.DispatchEvent(E_BoardCellEvent.JACKINTHEBOX_REMOVED, this);

        return true;
    }

    /// <summary>
    /// True only for an in-action box ahead whose direction is not exactly opposite; (1, 0) against
    /// (-1, 0) sums to zero and gives false, (1, 0) against (0, 1) gives true.
    /// </summary>
    private bool IsTargetJackIntheBoxNotTowardsMe(BoardCell target)
    {
        JackInTheBoxBlock targetblock = null;

        if (target != null)
        {
            if (target.block != null && target.block.type == E_Blocktype.JACKINTHEBOX)
            {
                targetblock = target.block as JackInTheBoxBlock;
            }
        }

        if (targetblock == null)
            return false;

        if (targetblock.IsInAction() == false)
            return false;

        if (this._v2Direction.x + targetblock.v2Direction.x == 0)
        {
            if (this._v2Direction.y + targetblock.v2Direction.y == 0)
            {
                return false;
            }
        }

        return true;
    }

    private bool CheckDeadLockSituation(BoardCell target)
    {
        return CheckDeadLockSituation(target, new HashSet<BoardCell>());
    }

    /// <summary>
    /// Follows each moving box's next cell; true when the chain reaches this box's cell, while the
    /// visited set stops cycles that do not include it.
    /// </summary>
    private bool CheckDeadLockSituation(BoardCell target, HashSet<BoardCell> visited)
    {
        if (target == this.boardcell)
            return true;

        if (target == null) return false;
        if (!visited.Add(target)) return false;
        if (target.block == null) return false;
        if (target.block.type != E_Blocktype.JACKINTHEBOX) return false;
        if ((target.block as JackInTheBoxBlock).IsInAction() == false) return false;

        return CheckDeadLockSituation((target.block as JackInTheBoxBlock).GetNextTarget(), visited);
    }

    public BoardCell GetNextTarget()
    {
        BoardCell targetcell = this.boardcell._board.getBoardCellByPos(this.boardcell.Col + _v2Direction.x, this.boardcell.Row + _v2Direction.y);
        return targetcell;
    }

    /// <summary>
    /// A collected box jumps straight to the final exit step; otherwise a pending step is needed to
    /// start the move loop; returns whether anything started.
    /// </summary>
    public bool Run()
    {
        if (_bAlreadyCollected)
        {
            SetObstacelActionState();
            OnFinishStep2AnimationComplete(null);
            return true;
        }

        if (_intCount == 0)
            return false;

        SetObstacelActionState();
        PlayMoveAnimation();

        return true;
    }

    public bool IsInAction()
    {
        return _enumGeneralState == E_BlockState.OBSTACLEACTION;
    }

    /// <summary>
    /// Idle names vary by distance, e.g. suffix _2 for distance 2.
    /// </summary>
    protected override string GetIdleAnimationName()
    {
        return this._property.animation_idle + "_" + this.distance;
    }

    protected override string GetIdleAnimationForSpine()
    {
        return _strAnimationBase + _property.animation_idle;
    }

    protected override string GetPopAnimationNameFroSpine()
    {
        return _strAnimationBase + _property.animation_pop + "1";
    }

    private void PlayMoveAnimation()
    {
        if (_bStateAnimationPlaying)
            return;
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "MOVE", true);
        _bStateAnimationPlaying = false;
        GameSoundManager.Instance.PlaySFX(E_SoundType.OBSTACLE_TRUCK_MOVE);
    }

    private void PlayCollectAnimation()
    {
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "POP2", false);
        _bStateAnimationPlaying = true;
    }

    /// <summary>
    /// Termination only marks the box for disposal; the collect flag is ignored.
    /// </summary>
    public override void SetTerminate(bool iscollect_ = false)
    {
        SetReadyToDispose();
    }

    /// <summary>
    /// Shows or hides the ready effect at the box's current position and plays the ready sound on
    /// either call.
    /// </summary>
    public void SetReady(bool value_)
    {
        _goReadyEffect.SetActive(value_);
        _goReadyEffect.transform.localPosition = new Vector3(x, y);
        GameSoundManager.Instance.PlaySFX(E_SoundType.OBSTACLE_TRUCK_ON);
    }
}
