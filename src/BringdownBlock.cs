/*
 * Defines a block that must be carried to a destination cell and cannot be popped. When a drop,
 * custom-target move or swap ends on a cell flagged as a bringdown destination, the block plays
 * its pop sound and hands itself to the skill manager's bringdown colour bomb skill. It is then
 * marked as held by a skill. SetDone later collects it, updating the game state's counters and
 * emptying its cell. The colour chosen in SetParam sets the prefix used for its Spine animation
 * names.
 */
using DorteRia;

public class BringdownBlock : BlockBase
{
    /// <summary>
    /// Spine animation prefix with a colour suffix, built in SetParam; idle and bounce names are
    /// appended to it.
    /// </summary>
    private string _strAnimationBase;

    public BringdownBlock()
    {
        type = E_Blocktype.BRINGDOWN;
        _property = Properties.BRINGDOWN_BLOCK;

        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetParam(GameBoardObjectParameter param_)
    {
        base.SetParam(param_);

        // Colour 0 means a colour drawn from the game state's drop table.
        if (color == 0)
        {
            // NOTE
            // change block color
            color = SingletonForGameObject<GameState>.Instance.PickColorFromDropTable();
        }

        _strAnimationBase = _property.animation_prefix;

        // Colours 1 to 6 each add a suffix; e.g. colour 3 gives the prefix plus "_GREEN". Any
        // other value leaves the bare prefix.
        switch (color)
        {
            case 1:
            _strAnimationBase += "_RED";
            break;
            case 2:
            _strAnimationBase += "_YELLOW";
            break;
            case 3:
            _strAnimationBase += "_GREEN";
            break;
            case 4:
            _strAnimationBase += "_MAGENTA";
            break;
            case 5:
            _strAnimationBase += "_NAVY";
            break;
            case 6:
            _strAnimationBase += "_BLUE";
            break;
        }
    }

    protected override void SetDropMStateComplete()
    {
        // Arriving on a destination cell triggers the final action and sets the block idle, in
        // place of the base completion.
        if (boardcell.isBringdownDestination)
        {
            FinalAction();
            SetIdleMState();
        }
        else
        {
            base.SetDropMStateComplete();
        }
    }

    protected override void SetCustomTargetMStateComplete()
    {
        if (boardcell.isBringdownDestination)
        {
            FinalAction();
            SetIdleMState();
        }
        else
        {
            base.SetCustomTargetMStateComplete();
        }
    }

    protected override void SetSwapStateComplete()
    {
        if (boardcell.isBringdownDestination)
        {
            FinalAction();
            SetIdleMState();
        }
        else
        {
            base.SetSwapStateComplete();
        }
    }

    public override void SetPop(bool affectnear_, bool byskill_ = false)
    {
        // These pop overrides leave the block itself untouched and pass the hit only to a layered
        // covering, if one is present.
        SetPopOnlyLayered();
    }

    public override void SetPopByLineRemove(SkillLineRemove skill)
    {
        SetPopOnlyLayered();
    }

    public override void SetPopByBomb(SkillBomb skill)
    {
        SetPopOnlyLayered();
    }

    public override void SetPopByBomb2(SkillBomb2 skill)
    {
        SetPopOnlyLayered();
    }

    public override void SetPopByMarble()
    {
        SetPopOnlyLayered();
    }

    private void SetPopOnlyLayered()
    {
        if (_layered != null)
        {
            _layered.SetPop();
        }
    }

    private void FinalAction()
    {
        // Only a block that is still in a cell can finish; its board and cell are handed to the
        // skill.
        if (boardcell != null)
        {
            PlayPopSound();

            // goto BringdownColorBomb if exsit
            Singleton<GameSkillManager>.Instance.AddBringDownColorBombSkill(boardcell._board, boardcell, this);

            // Marks the block as held by a skill; collection happens later through SetDone.
            SetHoldBySkill();
        }
    }

    private void Collect()
    {
        // Lowers the count of bringdown blocks on the board and flags that one was collected
        // during this turn.
        SingletonForGameObject<GameState>.Instance.bringdownCountOnBoard--;
        SingletonForGameObject<GameState>.Instance.bringdownCollectedAtThisTurn = true;

        SetIdleMState();

        if (boardcell != null)
        {
            // The pop is reported while the cell still links the block and its board, before the
            // detach below.
            boardcell._board.OnPop(boardcell, this);

            // force to set null!!
            boardcell.DetachBlock();
            boardcell._board.onEmpty(boardcell);
            boardcell = null;
            //          ^^^^ needed for ColorBomb complete event handling to request remove BringDown block
            //          if not,then model and boardcell_new is detached from boardcell.
        }

        SetReadyToDispose();
    }

    protected override string GetIdleAnimationName()
    {
        // The non-Spine idle name uses the colour number as its suffix; e.g. colour 2 gives the
        // idle name plus "_2".
        return _property.animation_idle + "_" + color;
    }

    protected override string GetIdleAnimationForSpine()
    {
        return _strAnimationBase + _property.animation_idle;
    }

    public void SetDone()
    {
        Collect();
    }

    protected override void PlayBounceAnimationForSpine()
    {
        if (_skeletonSkin == null)
        {
            return;
        }

        _skeletonSkin.enabled = true;

        // Bounce uses the colour prefix and plays once on track 0, and the flag records that a
        // state animation is running.
        _skeletonSkin.AnimationState.SetAnimation(0, _strAnimationBase + "BOUNCE", false);
        _bStateAnimationPlaying = true;

        if (_layered != null)
        {
            _layered.PlayBounceAnimation();
        }
    }
}
