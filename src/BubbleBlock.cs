/*
 * Defines a bubble block that spreads by turning a neighbouring cell into another bubble.
 * RunBubble shuffles the neighbour list and, depending on the priority number, takes the first
 * in-use cell with a normal tile that is empty (0), holds an unlayered normal block (1) or holds
 * an unlayered special block (2). CreateBubble then disposes of any block in that cell and
 * attaches a newly allocated bubble. The new bubble's generation animation is chosen from the
 * direction of the source cell.
 */
using System.Collections.Generic;
using DorteRia;
using UnityEngine;

public class BubbleBlock : BlockBase
{
    public BubbleBlock()
    {
        type = E_Blocktype.BUBBLE;
        _property = Properties.BUBBLE_BLOCK;

        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    public override void SetSkin()
    {
        base.SetSkin();

        PlayIdleAnimation();
    }

    protected override string GetIdleAnimationName()
    {
        return this._property.animation_idle + "_" + health;
    }

    protected override string GetIdleAnimationForSpine()
    {
        return _property.animation_prefix + _property.animation_idle;
    }

    public bool RunBubble(int priority)
    {
        if (this.boardcell == null)
        {
            return false;
        }

        // Copies the neighbour list so that shuffling leaves the cell's own list in order and the
        // pick among matching neighbours is random.
        List<BoardCell> list = new List<BoardCell>(this.boardcell.listNearBoardCell);
        Utility.ShuffleList(list);

        foreach (BoardCell cell in list)
        {
            // Only cells in use with a normal tile can receive a bubble.
            if (false == cell.isUsing || null == cell.tile || false == cell.tile.type.Equals(E_Tiletype.NORMAL))
                continue;

            switch (priority)
            {
                case 0:
                    if (cell.block == null)
                    {
                        CreateBubble(cell);
                        return true;
                    }
                    break;
                case 1:
                    if (cell.block != null && cell.block.type.Equals(E_Blocktype.NORMAL) && cell.block.IsLayered() == false)
                    {
                        CreateBubble(cell);
                        return true;
                    }
                    break;
                case 2:
                    if (cell.block != null && cell.block is SpecialBlockBase && cell.block.IsLayered() == false)
                    {
                        CreateBubble(cell);
                        return true;
                    }
                    break;
                default:
                    // An unknown priority returns false at the first neighbour that passes the
                    // tile check, without scanning further.
                    return false;
            }
        }

        return false;
    }

    private void CreateBubble(BoardCell target)
    {
        // Delete Block
        if (target.block != null)
        {
            // The old block is marked for disposal and unlinked from the cell on both sides before
            // the bubble takes its place.
            target.block.SetReadyToDispose();
            target.block.DetachFromBoardCell();
            target.DetachBlock();
        }

        // Create Bubble
        BlockBase block = Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.BUBBLE, null);

        block.x = target.displayX;
        block.y = target.displayY;

        target.AttachBlock(block);
        block.AssignBoardCell(target);

        (block as BubbleBlock).PlayGenAnimation(this.boardcell);

        // The new bubble gets a short invincibility of 0.2, in the units SetInvincible takes.
        block.SetInvincible(0.2f);
    }

    public void PlayGenAnimation(BoardCell from_)
    {
        if (_skeletonSkin == null)
        {
            return;
        }

        string direction = string.Empty;
        // The direction names the side of this cell that the source lies on, with columns checked
        // first; e.g. a source in the same column with a larger row gives DOWN.
        if (from_.Col < this.boardcell.Col)
            direction = "LEFT";
        else if (from_.Col > this.boardcell.Col)
            direction = "RIGHT";
        else if (from_.Row < this.boardcell.Row)
            direction = "UP";
        else
            direction = "DOWN";

        _skeletonSkin.enabled = true;

        // Played once on track 0, and the flag records that a state animation is running.
        _skeletonSkin.AnimationState.SetAnimation(0, "SANDMAKE_"+direction, false);
        _bStateAnimationPlaying = true;
    }
}
