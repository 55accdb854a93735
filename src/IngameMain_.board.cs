/*
 * Static helpers for the match board: choosing where a falling block lands by following each
 * cell's drop route vertices, detecting row, column and 2x2 colour matches, checking and
 * performing swaps, collecting hints, and recolouring the opening board so it starts without
 * matches. Swap checks and hint searches move blocks with PreSwapBlock, run FindMatch, then call
 * PreSwapBlock again so the board ends as it began. EstimateEmptyBoardCellCount uses each cell's
 * checkingflag as a visited mark, so the flags must be cleared before counting. BreakPreMatch
 * drives BreakMatch, which backtracks over colours and uses FindMatch to reject any colour that
 * would form a match.
 */
using DorteRia;
using UnityEngine;
using System.Collections.Generic;

public class BoardUtil
{
    /// <summary>
    /// Returns null for a temporarily owned cell so no reserved cell is handed out; each cell that
    /// FindDropToBoardCell returns passes through here.
    /// </summary>
    public static BoardCell DoubleCheckOwned ( BoardCell bc )
    {
        if ( bc.isTemporaryOwned )
        {
            return null;
        }
        return bc;
    }

    /// <summary>
    /// Walks the chain of top-priority vertices through dropFromRouteVertices and returns the first
    /// one whose tile is occupiable, or null when the chain ends first. There is no depth limit, so
    /// the walk ends only at a null vertex or an occupiable tile.
    /// </summary>
    public static BoardCell FindDropFromTopPriority(BoardCellRouteVertices from_)
    {
        if (null == from_.topPrioirtyRouteVertex)
        {
            return null;
        }
        
        if (from_.topPrioirtyRouteVertex.IsTileOccupiable())
        {
            return from_.topPrioirtyRouteVertex;
        }

        return FindDropFromTopPriority(from_.topPrioirtyRouteVertex.dropFromRouteVertices);
    }

    /// <summary>
    /// Same walk as FindDropFromTopPriority, but along dropToRouteVertices.
    /// </summary>
    public static BoardCell FindDropToTopPriority(BoardCellRouteVertices to_)
    {
        if (null == to_.topPrioirtyRouteVertex)
        {
            return null;
        }
        
        if (to_.topPrioirtyRouteVertex.IsTileOccupiable())
        {
            return to_.topPrioirtyRouteVertex;
        }

        return FindDropToTopPriority(to_.topPrioirtyRouteVertex.dropToRouteVertices);
    }

    /// <summary>
    /// EstimateEmptyBoardCellCount treats a set checkingflag as already visited and returns 0 for
    /// it, so flags left from an earlier count would hide cells from the next one.
    /// </summary>
    public static void ClearCheckingFlag( Board board )
    {
        BoardCell bc;
        for ( var row = 0; row < board.rowCount; ++row )
        {
            for ( var col = 0; col < board.colCount; ++col )
            {
                bc = board.getBoardCellByPos(col, row);
                if ( null != bc )
                {
                    bc.checkingflag = false;
                }
            }
        }
    }

    /**
     * 떨어질 곳을 찾되, 상황에 따라, 여러가지 옵션 중 가장 나아 보이는 곳.
     * 
     */
    public static BoardCell FindDropToBoardCell(BoardCellRouteVertices to_)
    {
        // The primary route wins when it leads to an empty cell. When it leads to a cell whose
        // block is popping, nothing is chosen this time. A non-empty, non-popping target falls
        // through to the secondary routes.
        var ret = FindDropToTopPriority(to_);
        if ( null != ret && ret.IsEmpty() )
        {
            return DoubleCheckOwned(ret);
        }
        else if ( null != ret && null != ret.block && ret.block.IsPoppingState() )
        {
            return null;
        }

        var list = to_.secondaryPriorityRouteVertices;
        if ( 0 == list.Count )
        {
            return null;
        }

        var L1 = new List<BoardCell>();
        foreach ( var target in list )
        {
            // A secondary target stays only if it is empty and occupiable and the lookahead finds
            // no droppable block or generator feeding it from above.
            if ( ! (target.IsEmpty() && target.IsTileOccupiable()) )
            {
                continue;
            }
            
            if ( IsDropToPossibleAdjustingLookahead(target) )
            {
                L1.Add( target );
            }
        }
            
        // Zero or one survivor ends the search. Later stages only break ties between several
        // candidates.
        if ( 0 == L1.Count )
        {
            return null;
        }
        else if ( 1 == L1.Count ) 
        {
            return DoubleCheckOwned(L1[0]);
        }

        // EST
        int maxDropToEmptyDepth = -1;
        var exploredDepth = 0;
        var L2 = new List<BoardCell>();
        foreach ( var target in L1 )
        {
            exploredDepth = EstimateDropToEmptyDepth(target);
            if ( 0 == exploredDepth )
            {
                continue;
            }
            
            if ( maxDropToEmptyDepth == exploredDepth )
            {
                L2.Add(target);
            }
            else if ( exploredDepth > maxDropToEmptyDepth )
            {
                maxDropToEmptyDepth = exploredDepth;
                L2.Clear();
                L2.Add(target);
            }
        }

        if ( 0 == L2.Count )
        {
            return null;
        }
        else if ( 1 == L2.Count )
        {
            return DoubleCheckOwned(L2[0]);
        }

        int maxEmptyCount = -1;
        int emptyCount = 0;
        var L3 = new List<BoardCell>();
        foreach ( var target in L2 )
        {
            // Flags are cleared only for the tied candidates and only before the loop. Cells
            // marked while counting one candidate stay marked for the next, so a downstream cell
            // shared by two candidates is counted only for the first one that reaches it.
            target.checkingflag = false;
        }
        foreach ( var target2 in L2 )
        {
            // Third stage keeps the candidates from which the most empty cells can be reached
            // downstream.
            emptyCount = EstimateEmptyBoardCellCount( target2, target2, 0.0f );
            if ( 0 == emptyCount )
            {
                continue;
            }
            
            if ( maxEmptyCount == emptyCount )
            {
                L3.Add(target2);
            }
            else if ( emptyCount > maxEmptyCount )
            {
                maxEmptyCount = emptyCount;
                L3.Clear();
                L3.Add(target2);
            }
        }

        if ( 0 == L3.Count )
        {
            return null;
        }
        else if ( 1 == L3.Count )
        {
            return DoubleCheckOwned(L3[0]);
        }
        else
        {
            return DoubleCheckOwned(L1[0]);
        }
    }

    /// <summary>
    /// Depth-first count of empty cells reachable through every drop-to route, primary and
    /// secondary, including the start cell. checkingflag keeps merging routes from being counted
    /// twice, and reaching the origin again at a nonzero depth stops loops. For example, an empty
    /// origin whose primary route leads to one empty cell with no further routes gives 1 + 1 = 2.
    /// depth_ is only tested against zero.
    /// </summary>
    public static int EstimateEmptyBoardCellCount( BoardCell currentboardcell_, BoardCell estimateorigin_, float depth_ )
    {
        if ( null == currentboardcell_ 
             || false == currentboardcell_.isUsing
             || true == currentboardcell_.checkingflag
             || ( 0.0f != depth_ && currentboardcell_ == estimateorigin_ ) )
        {
            return 0;
        }

        currentboardcell_.checkingflag = true;

        var rv = currentboardcell_.dropToRouteVertices; 
        var sum = EstimateEmptyBoardCellCount(rv.topPrioirtyRouteVertex, estimateorigin_, depth_ + 1.0f);
        foreach ( var target in rv.secondaryPriorityRouteVertices )
        {
            sum += EstimateEmptyBoardCellCount(target, estimateorigin_, depth_ + 1.0f);
        }

        sum += ( currentboardcell_.IsEmpty() ? 1 : 0 );
        return sum;
    }

    /// <summary>
    /// Follows the primary drop-from chain upward, starting at the target itself. It returns false
    /// when it meets a droppable block or a generator, meaning something can fall into the target
    /// along that chain. It returns true when the chain ends, reaches an unused cell, hits a
    /// non-droppable block, or reaches nine steps.
    /// </summary>
    public static bool IsDropToPossibleAdjustingLookahead( BoardCell targetcell, int depth = 0 )
    {
        if ( null == targetcell 
             || false == targetcell.isUsing
             || 9.0f == depth )
        {
            return true;
        }
        
        if ( null != targetcell.block )
        {
            if ( false == targetcell.block.IsDroppable() )
            {
                return true;
            }
            return false;
        }
        else if ( targetcell.isGenerator )
        {
            return false;
        }

        return IsDropToPossibleAdjustingLookahead( targetcell.dropFromRouteVertices.topPrioirtyRouteVertex, depth + 1 );
    }

    /// <summary>
    /// Counts the consecutive empty cells along the primary drop-to route, capped at 15. For
    /// example, an empty target, an empty cell below it and then a filled cell give 2.
    /// </summary>
    public static int EstimateDropToEmptyDepth( BoardCell targetcell_, int depth_ = 0 )
    {
        if ( null == targetcell_ || false == targetcell_.IsEmpty() || 15 == depth_ )
        {
            return depth_;
        }
        else
        {
            return EstimateDropToEmptyDepth(targetcell_.dropToRouteVertices.topPrioirtyRouteVertex, depth_ + 1 );
        }
    }

    /// <summary>
    /// Only listed neighbours can be swapped; a toyball in the first cell may also move to a
    /// diagonal cell.
    /// </summary>
    public static bool CheckSwapPossiblePosition(BoardCell first, BoardCell second)
    {
        var n = first.listNearBoardCell.IndexOf(second);
        var d = first.listDiagnalBoardCell.IndexOf(second);

        if ( null != first.block && E_Blocktype.TOYBALL == first.block.type )
        {
            return ( -1 != n || -1 != d );
        }

        return ( -1 != n );
    }

    /// <summary>
    /// Exchanges the blocks of two cells, updating both the cell-to-block and block-to-cell links,
    /// with no animation. Both blocks are detached before either is attached, so neither cell ever
    /// holds two blocks. Either cell may be empty. Calling it twice restores the original layout.
    /// </summary>
    public static void PreSwapBlock( BoardCell firstboardcell, BoardCell secondboardcell )
    {
        var fb = firstboardcell.block;
        if ( null != fb )
        {
            firstboardcell.DetachBlock();
            fb.DetachFromBoardCell();
        }
        var sb = secondboardcell.block;
        if ( null != sb )
        {
            secondboardcell.DetachBlock();
            sb.DetachFromBoardCell();
        }
        if ( null != fb )
        {
            secondboardcell.AttachBlock(fb);
            fb.AssignBoardCell(secondboardcell);
        }
        if ( null != sb )
        {
            firstboardcell.AttachBlock(sb);
            sb.AssignBoardCell(firstboardcell);
        }
    }

    public static bool CheckSwapPossible( Board board, BoardCell first, BoardCell second )
    {
        var fb = first.block;
        var sb = second.block;

        // The toyball test comes before the swappability test, so a toyball in first may move even
        // toward a cell that is not user-swappable.
        if ( null != fb
                && E_Blocktype.TOYBALL == fb.type )
        {
            return true;
        }

        // 굴착기, 카펫이 섞인경우는 불가능하다.
        if ( ( null != first && null != first.block
               && false == first.IsUserSwappable() )
             || ( null != second && null != second.block
                  && false == second.IsUserSwappable() ) )
        {
            return false;
        }

        // A block that forces swaps permits the move without checking for a match.
        if ( null != fb && false != fb.IsSwapForced() )
        {
            return true;
        }

        if ( null != sb && false != sb.IsSwapForced() )
        {
            return true;
        }

        // A rainbow paired with a normal block is allowed in either order, with no match needed.
        if ( null != fb && E_Blocktype.RAINBOW == fb.type && null != sb
                && E_Blocktype.NORMAL == sb.type )
        {
            return true;
        }
        if ( null != sb && E_Blocktype.RAINBOW == sb.type && null != fb
                && E_Blocktype.NORMAL == fb.type )
        {
            return true;
        }

        // Trial swap: both cells are checked because either moved block may complete a match. The
        // second PreSwapBlock puts the blocks back before the result is used.
        PreSwapBlock( first, second );
        var fm = FindMatch( board, first );
        var sm = FindMatch( board, second );
        PreSwapBlock( first, second );

        if ( null != fm && fm.isMatchableSet() )
        {
            return true;
        }
        if ( null != sm && sm.isMatchableSet() )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds hints for one candidate swap: the rainbow pair (only when first_ holds the rainbow),
    /// then a match from each side after a trial swap. It can return zero to three entries. The
    /// rainbow entry has no matchType set.
    /// </summary>
    public static List<HintInfo> FindPossibleHintInfo( Board board_, BoardCell first_, BoardCell second_ )
    {
        var rget = new List<HintInfo>();
        HintInfo hintinfo;

        if ( null != first_.block && E_Blocktype.RAINBOW == first_.block.type
             && null != second_.block && E_Blocktype.NORMAL == second_.block.type
             && false != second_.IsUserSwappable() )
        {
            hintinfo = new HintInfo();
            hintinfo.hintBlocks.Add(first_.block);
            hintinfo.hintBlocks.Add(second_.block);
            rget.Add( hintinfo );
        }

        PreSwapBlock( first_, second_ );
        var fm = FindMatch( board_, first_ );
        if ( MatchUtil.CheckMatch(fm) )
        {
            hintinfo = new HintInfo();
            hintinfo.hintBlocks = fm.getMatchingBlocks();
            rget.Add( hintinfo );
            hintinfo.matchType = fm.GetMatchResultType();
        }

        fm = FindMatch( board_, second_ );
        if ( MatchUtil.CheckMatch(fm) )
        {
            hintinfo = new HintInfo();
            hintinfo.hintBlocks = fm.getMatchingBlocks();
            rget.Add( hintinfo );
            hintinfo.matchType = fm.GetMatchResultType();
        }
        // Undoes the trial swap from the first PreSwapBlock, leaving the board unchanged.
        PreSwapBlock( first_, second_ );

        return rget;
    }

    /// <summary>
    /// The bucket counts exclude the origin and are only stored when at least two neighbours match,
    /// so rowMatch and colMatch are 0 or at least 2. The 2x2 test therefore runs only for (row,
    /// col) pairs (2,3), (3,2) and (3,3).
    /// </summary>
    public static MatchInfo FindMatch( Board board, BoardCell origin )
    {
        if ( false == origin.IsMatchable() )
        {
            return null;
        }

        var mi = new MatchInfo();
        mi.matchOrigin = origin;
        GetRowMatchInfo( board, origin.Col, origin.Row, origin.block.color, mi );
        GetColMatchInfo( board, origin.Col, origin.Row, origin.block.color, mi );
        if ( mi.colMatch <= 3 && mi.rowMatch <= 3
                && ( mi.rowMatch != 2 || mi.colMatch != 2 )
                && ( mi.rowMatch > 0 && mi.colMatch > 0 ) )
        {
            GetTwoByTwoMatchInfo( board, origin.Col, origin.Row, origin.block.color, mi );
        }

        return FindInnerBetterMatch( board, mi );
    }

    /// <summary>
    /// Recomputes the match from each cell of the current match and adopts one with at least 4
    /// blocks and more than the best so far; ties keep the earlier one. For example, an origin
    /// match of 3 blocks is replaced by a 5-block match found from one of its cells.
    /// </summary>
    public static MatchInfo FindInnerBetterMatch( Board board, MatchInfo matchinfo )
    {
        if ( false == matchinfo.isMatchableSet() )
        {
            return matchinfo;
        }

        var nextensive = matchinfo;
        var cells = matchinfo.getMatchingBoardCells();
        var la = matchinfo.getMatchBlockCount();
        MatchInfo tempmatch;
        int curr;

        foreach ( var bc in cells )
        {
            tempmatch = new MatchInfo();
            tempmatch.matchOrigin = bc;
            GetRowMatchInfo( board, bc.Col, bc.Row, bc.block.color, tempmatch );
            GetColMatchInfo( board, bc.Col, bc.Row, bc.block.color, tempmatch );

            if ( tempmatch.colMatch <= 3 && tempmatch.rowMatch <= 3
                    && ( tempmatch.rowMatch != 2 || tempmatch.colMatch != 2 )
                    && ( tempmatch.rowMatch > 0 && tempmatch.colMatch > 0 ) )
            {
                GetTwoByTwoMatchInfo( board, bc.Col, bc.Row, bc.block.color, tempmatch );
            }

            curr = tempmatch.getMatchBlockCount();
            if ( curr >= 4 && curr > la )
            {
                nextensive = tempmatch;
                la = curr;
            }
        }

        return nextensive;
    }

    /// <summary>
    /// Scans left, then right, stopping at the first cell that fails CheckBlock. For example, an
    /// origin at column 3 with the same colour at columns 1, 2 and 4 yields a bucket of 3 and
    /// rowMatch += 3. rowBucket is replaced, not merged.
    /// </summary>
    public static void GetRowMatchInfo( Board board, int col, int row, int color, MatchInfo matchinfo )
    {
        var bucket = new List<BoardCell>();
        var left = col - 1;
        while ( CheckBlock( board, left, row, color, bucket ) ) left--;
        var right = col + 1;
        while ( CheckBlock( board, right, row, color, bucket ) ) right++;
        if ( bucket.Count > 1 )
        {
            matchinfo.rowMatch += bucket.Count;
            matchinfo.rowBucket = bucket;
        }
    }

    /// <summary>
    /// Vertical counterpart of GetRowMatchInfo, scanning up then down from the origin row.
    /// </summary>
    public static void GetColMatchInfo( Board board, int col, int row, int color, MatchInfo matchinfo )
    {
        var bucket = new List<BoardCell>();
        var up = row - 1;
        while ( CheckBlock( board, col, up, color, bucket ) ) up--;
        var down = row + 1;
        while ( CheckBlock( board, col, down, color, bucket ) ) down++;
        if ( bucket.Count > 1 )
        {
            matchinfo.colMatch += bucket.Count;
            matchinfo.colBucket = bucket;
        }
    }

    /// <summary>
    /// Tests the four 2x2 squares that have the origin as a corner and adds the other three cells
    /// of each square found. A cell shared by two squares, such as a horizontal neighbour, is added
    /// once per square.
    /// </summary>
    public static void GetTwoByTwoMatchInfo( Board board, int col, int row, int color, MatchInfo matchinfo )
    {
        if ( CheckBlock( board, col - 1, row, color ) )
        {
            if ( CheckBlock( board, col, row + 1, color ) && CheckBlock( board, col - 1, row + 1, color ) )
            {
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col - 1, row ) );
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col, row + 1 ) );
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col - 1, row + 1 ) );
            }
            if ( CheckBlock( board, col, row - 1, color ) && CheckBlock( board, col - 1, row - 1, color ) )
            {
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col - 1, row ) );
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col, row - 1 ) );
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col - 1, row - 1 ) );
            }
        }

        if ( CheckBlock( board, col + 1, row, color ) )
        {
            if ( CheckBlock( board, col, row + 1, color ) && CheckBlock( board, col + 1, row + 1, color ) )
            {
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col + 1, row ) );
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col, row + 1 ) );
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col + 1, row + 1 ) );
            }
            if ( CheckBlock( board, col, row - 1, color ) && CheckBlock( board, col + 1, row - 1, color ) )
            {
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col + 1, row ) );
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col, row - 1 ) );
                matchinfo.squareBucket.Add( board.getBoardCellByPos( col + 1, row - 1 ) );
            }
        }
    }

    /// <summary>
    /// True only for an existing, matchable cell whose block has the given colour; a null cell
    /// counts as a stop for the scans above.
    /// </summary>
    public static bool CheckBlock( Board board, int col, int row, int color, List<BoardCell> bucket = null )
    {
        var bc = board.getBoardCellByPos( col, row );
        if ( null != bc )
        {
            if ( null != bc.block && bc.IsMatchable() && bc.block.color == color )
            {
                if ( null != bucket )
                {
                    bucket.Add( bc );
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Plays the swap-and-return animation of each block toward the other cell's display position;
    /// no cell or block links change.
    /// </summary>
    public static void FakeSwap( BoardCell first_, BoardCell second_ )
    {
        if ( null != first_.block )
        {
            first_.block.SetFakeSwap( new Vector2( second_.displayX, second_.displayY ), GameEngine.SWAP_EFFECT_0, GameEngine.SWAP_EFFECT_BACK_0, true );
        }

        if ( null != second_.block )
        {
            second_.block.SetFakeSwap( new Vector2( first_.displayX, first_.displayY ), GameEngine.SWAP_EFFECT_1, GameEngine.SWAP_EFFECT_BACK_1, false );
        }
    }

    /// <summary>
    /// Same relinking as PreSwapBlock. The user-swap routines call it before starting the swap
    /// animations.
    /// </summary>
    public static void SwapBlock( BoardCell first_, BoardCell second_ )
    {
        var fb = first_.block;
        var sb = second_.block;

        if ( null != first_ && null != fb )
        {
            first_.DetachBlock();
            fb.DetachFromBoardCell();
        }

        if ( null != second_ && null != sb )
        {
            second_.DetachBlock();
            sb.DetachFromBoardCell();
        }

        if ( null != fb )
        {
            second_.AttachBlock( fb );
            fb.AssignBoardCell( second_ );
        }

        if ( null != sb )
        {
            first_.AttachBlock( sb );
            sb.AssignBoardCell( first_ );
        }
    }

    public static void SwapBlockByUser( BoardCell first_, BoardCell second_ )
    {
        // Carpet state is read before the blocks move, so it reflects the cells as they were when
        // the user swapped.
        var iscarpet = first_.IsCarpetSourceable() || second_.IsCarpetSourceable();

        if ( null != first_.block
                && E_Blocktype.TOYBALL == first_.block.type )
        {
            // A toyball rolls instead of swapping places.
            MarbleRollByUser( first_, second_ );
        }
        else if ( ( null != first_.block && E_Blocktype.RAINBOW == first_.block.type ) ||
                  ( null != second_.block && E_Blocktype.RAINBOW == second_.block.type ) )
        {
            RainbowSwapByUser( first_, second_, iscarpet );
        }
        else
        {
            NormalSwapBlockByUser( first_, second_, iscarpet );
        }
    }

    /// <summary>
    /// After relinking, each moved block starts its swap animation. A cell left without a block is
    /// reported to its board through onEmpty. Special blocks that can be activated by double click
    /// take the carpet flag.
    /// </summary>
    public static void NormalSwapBlockByUser( BoardCell first_, BoardCell second_, bool iscarpet_ )
    {
        SwapBlock( first_, second_ );
        if ( null != first_.block )
        {
            first_.block.SetSwap( GameEngine.SWAP_EFFECT_0, false );
            if ( first_.block is SpecialBlockBase && ( first_.block as SpecialBlockBase ).IsActivatableByDoubleClick() )
            {
                first_.block.IsPopBySomthingCarpeted = iscarpet_;
            }
        }
        else
        {
            first_._board.onEmpty( first_ );
        }

        if ( null != second_.block )
        {
            second_.block.SetSwap( GameEngine.SWAP_EFFECT_1, true );
            if ( second_.block is SpecialBlockBase && ( second_.block as SpecialBlockBase ).IsActivatableByDoubleClick() )
            {
                second_.block.IsPopBySomthingCarpeted = iscarpet_;
            }
        }
        else
        {
            second_._board.onEmpty( second_ );
        }
    }

    /// <summary>
    /// The roll direction is the column and row difference, for example (1, 0) toward the right
    /// neighbour, with the roll count taken from configuration.
    /// </summary>
    public static void MarbleRollByUser( BoardCell first_, BoardCell second_ )
    {
        ( first_.block as ToyBallBlock ).SetRoll( new Vector2( second_.Col - first_.Col, second_.Row - first_.Row ),
                GameEngineConfig.MARBLE_ROLLING_COUNT );
    }

    /// <summary>
    /// Both cells must hold blocks, since each block's type and colour are read. The rainbow takes
    /// the other block's colour and that block is marked IsFurtherActionPrevented. If both are
    /// rainbows, the first takes the second's colour and the second then copies it back, so both
    /// end with the second's original colour.
    /// </summary>
    public static void RainbowSwapByUser( BoardCell first_, BoardCell second_, bool iscarpet_ )
    {
        if ( E_Blocktype.RAINBOW == first_.block.type )
        {
            first_.block.color = second_.block.color;
            first_.block.IsPopBySomthingCarpeted = iscarpet_;
            second_.block.IsFurtherActionPrevented = true;
        }

        if ( E_Blocktype.RAINBOW == second_.block.type )
        {
            second_.block.color = first_.block.color;
            second_.block.IsPopBySomthingCarpeted = iscarpet_;
            first_.block.IsFurtherActionPrevented = true;
        }

        SwapBlock( first_, second_ );

        if ( null != first_.block )
        {
            first_.block.SetSwap( GameEngine.SWAP_EFFECT_0, false );
        }

        if ( null != second_.block )
        {
            second_.block.SetSwap( GameEngine.SWAP_EFFECT_1, false );
        }
    }

    /// <summary>
    /// Collects the occupiable cells whose initial data is a normal block with parameter C of 0 or
    /// -1, then recolours them from the level's drop colours so that none forms a match. Skins are
    /// refreshed only on success. On failure BreakMatch has restored every colour.
    /// </summary>
    public static bool BreakPreMatch( Board board )
    {
        var bucket = new List<BoardCell>();
        BoardCell bc;
        var canbreak = false;

        for ( var row = 0; row < board.rowCount; ++row )
        {
            for ( var col = 0; col < board.colCount; ++col )
            {
                bc = board.getBoardCellByPos( col, row );
                if ( null != bc && bc.IsTileOccupiable() && E_Blocktype.NORMAL == bc.initialBoardCellData.blocktype )
                {
                    if ( 0 == bc.initialBoardCellData.blockparam.C || -1 == bc.initialBoardCellData.blockparam.C )
                    {
                        bucket.Add( bc );
                    }
                }
            }
        }

        var colors = SingletonForGameObject<GameState>.Instance.leveldata.drop_colors;

        canbreak = BreakMatch( board, 0, bucket, colors );
        if ( false != canbreak )
        {
            ChangeSkins( bucket );
            return true;
        }

        return false;
    }

    /// <summary>
    /// Colours were written straight onto the blocks, so each block's skin is refreshed to match.
    /// </summary>
    static void ChangeSkins( List<BoardCell> list )
    {
        for ( int i = 0, size = list.Count; i < size; ++i )
        {
            list[i].block.RefreshSkin();
        }
    }

    /// <summary>
    /// Backtracking over the collected cells: each colour in a shuffled copy of colors is tried,
    /// skipped if it already matches, and followed by recursion into the next cell. The match is
    /// checked again afterward because later cells may have formed a match with this one. On
    /// failure the cell gets its original colour back, so a false result leaves that cell
    /// unchanged.
    /// </summary>
    private static bool BreakMatch( Board board, int index, List<BoardCell> list, List<int> colors )
    {
        if ( index >= list.Count )
        {
            // reached to the end of list
            return true;
        }

        var bc = list[index];
        if ( null == bc )
        {
            return false;
        }

        var origin = bc.block.color;

        bool cursource, success;
        var bucket = new List<int>( colors );
        DorteRia.Utility.ShuffleList( bucket );
        for ( int i = 0, size = bucket.Count; i < size; ++i )
        {
            bc.block.color = bucket[i];
            cursource = MatchUtil.CheckMatch( FindMatch( board, bc ) );
            if ( false != cursource )
            {
                continue;
            }
            success = BreakMatch( board, index + 1, list, colors );

            cursource = MatchUtil.CheckMatch( FindMatch( board, bc ) );
            if ( false != success && false == cursource )
            {
                return true;
            }
        }

        bc.block.color = origin;
        return false; // primary-set all failure..
    }
}
