/*
 * Describes one match around an origin cell: per-direction run lengths that start at 1 for the
 * origin, the other cells of each run in buckets, and a separate bucket for 2x2 matches. A row or
 * column run counts only when its length exceeds 2, and each query applies that rule, while a
 * non-empty square bucket counts regardless. The queries classify the match, list its cells or
 * blocks, flag carpet spreading, and can swap the origin for another matched cell.
 */
using System.Collections.Generic;

public class MatchInfo
{
    /// <summary>
    /// 매치의 원점(매치 발생자)
    /// </summary>
    public BoardCell matchOrigin;

    public int colMatch;
    public List<BoardCell> colBucket;

    public int rowMatch;
    public List<BoardCell> rowBucket;

    public int diagnalMatch;
    public List<BoardCell> diagnalBucket;

    /// <summary>
    /// 2x2 시 이 버켓을 사용
    /// </summary>
    public List<BoardCell> squareBucket;

    /// <summary>
    /// 이펙트만 리턴. Match는 일시 발생 처리후 취소됨
    /// </summary>
    public bool IsCarpet;

    public MatchInfo()
    {
        // Run lengths include the origin itself, which getMatchBlockCount relies on when it adds
        // length minus one per run.
        colMatch = rowMatch = diagnalMatch = 1;
        colBucket = new List<BoardCell>();
        rowBucket = new List<BoardCell>();
        diagnalBucket = new List<BoardCell>();
        squareBucket = new List<BoardCell>();
    }

    ~MatchInfo()
    {
        colBucket.Clear();
        rowBucket.Clear();
        diagnalBucket.Clear();
        squareBucket.Clear();
    }

    /// <summary>
    /// Sets IsCarpet if the origin or any cell of a counted run or of the square bucket is
    /// carpet-sourceable, stopping at the first hit. It never clears the flag, and it does not
    /// check the diagonal bucket.
    /// </summary>
    public void PreCheckCarpet()
    {
        if(matchOrigin != null && matchOrigin.IsCarpetSourceable())
        {
            IsCarpet = true;
            return;
        }

        if(colMatch > 2)
        {
            foreach (BoardCell c in colBucket)
            {
                if (c.IsCarpetSourceable())
                {
                    IsCarpet = true;
                    return;
                }
            }
        }

        if(rowMatch > 2)
        {
            foreach (BoardCell c in rowBucket)
            {
                if (c.IsCarpetSourceable())
                {
                    IsCarpet = true;
                    return;
                }
            }
        }

        if(squareBucket.Count != 0)
        {
            foreach (BoardCell c in squareBucket)
            {
                if (c.IsCarpetSourceable())
                {
                    IsCarpet = true;
                    return;
                }
            }
        }
    }

    public bool isMatchableSet()
    {
        if (colMatch > 2 || rowMatch > 2)
            return true;
        if (squareBucket.Count != 0)
            return true;
        return false;
    }

    /// <summary>
    /// Counts the origin once plus the other cells of each counted run; square cells are not added.
    /// A column of 4 crossing a row of 3 gives 1 + 3 + 2 = 6.
    /// </summary>
    public int getMatchBlockCount()
    {
        int count = 1;
        if (colMatch > 2)
            count += colMatch - 1;
        if (rowMatch > 2)
            count += rowMatch - 1;
        return count;
    }

    /// <summary>
    /// 매칭된 블럭들이 위치한 보드셀 리턴
    /// </summary>
    /// <returns></returns>
    public List<BoardCell> getMatchingBoardCells()
    {
        // Leaves out the origin cell; a cell present in more than one bucket is listed once per
        // bucket.
        List<BoardCell> boardcells = new List<BoardCell>();
        if(colMatch > 2)
        {
            foreach (BoardCell boardcell in colBucket)
            {
                boardcells.Add(boardcell);
            }
        }
        if (rowMatch > 2)
        {
            foreach (BoardCell boardcell in rowBucket)
            {
                boardcells.Add(boardcell);
            }
        }
        if(squareBucket.Count != 0)
        {
            foreach (BoardCell boardcell in squareBucket)
            {
                boardcells.Add(boardcell);
            }
        }
        return boardcells;
    }

    /// <summary>
    /// 매칭된 블록 리스트
    /// </summary>
    /// <returns></returns>
    public List<BlockBase> getMatchingBlocks()
    {
        // The origin block is placed between the run blocks and the square blocks in the result;
        // bucket cells without a block are skipped.
        List<BlockBase> blocks = new List<BlockBase>();
        if (colMatch > 2)
        {
            foreach (BoardCell boardcell in colBucket)
            {
                if (boardcell.block != null)
                    blocks.Add(boardcell.block);
            }
        }
        if (rowMatch > 2)
        {
            foreach (BoardCell boardcell in rowBucket)
            {
                if (boardcell.block != null)
                    blocks.Add(boardcell.block);
            }
        }
        
        // 오리진은 항상 블럭이 있다.
        blocks.Add(matchOrigin.block);
        if (squareBucket.Count != 0)
        {
            foreach (BoardCell boardcell in squareBucket)
            {
                if (boardcell.block != null)
                    blocks.Add(boardcell.block);
            }
        }
        return blocks;
    }

    /// <summary>
    /// 이 보드셀 포함 여부
    /// </summary>
    /// <param name="boardcell"></param>
    /// <returns></returns>
    public bool isMatchBaordCell(BoardCell boardcell)
    {
        // Looks only at the buckets, whatever the run lengths, so the origin itself and the
        // diagonal bucket never match here.
        if (colBucket.IndexOf(boardcell) != -1 || rowBucket.IndexOf(boardcell) != -1 || squareBucket.IndexOf(boardcell) != -1)
        {
            return true;
        }
        else return false;
    }

    /// <summary>
    /// 매치의 중심이 되는 블럭이 Lock상태라 처리되지 못한는 경우 다른 블럭으로의 치환을 시도한다.
    /// </summary>
    /// <returns> 성공 여부 </returns>
    public bool TrySwitchOrigin()
    {
        if (!matchOrigin.block.IsLayered())
            return true;

        // The replacement is the first cell with an unlayered block, searching counted column, row
        // and then square buckets in that order.
        BoardCell replaceOrigin = null;
        List<BoardCell> works = new List<BoardCell>();
        if (colMatch > 2)
            works.AddRange(colBucket);
        if (rowMatch > 2)
            works.AddRange(rowBucket);
        if (squareBucket.Count > 0)
            works.AddRange(squareBucket);

        foreach (BoardCell work in works)
        {
            if (work.block != null && !work.block.IsLayered())
            {
                replaceOrigin = work;
                break;
            }
        }

        if (replaceOrigin == null)
            return false;

        // Swaps the two cells inside the bucket that holds the replacement, so each bucket keeps
        // its size and the run lengths stay valid.
        int idx = colBucket.IndexOf(replaceOrigin);
        if (idx != -1)
        {
            colBucket.RemoveAt(idx);
            colBucket.Add(matchOrigin);
            matchOrigin = replaceOrigin;
            return true;
        }
        idx = rowBucket.IndexOf(replaceOrigin);
        if (idx != -1)
        {
            rowBucket.RemoveAt(idx);
            rowBucket.Add(matchOrigin);
            matchOrigin = replaceOrigin;
            return true;
        }
        idx = squareBucket.IndexOf(replaceOrigin);
        if (idx != -1)
        {
            squareBucket.RemoveAt(idx);
            squareBucket.Add(matchOrigin);
            matchOrigin = replaceOrigin;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks in priority order, so a run of 5 wins over a cross and a cross wins over a run of 4:
    /// row 4 with column 3 gives NORMAL_BOMB.
    /// </summary>
    public E_MATCHTYPE GetMatchResultType()
    {
        if (rowMatch >= 5 || colMatch >= 5)
            return E_MATCHTYPE.NORMAL_WILD;
        if (rowMatch >= 3 && colMatch >= 3)
            return E_MATCHTYPE.NORMAL_BOMB;
        if (rowMatch >= 4 || colMatch >= 4)
            return E_MATCHTYPE.NORMAL_LINE;
        if (squareBucket.Count != 0)
            return E_MATCHTYPE.NROMAL_PLANE;

        return E_MATCHTYPE.NORMAL;
    }
}
