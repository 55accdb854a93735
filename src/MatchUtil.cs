/*
 * Turns a detected match into board changes. HandleMatch validates the MatchInfo, updates the
 * combo counter and the carpet flag, then picks one outcome from the run lengths. The outcome is
 * either a merge that draws the matched blocks into the origin and replaces the origin's block
 * with a newly allocated special block, or a plain pop of every matched block. Each merge first
 * needs an origin with an unlayered block and falls back to popping when none can be found. Board,
 * effect and sound work goes through shared manager singletons.
 */
using System.Collections.Generic;

public class MatchUtil
{
    public static bool CheckMatch(MatchInfo matchinfo_)
    {
        if (matchinfo_ == null)
            return false;
        return matchinfo_.isMatchableSet();
    }

    public static void HandleMatch(MatchInfo matchinfo_,bool isuserswap = false)
    {
        if (!CheckMatch(matchinfo_))
            return;

        // Matches made by a user swap leave the combo counter unchanged.
        if(!isuserswap)
            DorteRia.SingletonForGameObject<GameState>.Instance.CurrentCombo += 1;

        // Must run before any merge or pop, since all of them read IsCarpet to decide which tiles
        // get carpet.
        matchinfo_.PreCheckCarpet();

        // Uses the same priority as MatchInfo.GetMatchResultType: runs of 5, then crosses, then
        // runs of 4, then 2x2. So rowMatch 4 with colMatch 3 becomes a bomb, not a line.
        if (matchinfo_.rowMatch >= 5 || matchinfo_.colMatch >= 5)
        {
            MergeRainbow(matchinfo_);
            return;
        }
        else if (matchinfo_.rowMatch >= 3 && matchinfo_.colMatch >= 3)
        {
            MergeBomb(matchinfo_);
            return;
        }
        else if(matchinfo_.rowMatch >= 4)
        {
            // 수직으로 4개 연속 발화
            MergeVertical(matchinfo_);
            return;
        }else if(matchinfo_.colMatch >= 4)
        {
            // 수평으로 4개 연속 발화
            MergeHorizontal(matchinfo_);
            return;
        }else if(matchinfo_.squareBucket.Count != 0)
        {
            MergeToyBall(matchinfo_);
            return;
        }

        // 이외에 것이 하나도 없는 경우... 
        PopMatches(matchinfo_);
    }

    /// <summary>
    /// 장난감 공
    /// </summary>
    /// <param name="matchinfo_"></param>
    public static void MergeToyBall(MatchInfo matchinfo_)
    {
        // Unlike the other merges, this one also draws in the square bucket, so it merges the row
        // and column runs itself instead of calling MergeRelatedBlocks.
        if (!CheckAndTryMakeValidOrigin(matchinfo_))
        {
            PopMatches(matchinfo_);
            return;
        }

        if (matchinfo_.rowMatch > 2)
        {
            foreach (BoardCell boardcell in matchinfo_.rowBucket)
            {
                boardcell.block.SetMerging(matchinfo_.matchOrigin);
                boardcell.tile.PlayGlow();

                if (matchinfo_.IsCarpet && boardcell.IsCarpetable())
                {
                    boardcell.tile.SetCarpet();
                }
            }
        }

        if (matchinfo_.colMatch > 2)
        {
            foreach (BoardCell boardcell in matchinfo_.colBucket)
            {
                boardcell.block.SetMerging(matchinfo_.matchOrigin);
                boardcell.tile.PlayGlow();

                if (matchinfo_.IsCarpet && boardcell.IsCarpetable())
                {
                    boardcell.tile.SetCarpet();
                }
            }
        }

        
        foreach (BoardCell boardcell in matchinfo_.squareBucket)
        {
            boardcell.block.SetMerging(matchinfo_.matchOrigin);
            boardcell.tile.PlayGlow();

            if (matchinfo_.IsCarpet && boardcell.IsCarpetable())
            {
                boardcell.tile.SetCarpet();
            }
        }

        BlockBase newblock = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.BOOMERANG);
        PlaceNewBlock(matchinfo_.matchOrigin, newblock, matchinfo_.IsCarpet);
    }

    /// <summary>
    /// 무지개
    /// </summary>
    /// <param name="matchinfo_"></param>
    public static void MergeRainbow(MatchInfo matchinfo_)
    {
        // Falls back to a plain pop, creating no special block, when no matched cell has an
        // unlayered block to become the origin.
        if (!CheckAndTryMakeValidOrigin(matchinfo_))
        {
            PopMatches(matchinfo_);
            return;
        }
        // Runs after the origin may have been switched, so the blocks move toward the final origin
        // that PlaceNewBlock then replaces.
        MergeRelatedBlocks(matchinfo_);
        BlockBase newblock = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.RAINBOW);
        PlaceNewBlock(matchinfo_.matchOrigin, newblock, matchinfo_.IsCarpet);
    }

    /// <summary>
    /// 폭탄 
    /// </summary>
    /// <param name="matchinfo_"></param>
    public static void MergeBomb(MatchInfo matchinfo_)
    {
        if (!CheckAndTryMakeValidOrigin(matchinfo_))
        {
            PopMatches(matchinfo_);
            return;
        }
        MergeRelatedBlocks(matchinfo_);
        BlockBase newblock = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.BOMB);
        PlaceNewBlock(matchinfo_.matchOrigin, newblock, matchinfo_.IsCarpet);
    }

    /// <summary>
    /// 수직합체체
    /// </summary>
    /// <param name="matchinfo_"></param>
    public static void MergeVertical(MatchInfo matchinfo_)
    {
        if (!CheckAndTryMakeValidOrigin(matchinfo_))
        {
            PopMatches(matchinfo_);
            return;
        }
        MergeRelatedBlocks(matchinfo_);
        BlockBase newblock = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.VERTICAL);
        PlaceNewBlock(matchinfo_.matchOrigin, newblock, matchinfo_.IsCarpet);
    }

    /// <summary>
    /// 수평합체
    /// </summary>
    /// <param name="matchinfo_"></param>
    public static void MergeHorizontal(MatchInfo matchinfo_)
    {
        if (!CheckAndTryMakeValidOrigin(matchinfo_))
        {
            PopMatches(matchinfo_);
            return;
        }
        MergeRelatedBlocks(matchinfo_);
        BlockBase newblock = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.HORIZONTAL);
        PlaceNewBlock(matchinfo_.matchOrigin, newblock, matchinfo_.IsCarpet);
    }
    /// <summary>
    /// Collects the blocks of counted runs and of the square bucket, adds the origin block only
    /// when something was collected, and pops them all, spreading carpet onto carpetable cells. The
    /// match sound plays on every call, even when nothing was collected.
    /// </summary>
    public static void PopMatches(MatchInfo matchinfo)
    {
        List<BlockBase> works = new List<BlockBase>();
        bool actualmatch = false;

        if (matchinfo.rowMatch > 2)
        {
            foreach (BoardCell cell in matchinfo.rowBucket)
            {
                works.Add(cell.block);
            }
            actualmatch = true;
        }
        if (matchinfo.colMatch > 2)
        {
            foreach (BoardCell cell in matchinfo.colBucket)
            {
                works.Add(cell.block);
            }
            actualmatch = true;
        }
        if (matchinfo.squareBucket.Count > 0)
        {
            foreach (BoardCell cell in matchinfo.squareBucket)
            {
                works.Add(cell.block);
            }
            actualmatch = true;
        }
        if(actualmatch)
            works.Add(matchinfo.matchOrigin.block);

        foreach (BlockBase work in works)
        {
            BoardCell boardcell = work.boardcell;
            work.SetPop(true);

            if (matchinfo.IsCarpet && boardcell.IsCarpetable())
            {
                boardcell.tile.SetCarpet();
            }
        }

        DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_MATCH_THREE);
    }

    /// <summary>
    /// 매치된 블럭은 원점으로 흘러가 합쳐진다.
    /// </summary>
    /// <param name="matchinfo_"></param>
    static void MergeRelatedBlocks(MatchInfo matchinfo_)
    {
        // Only row and column runs are drawn in here; the square bucket and the origin are left to
        // the caller and to PlaceNewBlock.
        if (matchinfo_.rowMatch > 2)
        {
            foreach (BoardCell boardcell in matchinfo_.rowBucket)
            {
                boardcell.block.SetMerging(matchinfo_.matchOrigin);
                boardcell.tile.PlayGlow();

                if (matchinfo_.IsCarpet && boardcell.IsCarpetable())
                {
                    boardcell.tile.SetCarpet();
                }
            }
        }

        if (matchinfo_.colMatch > 2)
        {
            foreach (BoardCell boardcell in matchinfo_.colBucket)
            {
                boardcell.block.SetMerging(matchinfo_.matchOrigin);
                boardcell.tile.PlayGlow();

                if (matchinfo_.IsCarpet && boardcell.IsCarpetable())
                {
                    boardcell.tile.SetCarpet();
                }
            }
        }
    }

    /// <summary>
    /// The old block is prepared as a merge target and marked for disposal, and the link between
    /// cell and block is cleared on both sides. The new block is then linked on both sides before
    /// its position is reset, so the cell and block refer to each other.
    /// </summary>
    static void PlaceNewBlock(BoardCell targetboardcell, BlockBase newblock, bool iscarpet)
    {
        // 기본 블럭 제거, 새 블럭 설치
        targetboardcell.block.SetPreProcessForMergingOrigin();
        targetboardcell.block.SetReadyToDispose();
        targetboardcell.block.DetachFromBoardCell();
        targetboardcell.DetachBlock();
        targetboardcell.AttachBlock(newblock);
        newblock.AssignBoardCell(targetboardcell);
        targetboardcell.ResetPosition();
        targetboardcell.tile.PlayGlow();

        if (iscarpet)
        {
            targetboardcell.tile.SetCarpet();
        }

        newblock.SetInvincible(0);
        DorteRia.Singleton<GameEffectManager>.Instance.AddSpecialBlockMergeEffect(targetboardcell.displayX, targetboardcell.displayY);
    }

    /// <summary>
    /// boardcell null 교체 시도
    /// </summary>
    /// <param name="matchinfo_"></param>
    /// <returns> 검증 성공 여부 </returns>
    private static bool CheckAndTryMakeValidOrigin(MatchInfo matchinfo_)
    {
        // Accepts the current origin when it exists and its block is not layered. Otherwise it
        // hands over to TrySwitchOrigin, which swaps in a matched cell with an unlayered block or
        // reports failure.
        if (matchinfo_.matchOrigin != null && !matchinfo_.matchOrigin.block.IsLayered())
            return true;
        
        return matchinfo_.TrySwitchOrigin();
    }
}
