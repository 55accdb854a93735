/*
 * Checks whether a match-3 board still has a move and, if not, rearranges the shuffleable blocks
 * so that a move exists but nothing is matched at the moment the shuffle ends.
 * CheckSuffleNessesary first looks for special-block pairs, then runs trial swaps of ordinary
 * blocks through BoardUtil.PreSwapBlock and FindMatch. Shuffle detaches the blocks and groups them
 * into per-colour lists in a BlockCountInfo. It first tries to seat three blocks of one colour on
 * a pattern group and fill every other cell with backtracking. If that fails, it searches for
 * pivot cells where one colour completes a match and tries those instead. The static
 * recurrsioncount caps each backtracking search at 1000 calls, so it must be reset before every
 * search; if no arrangement is found, each block goes back to its old cell.
 */
using DorteRia;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class ShuffleUtil
{
    /// <summary>
    /// Offsets in groups of four, read from index i to i+3 and added to a pivot cell's Col and Row.
    /// GetThreeMatchingPatternSlot keeps a group only when all four cells fit on the board.
    /// TryPopulatePatternNoPreMatchAllowed fills entries 1 to 3 of a kept group with one colour and
    /// leaves entry 0 to the general fill. Both readers step by four, so the length must stay a
    /// multiple of four.
    /// </summary>
    private static Vector2Int[] THREE_MATCH_PATTERNS = new Vector2Int[] {
        new Vector2Int(1, 0), new Vector2Int(0, 0), new Vector2Int(2, 0), new Vector2Int(1, -1),
        new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(2, 0), new Vector2Int(0, -1),
        new Vector2Int(2, 0), new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(2, -1),
        new Vector2Int(1, 0), new Vector2Int(0, 0), new Vector2Int(2, 0), new Vector2Int(1, 1),
        new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(2, 0), new Vector2Int(0, 1),
        new Vector2Int(2, 0), new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(2, 1),
        new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(0, 2), new Vector2Int(1, 0),
        new Vector2Int(0, 1), new Vector2Int(0, 0), new Vector2Int(0, 2), new Vector2Int(1, 1),
        new Vector2Int(0, 2), new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(1, 2),
        new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(0, 2), new Vector2Int(-1, 0),
        new Vector2Int(0, 1), new Vector2Int(0, 0), new Vector2Int(0, 2), new Vector2Int(-1, 1),
        new Vector2Int(0, 2), new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(-1, 2),
        new Vector2Int(1, 0), new Vector2Int(2, 0), new Vector2Int(3, 0), new Vector2Int(0, 0),
        new Vector2Int(2, 0), new Vector2Int(0, 0), new Vector2Int(1, 0), new Vector2Int(3, 0),
        new Vector2Int(0, 1), new Vector2Int(0, 2), new Vector2Int(0, 3), new Vector2Int(0, 0),
        new Vector2Int(0, 2), new Vector2Int(0, 0), new Vector2Int(0, 1), new Vector2Int(0, 3)
        };


    /// <summary>
    /// 셔플이 필요 한지 확인
    /// </summary>
    /// <returns></returns>
    public static bool CheckSuffleNessesary(Board board_)
    {
        // Only cells that are in use, occupiable and user-swappable are gathered. A cell whose
        // block is null is not a SpecialBlockBase, so it lands in normallist and can still be the
        // target of a trial swap. The method returns true, meaning a shuffle is needed, only when
        // both checks below find no move.
        var normallist = new List<BoardCell>();
        var specialblocks = new List<BoardCell>();
        for (var x = 0; x < board_.colCount; x++)
        {
            for (var y = 0; y < board_.rowCount; y++)
            {
                var cell = board_.getBoardCellByPos(x, y);
                if (cell == null) continue;
                if (cell.isUsing && cell.IsTileOccupiable() && cell.IsUserSwappable())
                {
                    if (cell.block is SpecialBlockBase)
                        specialblocks.Add(cell);
                    else
                        normallist.Add(cell);
                }
            }
        }

        // A usable special combination already counts as a move, so the cheaper check runs first
        // and the trial swaps are skipped.
        bool result = CheckCombination(specialblocks);
        if (result == true)
            return false;

        result = CheckNormalSwap(board_, normallist);
        if (result == true)
            return false;

        return true;
    }

    /// <summary>
    /// For each ordinary cell, this tries swapping with every neighbour that is in use and
    /// occupiable and that holds either nothing or a swappable non-special block. FindMatch is run
    /// on both cells after each swap, and the method returns true at the first swap that produces a
    /// match on either side.
    /// </summary>
    public static bool CheckNormalSwap(Board board_, List<BoardCell> normallist)
    {
        var count = normallist.Count;
        for (var index = 0; index < count; index++)
        {
            var cell = normallist[index];
            for (var i = 0; i < cell.listNearBoardCell.Count; i++)
            {
                var otherCell = cell.listNearBoardCell[i];
                if (!otherCell.isUsing || !otherCell.IsTileOccupiable()) continue;
                if (otherCell.block != null && otherCell.block.IsSwappableState() == false) continue;
                if (otherCell.block == null || (otherCell.block != null && !(otherCell.block is SpecialBlockBase)))
                {
                    var match1Result = false;
                    var match2Result = false;

                    // PreSwapBlock is called a second time below to swap the blocks back. Because
                    // of that, the early return comes only after the board is restored, and a
                    // later search sees the real layout.
                    BoardUtil.PreSwapBlock(cell, otherCell);
                    var matchInfo = BoardUtil.FindMatch(board_, cell);
                    if (MatchUtil.CheckMatch(matchInfo)) match1Result = true;
                    matchInfo = BoardUtil.FindMatch(board_, otherCell);
                    if (MatchUtil.CheckMatch(matchInfo)) match2Result = true;
                    BoardUtil.PreSwapBlock(cell, otherCell);

                    if (match1Result || match2Result) return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// 레인보우 블럭 유무 체크
    /// </summary>
    /// <param name="specialblocks"></param>
    /// <returns></returns>
    public static bool CheckCombination(List<BoardCell> specialblocks)
    {
        var count = specialblocks.Count;

        for (var i = 0; i < count; i++)
        {
            var cell = specialblocks[i];

            for (var j = 0; j < cell.listNearBoardCell.Count; j++)
            {
                var cell2 = cell.listNearBoardCell[j];

                if (cell2.block != null && cell2.block.IsSwappableState() == true && cell2.block is SpecialBlockBase)
                {
                    return true;
                }

                if (cell.block.type == E_Blocktype.RAINBOW && cell2.block != null && cell2.block.IsSwappableState() == true && cell2.block.type == E_Blocktype.NORMAL)
                {
                    return true;
                }
            }
        }
        return false;
    }


    /// <summary>
    /// Returns true when the blocks were rearranged. It returns false when the board is null, when
    /// no cell is shuffleable, or when no arrangement is found; in the last case every block is put
    /// back where it started.
    /// </summary>
    public static bool Shuffle(Board board_)
    {
        if (board_ == null) return false;

        //shuffleableboardcell 가져오기
        var shuffleableboardCells = GetShuffleableBoardCells(board_);

        if (shuffleableboardCells.Count == 0)
        {
            return false;
        }

        // Unlike shuffleableboardCells, this list also holds shuffleable cells with no block. It
        // is the set of cells that the fill routines may place blocks into.
        var boardcells = GetShuffleableBoardCellsWithBlock(board_);

        //shuffleable board cell을 순회하면서 block을 걷어낸다
        List<BlockBase> blocks = new List<BlockBase>();
        // Each block is detached from both sides so that the fill routines can attach it to any
        // cell. Every cell in shuffleableboardCells has a block, so blocks[i] came from
        // shuffleableboardCells[i].
        foreach (var boardcell in shuffleableboardCells)
        {
            if(boardcell.block != null)
            {
                blocks.Add(boardcell.block);
                boardcell.block.DetachFromBoardCell();
                boardcell.DetachBlock();
            }    
        }

        if (blocks.Count == 0)
            return false;

        // The copies are taken before the searches run, because
        // TryPopulatePatternNoPreMatchAllowed removes and re-adds entries in blocks and changes
        // its order. The restore loop below relies on cacheblocks[i] still pairing with
        // cachecells[i].
        var cacheblocks = new List<BlockBase>(blocks);
        var cachecells = new List<BoardCell>(shuffleableboardCells);

        //block count 정보를 만든다
        BlockCountInfo blockcountInfo = GetBlockCountInfo(blocks);

        //3매치 가능성이 있는지 확인
        bool possibleToMakeThreeMatchPattern = blockcountInfo.IsPossibleToMakeThreeMatchPattern();
        bool isshuffledone = false;
        if (possibleToMakeThreeMatchPattern)
        {
            //3매치 유형이 존재하는지 
            List<List<BoardCell>> posbiletomatchpatternlist = CheckThreeMatchPattern(board_, blocks, shuffleableboardCells);

            if (posbiletomatchpatternlist.Count > 0)
            {
                //3매치 유형이 존재하면 3매치로 셔플 시도
                isshuffledone = TryPopulatePatternNoPreMatchAllowed(board_, blockcountInfo, blocks, boardcells, posbiletomatchpatternlist);

                //실패시 6매치 + 검증
                if (!isshuffledone)
                {
                    // 3매치는 실패 했으므로 6매치 경우 조사

                    var shuffleableboardCells2 = GetHardShufflePatternableBoardcell(board_, boardcells);
                    // Each search gets a fresh 1000-call budget. The second pass walks the cells
                    // from last to first and appends to the first pass's list, so candidates the
                    // forward walk ran out of budget for can still be found.
                    recurrsioncount = 0;
                    List<PossibleMatchInfo> hardShufflePattern = SearchHardShufflePatterns(board_, blockcountInfo, new List<BoardCell>(shuffleableboardCells2), 0, new List<PossibleMatchInfo>());
                    recurrsioncount = 0;
                    hardShufflePattern = SearchHardShufflePatterns(board_, blockcountInfo, new List<BoardCell>(shuffleableboardCells2), shuffleableboardCells2.Count - 1, hardShufflePattern, true);

                    
                    // 6매치 가능한 패턴으로 시도
                    isshuffledone = TryPopulateHardShuffleNoPreMatchAllowed(board_, blockcountInfo, blocks, boardcells, hardShufflePattern);
                }
            }
            else
            {
                isshuffledone = false;
            }
        }
        else
        {
            isshuffledone = false;
        }


        if (isshuffledone == true)
        {
            // The blocks are already attached to their new cells, so only the move animation is
            // left.
            ShuffleDoneNormal(blocks);
        }
        else
        {
            // Undoes the detach done above, cell by cell, using the pairing kept in the caches.
            for (var i = 0; i < cachecells.Count; i++)
            {
                cachecells[i].AttachBlock(cacheblocks[i]);
                cacheblocks[i].AssignBoardCell(cachecells[i]);
            }
        }

        return isshuffledone;
    }

    private static void ShuffleDoneNormal(List<BlockBase> blocks_)
    {
        foreach(var block in blocks_)
        {
            ShuffleBlock(block);
        }
    }

    /// <summary>
    /// A depth-first walk over boardcells_ from index_, moving forward, or backward when isreverse_
    /// is set. At each cell it tries the last block of each colour list. A placement that gives
    /// FindMatch a row or column run over 2, or a square, becomes a PossibleMatchInfo: the pivot,
    /// the colour, the matched cells inside boardcells_ (fixedmatches) and the non-matched
    /// neighbours inside boardcells_ (targets). Each placement is undone after the recursive call,
    /// so the board and the colour lists come back unchanged. The walk stops once recurrsioncount
    /// reaches 1000.
    /// </summary>
    private static List<PossibleMatchInfo> SearchHardShufflePatterns(Board board_, BlockCountInfo blockcountinfo_, List<BoardCell> boardcells_, int index_, List<PossibleMatchInfo> result, bool isreverse_ = false)
    {
        recurrsioncount++;

        if (recurrsioncount >= 1000)
            return result;

        if(!isreverse_)
        {
            if (index_ >= boardcells_.Count)
                return result;
        }
        else
        {
            if (index_ < 0)
                return result;
        }

        // This is a shallow copy. The inner lists are the same objects as in BlockCountInfo, so
        // taking a block out below also takes it out of the shared count. ShuffleList reorders
        // only the copy, not listofsamecolorblocklist.
        var cachelist = new List<List<BlockBase>>(blockcountinfo_.listofsamecolorblocklist);
        cachelist.ShuffleList();

        var cell = boardcells_[index_];

        foreach (var sametwolist in cachelist)
        {
            if (sametwolist.Count == 0) 

                continue;

            var block = sametwolist[sametwolist.Count - 1];


            sametwolist.RemoveAt(sametwolist.Count - 1);
            cell.AttachBlock(block);

            var matchinfo = BoardUtil.FindMatch(board_, cell);

            // A count above 2 means a run of at least three. For example, rowMatch 3 means the
            // placed block completes three in a row.
            if (matchinfo.colMatch > 2 || matchinfo.rowMatch > 2 || matchinfo.squareBucket.Count != 0)
            {
                var possiblematch = new PossibleMatchInfo();
                possiblematch.pivot = cell;
                possiblematch.color = block.color;

                List<BoardCell> matchboardcells = matchinfo.getMatchingBoardCells();
                possiblematch.fixedmatches = new List<BoardCell>();
                foreach (var matchboardcell in matchboardcells)
                {
                    if (boardcells_.IndexOf(matchboardcell) != -1)
                    {
                        possiblematch.fixedmatches.Add(matchboardcell);
                    }
                }

                possiblematch.targets = GetMakePatternTargetList(board_, cell, boardcells_, matchinfo);

                // Duplicates are judged only by pivot, colour and the sizes of fixedmatches and
                // targets, not by which cells they hold.
                bool skip = false;
                foreach (PossibleMatchInfo alreadyinfo in result)
                {
                    if (alreadyinfo.pivot == possiblematch.pivot && alreadyinfo.color == possiblematch.color &&
                        alreadyinfo.fixedmatches.Count == possiblematch.fixedmatches.Count && alreadyinfo.targets.Count == possiblematch.targets.Count)
                    {
                        skip = true;
                        break;
                    }
                }

                if (skip == false)
                    result.Add(possiblematch);
            }

            // The return value is ignored because every level adds to the same result list.
            if(!isreverse_)
                SearchHardShufflePatterns(board_, blockcountinfo_, boardcells_, index_ + 1, result);
            else
                SearchHardShufflePatterns(board_, blockcountinfo_, boardcells_, index_ - 1, result, isreverse_);

            cell.DetachBlock();

            sametwolist.Add(block);
        }

        return result;
    }

    /// <summary>
    /// Neighbours of the pivot that are not part of the match and that lie inside boardcells_.
    /// These are the cells where one more block of the colour could be placed.
    /// </summary>
    private static List<BoardCell> GetMakePatternTargetList(Board board_, BoardCell boardcell_, List<BoardCell> boardcells_, MatchInfo matchinfo_)
    {
        List<BoardCell> result = new List<BoardCell>();

        foreach (var cell in boardcell_.listNearBoardCell)
        {
            if (!matchinfo_.isMatchBaordCell(cell))
            {
                if(boardcells_.IndexOf(cell) != -1)
                    result.Add(cell);
            }
        }

        return result;
    }

    /// <summary>
    /// Collects every fitting four-cell group around every cell, with no check for duplicates.
    /// </summary>
    private static List<List<BoardCell>> CheckThreeMatchPattern(Board board_, List<BlockBase> blocks_, List<BoardCell> boardcells_)
    {
        List<List<BoardCell>> result = new List<List<BoardCell>>();

        foreach (var cell in boardcells_)
        {
            List<List<BoardCell>> list = GetThreeMatchingPatternSlot(board_, cell, boardcells_);

            if (list.Count > 0)
                result.AddRange(list);
        }

        return result;
    }

    /// <summary>
    /// Candidates are tried in random order, and each needs a colour list whose first block has the
    /// candidate's colour and that holds fixedmatches.Count + 1 blocks. For example, two fixed
    /// cells need three blocks: two for the fixed cells and one for a target. The blocks on the
    /// fixed cells must not form a match, and a target placement must not form one either. Then
    /// PopulateRemainBlocksNoMatchAllowed fills every other cell. While a candidate is tried, its
    /// cells are taken out of boardcells_ so the fill skips them, and they are put back afterwards.
    /// </summary>
    private static bool TryPopulateHardShuffleNoPreMatchAllowed(Board board_, BlockCountInfo blockcountinfo_, List<BlockBase> block_, List<BoardCell> boardcells_, List<PossibleMatchInfo> hardshuffles_)
    {
        hardshuffles_.ShuffleList();

        bool result = false;
        bool success = false;

        BlockBase curblock;
        List<BlockBase> placedblocks = new List<BlockBase>();

        foreach (var possiblehardshuffle in hardshuffles_)
        {
            if (possiblehardshuffle.targets.Count == 0) continue;

            var cachelist = new List<List<BlockBase>>(blockcountinfo_.listofsamecolorblocklist);
            cachelist.ShuffleList();

            List<BlockBase> sametwonblocks = null;
            foreach (var sametwolist in cachelist)
            {
                if (sametwolist.Count == 0) continue;

                if(sametwolist[0].color == possiblehardshuffle.color)
                {
                    sametwonblocks = sametwolist;
                    break;
                }
            }

            result = false;
            success = true;
            placedblocks.Clear();

            // When this branch is skipped, result stays false, so the next candidate is tried.
            if (sametwonblocks != null && sametwonblocks.Count >= possiblehardshuffle.fixedmatches.Count + 1)
            {
                foreach (var fixedcell in possiblehardshuffle.fixedmatches)
                {
                    //고른 순서 동일한지 확인
                    curblock = sametwonblocks[sametwonblocks.Count - 1];
                    sametwonblocks.RemoveAt(sametwonblocks.Count - 1);
                    placedblocks.Add(curblock);
                    fixedcell.AttachBlock(curblock);
                    // Removed even when the fixed placement matches; the loop below adds every
                    // fixed cell back in either case.
                    boardcells_.Remove(fixedcell);

                    var matchinfo = BoardUtil.FindMatch(board_, fixedcell);

                    if (matchinfo.rowMatch > 2 || matchinfo.colMatch > 2 || matchinfo.squareBucket.Count != 0)
                    {
                        success = false;
                    }
                }

                if (success == true)
                {
                    foreach (var targetcell in possiblehardshuffle.targets)
                    {
                        //고른 순서 동일한지 확인
                        curblock = sametwonblocks[sametwonblocks.Count - 1];
                        sametwonblocks.RemoveAt(sametwonblocks.Count - 1);
                        placedblocks.Add(curblock);
                        targetcell.AttachBlock(curblock);
                        boardcells_.Remove(targetcell);

                        var matchinfo = BoardUtil.FindMatch(board_, targetcell);

                        if (matchinfo.rowMatch > 2 || matchinfo.colMatch > 2 || matchinfo.squareBucket.Count != 0)
                        {
                            result = false;
                        }
                        else
                        {
                            recurrsioncount = 0;
                            result = PopulateRemainBlocksNoMatchAllowed(board_, new List<BoardCell>(boardcells_), blockcountinfo_, 0);
                        }

                        // On success, the target keeps its block and goes back into boardcells_ so
                        // that the assignment loop below reaches it.
                        if (result == true)
                        {
                            boardcells_.Add(targetcell);
                            break;
                        }
               
                        else
                        {
                            sametwonblocks.Add(curblock);
                            placedblocks.Remove(curblock);
                            targetcell.DetachBlock();
                            boardcells_.Add(targetcell);
                        }
                    }
                }

                foreach (var fixedcell in possiblehardshuffle.fixedmatches)
                {
                    boardcells_.Add(fixedcell);
                }

                // Failure undoes the fixed placements and returns every block placed for this
                // candidate to its colour list.
                if (result == false)
                {
                    foreach (var fixedcell in possiblehardshuffle.fixedmatches)
                    {
                        fixedcell.DetachBlock();
                    }

                    foreach (var block in placedblocks)
                    {
                        sametwonblocks.Add(block);
                    }
                }
            }

            // AssignBoardCell links each block to its new cell. boardcells_ holds the fixed and
            // target cells again at this point, so they are covered too.
            if (result == true)
            {
                foreach (var boardcell in boardcells_)
                {
                    if (boardcell.block != null)
                        boardcell.block.AssignBoardCell(boardcell);
                }
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Groups are tried in random order. A group is used only if entries 1 to 3 are all in
    /// boardcells_; entry 0 is left to the general fill. For each colour with at least three
    /// blocks, the first three are placed on those entries. The placement is rejected if any of the
    /// three already forms a match; otherwise the remaining cells are filled without matches. The
    /// method returns at the first full success.
    /// </summary>
    private static bool TryPopulatePatternNoPreMatchAllowed(Board board_, BlockCountInfo blockcountinfo_, List<BlockBase> blocks_, List<BoardCell> boardcells_, List<List<BoardCell>> patterns_)
    {
        bool result = false;

        patterns_.ShuffleList();

        foreach (var pattern in patterns_)
        {
            // Entries 1 to 3 are read below, so any group shorter than four is skipped.
            if (pattern.Count < 4) continue;

            if (boardcells_.IndexOf(pattern[1]) == -1) continue;
            if (boardcells_.IndexOf(pattern[2]) == -1) continue;
            if (boardcells_.IndexOf(pattern[3]) == -1) continue;

            // Taken out so that the fill below does not overwrite the three placed blocks.
            boardcells_.Remove(pattern[1]);
            boardcells_.Remove(pattern[2]);
            boardcells_.Remove(pattern[3]);

            var cachelist = new List<List<BlockBase>>(blockcountinfo_.listofsamecolorblocklist);
            cachelist.ShuffleList();

            foreach (var sametwolist in cachelist)
            {
                if (sametwolist.Count < 3) continue;


                //고른 순서 동일한지 확인
                BlockBase block0 = sametwolist[0];
                BlockBase block1 = sametwolist[1];
                BlockBase block2 = sametwolist[2];

                pattern[1].AttachBlock(block0);
                blocks_.Remove(block0);
                sametwolist.Remove(block0);

                pattern[2].AttachBlock(block1);
                blocks_.Remove(block1);
                sametwolist.Remove(block1);

                pattern[3].AttachBlock(block2);
                blocks_.Remove(block2);
                sametwolist.Remove(block2);

                MatchInfo matchinfo = BoardUtil.FindMatch(board_, pattern[1]);
                MatchInfo matchinfo2 = BoardUtil.FindMatch(board_, pattern[2]);
                MatchInfo matchinfo3 = BoardUtil.FindMatch(board_, pattern[3]);

                // && binds tighter than ||, so each line is a null check combined with that cell's
                // own match test.
                if (matchinfo != null && (matchinfo.rowMatch > 2 || matchinfo.colMatch > 2 || matchinfo.squareBucket.Count != 0) ||
                    matchinfo2 != null && (matchinfo2.rowMatch > 2 || matchinfo2.colMatch > 2  || matchinfo2.squareBucket.Count != 0) ||
                    matchinfo3 != null && (matchinfo3.rowMatch > 2 || matchinfo3.colMatch > 2 || matchinfo3.squareBucket.Count != 0))
                {
                    pattern[1].DetachBlock();
                    pattern[2].DetachBlock();
                    pattern[3].DetachBlock();

                    blocks_.Add(block0);
                    blocks_.Add(block1);
                    blocks_.Add(block2);

                    sametwolist.Add(block0);
                    sametwolist.Add(block1);
                    sametwolist.Add(block2);

                    continue;
                }

                // Each fill attempt gets a fresh 1000-call budget.
                recurrsioncount = 0;

                result = PopulateRemainBlocksNoMatchAllowed(board_, new List<BoardCell>(boardcells_), blockcountinfo_, 0);

                // The blocks go back into blocks_ whatever the outcome, so blocks_ ends up with
                // the same blocks in a new order. This is why Shuffle restores from its own
                // copies.
                blocks_.Add(block0);
                blocks_.Add(block1);
                blocks_.Add(block2);

                if (result)
                    break;
                else
                {
                    pattern[1].DetachBlock();
                    pattern[2].DetachBlock();
                    pattern[3].DetachBlock();

                    sametwolist.Add(block0);
                    sametwolist.Add(block1);
                    sametwolist.Add(block2);
                }
            }

            // Put back so that the AssignBoardCell loop after a success also reaches the three
            // pattern cells.
            boardcells_.Add(pattern[1]);
            boardcells_.Add(pattern[2]);
            boardcells_.Add(pattern[3]);

            if (result)
                break;
        }

        if (result == true)
        {
            foreach (var boardcell in boardcells_)
            {
                if (boardcell.block != null)
                    boardcell.block.AssignBoardCell(boardcell);
            }
        }

        return result;
    }

    /// <summary>
    /// Shared by both recursive searches and never decremented, so it counts total calls rather
    /// than depth. Callers set it to 0 before each search. Once it reaches 1000, the fill returns
    /// false and the pattern search returns what it has found so far.
    /// </summary>
    public static int recurrsioncount = 0;
    /// <summary>
    /// A backtracking fill. At cell index_ it tries the last block of each non-empty colour list,
    /// in random colour order, and rejects any placement that forms a match. It then recurses to
    /// the next cell. It succeeds once index_ passes the last cell or TotalRemainBlockCount returns
    /// 0, and fails when every colour is rejected at some cell or the call budget runs out.
    /// </summary>
    private static bool PopulateRemainBlocksNoMatchAllowed(Board board_, List<BoardCell> boardcells_, BlockCountInfo blockcountinfo_, int index_)
    {
        recurrsioncount++;

        if (recurrsioncount >= 1000)
            return false;


        if (index_ >= boardcells_.Count)
        {
            return true;
        }

        if (blockcountinfo_.TotalRemainBlockCount() == 0)
            return true;

        var cachelist = new List<List<BlockBase>>(blockcountinfo_.listofsamecolorblocklist);
        cachelist.ShuffleList();

        var cell = boardcells_[index_];

        foreach (var sametwolist in cachelist)
        {
            if (sametwolist.Count == 0) continue;
           


            //고른 순서 동일한지 확인
            BlockBase block0 = sametwolist[sametwolist.Count - 1];
            // Taking the block out of its list keeps deeper calls from placing it a second time.
            sametwolist.RemoveAt(sametwolist.Count - 1);
            cell.AttachBlock(block0);

            MatchInfo matchinfo = BoardUtil.FindMatch(board_, cell);

            if (matchinfo != null)
            {
                if (matchinfo.rowMatch > 2 || matchinfo.colMatch > 2 || matchinfo.squareBucket.Count != 0)
                {
                    cell.DetachBlock();
                    sametwolist.Add(block0);
                    continue;
                }
            }

            if(PopulateRemainBlocksNoMatchAllowed(board_, boardcells_, blockcountinfo_, index_ + 1))
            {
                // On success, the block stays on its cell but goes back into its list. Once the
                // whole recursion unwinds, every colour list is full again while the blocks stay
                // placed.
                sametwolist.Add(block0);
                return true;
            }

            cell.DetachBlock();
            sametwolist.Add(block0);
        }

        return false;
    }

    /// <summary>
    /// For each group, this looks up the pivot's Col and Row plus the offset. For example, pivot
    /// (3,5) with offset (2,-1) checks cell (5,4). A group is dropped if any cell is missing or not
    /// in use, or holds a block but is not in boardcells_. Empty cells that are in use are
    /// accepted.
    /// </summary>
    private static List<List<BoardCell>> GetThreeMatchingPatternSlot(Board board_, BoardCell pivot_, List<BoardCell> boardcells_)
    {
        List<List<BoardCell>> results = new List<List<BoardCell>>();

        BoardCell curcell;
        List<BoardCell> temp = new List<BoardCell>();
       
        for (int i =0; i < THREE_MATCH_PATTERNS.Length; i += 4)
        {
            for(int j =0; j < 4; j++)
            {
                var pos = THREE_MATCH_PATTERNS[i + j];

                curcell = board_.getBoardCellByPos(pivot_.Col + pos.x, pivot_.Row + pos.y);

                //1. 유니티 좌표 체크해서 블럭이 없으면 리셋 및 스킵
                if (curcell == null || curcell.isUsing == false)
                {
                    temp.Clear();
                    break;
                }

                if (curcell.block != null)
                {
                    if (boardcells_.IndexOf(curcell) == -1)
                    {
                        temp.Clear();
                        break;
                    }
                }

                temp.Add(curcell);
            }

            if (temp.Count == 4)
                results.Add(new List<BoardCell>(temp));

            // Cleared after each group so that a full group is not carried into the next one.
            temp.Clear();
        }

        return results;
    }

    /// <summary>
    /// 셔플 할 수 있는 보드셀을 가져온다.
    /// </summary>
    /// <param name="board_"></param>
    /// <returns></returns>
    private static List<BoardCell> GetShuffleableBoardCells(Board board_)
    {
        // The outer loop runs over colCount and passes its index first, the same argument order
        // CheckSuffleNessesary uses for getBoardCellByPos. Only cells in use whose block is
        // shufflable are returned.
        var boardcells = new List<BoardCell>();

        for (var y = 0; y < board_.colCount; y++)
        {
            for (var x = 0; x < board_.rowCount; x++)
            {
                BoardCell curCell = board_.getBoardCellByPos(y, x);

                if (curCell != null)
                {
                    if(curCell.isUsing && curCell.block != null && curCell.IsBlockShufflable() == true)
                    {
                        boardcells.Add(curCell);
                    }
                }
            }
        }

        return boardcells;
    }

    /// <summary>
    /// Same scan without the block check, so empty shufflable cells are included as places to fill.
    /// </summary>
    private static List<BoardCell> GetShuffleableBoardCellsWithBlock(Board board_)
    {
        var boardcells = new List<BoardCell>();

        for (var y = 0; y < board_.colCount; y++)
        {
            for (var x = 0; x < board_.rowCount; x++)
            {
                BoardCell curCell = board_.getBoardCellByPos(y, x);

                if (curCell != null)
                {
                    if (curCell.isUsing && curCell.IsBlockShufflable() == true)
                    {
                        boardcells.Add(curCell);
                    }
                }
            }
        }

        return boardcells;
    }
    /// <summary>
    /// 블럭 리스트 가져와서 같은 색 두개 리스트 만든다
    /// </summary>
    /// <param name="blocklist_"></param>
    /// <returns></returns>
    private static BlockCountInfo GetBlockCountInfo(List<BlockBase> blocklist_)
    {
        var blockcountinfo = new BlockCountInfo();

        blockcountinfo.Count(blocklist_);

        return blockcountinfo;
    }

    /// <summary>
    /// For each cell, this takes the first pattern group whose four cells all exist and are in use.
    /// It adds the group's cells that are in boardcells_, plus the cell itself, and skips any cell
    /// already in results. Cells with no fitting group are left out, which narrows the hard search
    /// to cells where a pattern could form.
    /// </summary>
    private static List<BoardCell> GetHardShufflePatternableBoardcell(Board board_, List<BoardCell> boardcells_)
    {
        List<BoardCell> results = new List<BoardCell>();
        List<BoardCell> temp = new List<BoardCell>();

        Vector2Int pos;
        bool isfine = false;
        BoardCell curcell;

        for (int list = 0; list < boardcells_.Count; list++)
        {
            var cell = boardcells_[list];

            for (int patternindex = 0; patternindex < THREE_MATCH_PATTERNS.Length; patternindex += 4)
            {
                isfine = true;
                for (int j = 0; j < 4; j++)
                {
                    pos = THREE_MATCH_PATTERNS[patternindex + j];

                    curcell = board_.getBoardCellByPos(cell.Col + pos.x, cell.Row + pos.y);

                    if (curcell == null || curcell.isUsing == false)
                    {
                        isfine = false;
                        break;
                    }

                    if (boardcells_.IndexOf(curcell) != -1)
                    {
                        if (results.IndexOf(curcell) == -1)
                            temp.Add(curcell);
                    }
                }

                if (isfine == true)
                {
                    results.AddRange(temp);

                    if (results.IndexOf(cell) == -1)
                        results.Add(cell);
                    
                    temp.Clear();
                    break;
                }
                else
                {
                    temp.Clear();
                    continue;
                }
            }
        }

        return results;
    }

    /// <summary>
    /// The value passed to the move grows linearly with the straight-line distance from the block's
    /// position to its cell's display position. For example, a distance of two cell heights gives 2
    /// / 4 = 0.5 times BELT_VELOCITY.
    /// </summary>
    private static void ShuffleBlock(BlockBase block)
    {
        var dist = Mathf.Sqrt(Mathf.Pow(block.x - block.boardcell.displayX, 2) + Mathf.Pow(block.y - block.boardcell.displayY, 2));

        block.PlayAlphaScale(0.99f, 1f, true);

        block.SetMoveToMyBoardCellPosition(GameEngineConfig.BELT_VELOCITY * (dist / GameEngineConfig.BOARDCELL_HEIGHT / 4f));
    }
}
