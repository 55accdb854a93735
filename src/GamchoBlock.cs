/*
 * Defines a block that belongs to a group given by its colour and can be released as part of a
 * chain. Release accepts a matching block that has not been released yet and starts its popping
 * state with a delay and a release animation. When popping ends, a released or fully damaged block
 * releases its same-group neighbours. If none accept, it tries the same-group blocks across the
 * board in shuffled order until one accepts. The block then empties its cell and marks itself for
 * disposal, so one release can pass through a whole group.
 */
using System.Collections.Generic;
using DorteRia;
using UnityEngine;

public class GamchoBlock : BlockBase
{
    /// <summary>
    /// Set once the block is released or destroyed; after that, Release calls on this block return
    /// false.
    /// </summary>
    private bool _bReleased;

    public GamchoBlock()
    {
        type = E_Blocktype.GAMCHO;
        _property = Properties.GAMCHO_BLOCK;

        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;
    }

    protected override string GetPopAnimationName()
    {
        return _property.animation_pop + "_" + health;
    }

    protected override string GetIdleAnimationName()
    {
        return _property.animation_idle + "_" + health;
    }

    public bool Release(int groupid)
    {
        if (_bReleased == true)
        {
            return false;
        }

        // The group id is compared with colour, so only blocks of the same colour join the chain.
        if (groupid != color)
        {
            return false;
        }

        if (_enumGeneralState == E_BlockState.POPPING && health <= 0)
        {
            // NOTE
            // 막 터지고 있는 상태에서 영향받는 쪽을 방지한다.
            // 터지는 흔들림과 남은 상태 동안 다른 젬초기가 터질 경우 일자로 남는 상황 방지
            return false;
        }

        // Together with the POPPING state, zero health also makes the check above reject any later
        // Release.
        _bReleased = true;
        health = 0;

        _enumGeneralState = E_BlockState.POPPING;
        // The state timer is set to the release delay before popping completes.
        _fStateTimer = GameEngineConfig.GAMCHO_RELEASE_DELAY_TIME;

        DorteRiaAnimationManager.PlayMecanim(_aniSkin, "RELEASE", null);
        _bStateAnimationPlaying = true;

        return true;
    }

    protected override void SetPoppingStateComplete()
    {
        // Release sets the flag before popping, so a released block takes the first branch and a
        // block popped by damage takes the second.
        if (_bReleased == true)
        {
            HandleReleasedComplete();
        }
        else
        {
            HandlePopComplete();
        }
    }

    private void HandleReleasedComplete()
    {
        List<BoardCell> listCell = boardcell.listNearBoardCell;

        BoardCell cell;
        bool bAnyGroupActivated = false;
        for (int i = 0, count = listCell.Count; i < count; ++i)
        {
            cell = listCell[i];

            if (cell != null)
            {
                // Each same-group neighbour of this type is asked to release; a true result means
                // the chain continued locally.
                if (cell.block != null && cell.block.type == E_Blocktype.GAMCHO && (cell.block as GamchoBlock).Release(color) == true)
                {
                    bAnyGroupActivated = true;
                }
            }
        }

        // 주변에 젬초기가 없다면 미리 비활성화 된 젬초기들을 먼저 찾아서(rademnized) 처리해 준다
        if (bAnyGroupActivated == false)
        {
            // If no neighbour was released, a block of the group elsewhere on the board is tried
            // instead.
            ReleaseGlobalGamcho();
        }

        if (boardcell != null)
        {
            boardcell.DetachBlock();
            boardcell._board.onEmpty(boardcell);
            boardcell = null;
        }

        SetReadyToDispose();
    }

    private void HandlePopComplete()
    {
        if (health > 0)
        {
            // A damaged block that still has health returns to stable and does not release its
            // group.
            SetStableState();
        }
        else
        {
            // At zero health the block counts as released, runs the same neighbour and board-wide
            // search, and is removed.
            _bReleased = true;

            List<BoardCell> listCell = boardcell.listNearBoardCell;

            BoardCell cell;
            bool bAnyGroupActivated = false;
            for (int i = 0, count = listCell.Count; i < count; ++i)
            {
                cell = listCell[i];

                if (cell != null)
                {
                    if (cell.block != null && cell.block.type == E_Blocktype.GAMCHO && (cell.block as GamchoBlock).Release(color) == true)
                    {
                        bAnyGroupActivated = true;
                    }
                }
            }

            // 주변에 젬초기가 없다면 미리 비활성화 된 젬초기들을 먼저 찾아서(rademnized) 처리해 준다
            if (bAnyGroupActivated == false)
            {
                ReleaseGlobalGamcho();
            }

            if (boardcell != null)
            {
                boardcell.DetachBlock();
                boardcell._board.onEmpty(boardcell);
                boardcell = null;
            }

            SetReadyToDispose();
        }
    }

    private void ReleaseGlobalGamcho()
    {
        Board board = boardcell._board;
        if (board != null)
        {
            // Collects every block of this type on the board and shuffles them, so the board-wide
            // pick is random.
            List<BlockBase> listGem = board.GetBlocksByType(E_Blocktype.GAMCHO);

            if (listGem.Count == 0)
            {
                return;
            }

            Utility.ShuffleList(listGem);

            foreach (BlockBase gem in listGem)
            {
                // Stops at the first block that accepts, so at most one distant block is released
                // per call.
                if ((gem as GamchoBlock).Release(color) == true)
                {
                    return;
                }
            }
        }
    }
}
