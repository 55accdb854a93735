/*
 * Toy ball special block that rolls cell by cell in a direction, popping what it passes and
 * releasing its own cell after the first step. SetRoll stores direction and step count,
 * SetNextRoll picks the next cell and starts a move, and UpdateMe routes the ROLLING state to
 * UpdateMarbleRollingState, which completes each step when movement goes idle and chains the next
 * one. Hitting another ball passes the push on and bounces back. The roll ends with a special pop
 * and disposal when steps run out or the path is blocked.
 */
using DorteRia;
using UnityEngine;

public class ToyBallBlock : SpecialBlockBase
{
    /// <summary>
    /// Board cached at roll start, since the ball leaves its cell after the first step.
    /// </summary>
    private Board _board;
    private BoardCell _currentPosition;
    /// <summary>
    /// Cell the current step is heading to; becomes _currentPosition when the step completes.
    /// </summary>
    private BoardCell _currentTargetPosition;
    /// <summary>
    /// Keeps the cell being left from being hit more than once during one step.
    /// </summary>
    private bool _bAlreadyCurrentTargetAffected = false;
    private Vector2 _v2RollingDir;
    private int _intMovingFrame = 0;
    /// <summary>
    /// Steps left; checked before each step, so a count of 2 makes exactly two steps.
    /// </summary>
    private int _intRollingRemainCount = 0;

    public ToyBallBlock()
    {
        this.type = E_Blocktype.TOYBALL;
        this._property = new ToyBallBlockProperty();
        this._enumGeneralState = E_BlockState.STABLE;
        this._enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetSkin()
    {
        base.SetSkin();
        PlayMakeAnimation();
    }
    protected override void PlayPopAnimation()
    {
    }
    protected void SetMarbleRollingState()
    {
        this._enumGeneralState = E_BlockState.ROLLING;

        this.PlayRollingAnimation();
    }

    protected void SetMarbleRollingStateComplete()
    {
        // Ends a step: counts it, glows and pops the reached cell, releases the original cell if
        // still held, then advances.
        --this._intRollingRemainCount;

        if (this._currentTargetPosition.tile != null)
        {
            this._currentTargetPosition.tile.PlayGlow();
        }

        if (this._currentTargetPosition.IsPoppable())
        {
            this._currentTargetPosition.block.SetPopByMarble();
        }

        // boardcell is only set for the first step; later steps pass through cells without
        // occupying them.
        if (this.boardcell != null)
        {
            this.boardcell.DetachBlock();
            this.boardcell._board.onEmpty(this.boardcell);
            this.boardcell = null;
        }

        this._currentPosition = this._currentTargetPosition;
        this._bAlreadyCurrentTargetAffected = false;

        this.SetNextRoll();
    }

    protected void UpdateMarbleRollingState(float delta_)
    {
        if (this._enumMovingState == E_BlockMovingState.IDLE)
        {
            this.SetMarbleRollingStateComplete();
        }
        else
        {
            // While moving, the cell being left is popped once and glows.
            if (this._bAlreadyCurrentTargetAffected == false)
            {
                if (this._currentPosition != null && this._currentPosition.IsPoppable())
                {
                    this._bAlreadyCurrentTargetAffected = true;
                    this._currentPosition.block.SetPopByMarble();

                    if (this._currentPosition.tile != null)
                    {
                        this._currentPosition.tile.PlayGlow();
                    }
                }
            }
        }
        ++this._intMovingFrame;
    }
    public override void UpdateMe(float delta_)
    {
        this.UpdateAlphaScale(delta_);
        this.UpdateMstate(delta_);

        switch (this._enumGeneralState)
        {
            case E_BlockState.ROLLING:
                this.UpdateMarbleRollingState(delta_);
                break;

            default:
                this.UpdateGeneralState(delta_);
                break;
        }

    }

    private string GetMarbleRollingAnimationName()
    {
        return string.Empty;
    }

    public void SetRollByToyBall(Vector2 pushto_, int count_)
    {
        this.SetRoll(pushto_, count_);
    }
    public void SetRoll(Vector2 pushto_, int count_)
    {
        // Only a stable ball can start rolling; a layered object on it takes the push instead.
        if (this.IsStableState() == false)
            return;

        if (this._layered != null)
        {
            this._layered.SetPop();
            return;
        }

        this._v2RollingDir = pushto_;
        this._intRollingRemainCount = count_;

        // Without a cell, the previous position and board are kept.
        if (this.boardcell != null)
        {
            this._currentPosition = this.boardcell;
            this._bAlreadyCurrentTargetAffected = false;
            this._board = this.boardcell._board;
        }


        this.SetNextRoll(true);
    }

    public void SetRollDone()
    {
        // Reports the special pop at the last cell reached, then frees any held cell and marks the
        // ball for disposal.
        if (this._currentPosition != null)
        {
            this._currentPosition._board.OnSpecialPop(this._currentPosition, this);
        }

        if (this.boardcell != null)
        {
            this.boardcell.DetachBlock();
            this.boardcell._board.onEmpty(this.boardcell);
            this.boardcell = null;
        }

        PlayPopAnimation();
        SetReadyToDispose();

    }

    public void SetNextRoll(bool notyetrolled = false)
    {
        this._currentTargetPosition = this._board.getBoardCellByPos(this._currentPosition.Col + (int)this._v2RollingDir.x, this._currentPosition.Row + (int)this._v2RollingDir.y);

        bool checkNextIsMarble = false;
        // On hitting another ball, push it on and bounce back the other way
        if (this._currentTargetPosition != null && this._currentTargetPosition.isUsing)
        {
            if (this._currentTargetPosition.block != null && this._currentTargetPosition.block.type == E_Blocktype.TOYBALL)
            {
                ((this._currentTargetPosition.block as ToyBallBlock)).SetRollByToyBall(new Vector2(this._v2RollingDir.x, this._v2RollingDir.y), 99);
                // The pushed ball rolls with count 99, and this one also gets 99 steps reversed;
                // if the cell behind is missing, unused or holds another ball, the roll ends.
                this._intRollingRemainCount = 99;
                this._v2RollingDir *= -1.0f;
                this._currentTargetPosition = this._board.getBoardCellByPos(this._currentPosition.Col + (int)this._v2RollingDir.x,
                    this._currentPosition.Row + (int)this._v2RollingDir.y);

                if (this._currentTargetPosition == null || this._currentTargetPosition.isUsing == false || (this._currentTargetPosition.block != null && this._currentTargetPosition.block.type == E_Blocktype.TOYBALL))
                {
                    checkNextIsMarble = true;
                }
            }
        }
        else
        {
            // A missing or unused target ends the roll; a used cell with any other block lets it
            // continue.
            checkNextIsMarble = true;
        }

        if (this._intRollingRemainCount == 0 || checkNextIsMarble)
        {
            // A ball that ends before moving still makes its own tile glow.
            if (notyetrolled && this._currentPosition != null && this._currentPosition.tile != null)
            {
                this._currentPosition.tile.PlayGlow();
            }

            this.SetRollDone();
            return;
        }

        float velocity = GameEngineConfig.MARBLE_MOVE_VELOCITY;
        // Diagonal steps scale speed by the square root of two, e.g. v becomes about 1.414v, since
        // such a step spans both a column and a row.
        if (this._v2RollingDir.x != 0.0f && this._v2RollingDir.y != 0.0f)
        {
            velocity *= Mathf.Sqrt(2.0f);
        }

        this.SetCustomTargetMove(new Vector2(this._currentTargetPosition.displayX, this._currentTargetPosition.displayY), velocity);

        this.SetMarbleRollingState();
    }

    /// <summary>
    /// Finale and line-clear hits start a 99-step roll, in a random or the skill's direction.
    /// </summary>
    public override void SetPopByFinale()
    {
        SetRoll(GetDirectionVector(), 99);
    }

    public override void SetPopByLineRemove(SkillLineRemove skill)
    {
        SetRoll(skill.v2Direction, 99);
    }

    /// <summary>
    /// Bomb, marble and rainbow hits leave the ball in place.
    /// </summary>
    public override void SetPopByBomb(SkillBomb skill)
    {

    }

    public override void SetPopByMarble()
    {

    }

    public override void SetPopByRainbow()
    {

    }

    public Vector2 GetDirectionVector()
    {
        // Random.Range with ints excludes the upper bound, giving -1 to 1 per axis; (0, 0) is
        // rerolled.
        var x = (int)Mathf.Floor(UnityEngine.Random.Range(0, 3)) - 1;
        var y = (int)Mathf.Floor(UnityEngine.Random.Range(0, 3)) - 1;
        if (x == 0 && y == 0) return GetDirectionVector();
        return new Vector2(x, y);
    }

    private void PlayRollingAnimation()
    {
        DorteRia.AnimationPlayer.PlayMecanim(this._aniSkin, "ROLL");
        this._bStateAnimationPlaying = false;
    }
}
