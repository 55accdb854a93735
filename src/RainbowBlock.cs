/*
 * Rainbow special block that, when triggered by a skill or a swap, pops itself and is held by
 * skill until SetDone releases its cell and marks it for disposal; skill triggers also pick a
 * color from the drop table.
 */
using DorteRia;
using UnityEngine;

public class RainbowBlock : SpecialBlockBase
{
    public bool isDone;

    public RainbowBlock()
    {
        this.type = E_Blocktype.RAINBOW;
        this._property = Properties.RAINBOW_BLOCK;
        this._enumGeneralState = E_BlockState.STABLE;
        this._enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetParam(GameBoardObjectParameter param_)
    {
        if (param_ == null)
            return;

        this.health = param_.L == -1 ? this._property.default_level : param_.L;
        // Color is always reset to 0 here, ignoring the C parameter.
        this.color = 0;

        this.direction = param_.D == -1 ? this._property.default_direction : param_.D;
        this.distance = param_.S == -1 ? this._property.default_distance : param_.S;
    }

    public override void SetSkin()
    {
        base.SetSkin();
        if (GameState.Instance.IsLevelStarted)
        {
            PlayMakeSound();
            PlayMakeAnimation();
        }
    }

    protected override void SetSwapStateComplete()
    {
        // After a swap finishes, the swap effect is hidden and a special pop is reported to the
        // board while the block stays held.
        if (_goSwapEffect != null)
        {
            _goSwapEffect.SetActive(false);
        }

        if (boardcell != null)
        {
            PlayPopSound();
            boardcell._board.OnSpecialPop(boardcell, this);

            SetHoldBySkill();

            PlayPlayAnimation();
        }
    }

    public void SetDone()
    {
        // isDone makes repeated calls no-ops; the cell is released and reported empty before
        // disposal.
        if (isDone)
            return;

        if (this.boardcell != null)
        {
            this.boardcell._board.OnPop(this.boardcell, this);
            this.boardcell.DetachBlock();
            this.boardcell._board.onEmpty(this.boardcell);
            this.boardcell = null;
        }
        this.isDone = true;
        this.SetReadyToDispose();

        this.PlayTerminateAnimation();
    }

    public override void SetPopByLineRemove(SkillLineRemove skill)
    {
        // The carpet flag is raised only for this ignition and cleared afterward.
        IsPopBySomthingCarpeted = skill.IsCarpet;
        IgniteBySkill();
        IsPopBySomthingCarpeted = false;
    }

    public override void SetPopByBomb(SkillBomb skill)
    {
        IgniteBySkill();
    }

    public override void SetPopByBomb2(SkillBomb2 skill)
    {
        IsPopBySomthingCarpeted = skill.IsCarpet;
        IgniteBySkill();
        IsPopBySomthingCarpeted = false;
    }

    public override void SetPopByFinale()
    {
        IgniteBySkill();
    }

    public override void SetPopByMarble()
    {
        IgniteBySkill();
    }

    public override void SetPopByRainbow()
    {
        IgniteBySkill();
    }

    public override void SetPopByHammer()
    {
        IgniteBySkill();
    }

    public override void SetPopByETC()
    {
        IgniteBySkill();
    }

    public override void SetPopBySkill()
    {
        IgniteBySkill();
    }

    private void IgniteBySkill()
    {
        // Only when base SetPop has put the block into POPPING does it take a drop-table color and
        // get held on its cell.
        base.SetPop(false);

        if (this._enumGeneralState != E_BlockState.POPPING)
            return;

        this.color = GameState.Instance.PickColorFromDropTable();
        if (this.boardcell != null)
        {
            SetHoldBySkill();
        }
    }

    private void PlayPlayAnimation()
    {
    }

    private void PlayTerminateAnimation()
    {
    }
}
