/*
 * Finds the best way to cover cells of one color in a rectangular board area with fixed block
 * shapes, by exhaustive backtracking over a flat grid where 0 is a free same-color cell and -1 is
 * unusable. A first pass places only seven-cell shapes and keeps the grid with the most of them. A
 * second pass starts from that grid and fills the remaining free cells with line, square and L/T
 * shapes, maximising the sum of their scores. Both passes share the grid, the id counter and the
 * best-score fields, so ExamineArea must run them in this order.
 */
using System.Collections.Generic;
using UnityEngine;

public class ColorBombUtil : DorteRia.SingletonForGameObject<ColorBombUtil>
{

    private int patternuid = 1;

    #region pattern variable
    List<int> bestpatternids;
    int[][] first_patterns;
    int[][] patterns;

    int[] grid;
    Board _board;
    Vector2Int _pivot;
    int _colCount;
    int _rowCount;
    int _color;
    int _maxScore;
    int[] _copyBestGrid;
    STRUCT_VALIDPATTERN[] currentlist = new STRUCT_VALIDPATTERN[100];

    /// <summary>
    /// These are public, so they can be set in the Inspector; CreatePatterns copies them into the
    /// last element of each pattern on every ExamineArea call.
    /// </summary>
    public int SCORE_FOUR_BY_ONE = 1;
    public int SCORE_TWO_BY_TWO = 1;
    public int SCORE_FIVE_BY_ONE = 5;
    public int SCORE_THREE_BY_THREE = 1;

    public struct STRUCT_VALIDPATTERN
    {
        public int pivotndex;
        public int[] pattern;
        public bool isExpired;

        public STRUCT_VALIDPATTERN(int pivotindex_, int[] pattern_)
        {
            pivotndex = pivotindex_;
            pattern = pattern_;
            isExpired = false;
        }
    }

    
    #endregion

    void Start()
    {
        
    }

    void Update()
    {
        
    }

    /// <summary>
    /// pivot is the area's top-left board position and colcount by rowcount is its size. The second
    /// pass's best layout ends in _copyBestGrid, where each placed shape's cells hold that
    /// placement's id.
    /// </summary>
    public void ExamineArea(Board board, Vector2Int pivot, int colcount, int rowcount, int color)
    {
        patternuid = 1;

        _maxScore = 0;
        _color = color;

        _board = board;
        _pivot = pivot;
        _colCount = colcount;
        _rowCount = rowcount;
        CreateGrid();
        CreatePatterns();
        FillUnnessesaryGrid();

        _maxScore = 0;
        // Seeds the best grid with the filtered grid, so the second pass still has a valid start
        // when no seven-cell shape fits and RecordScore never replaces it.
        _copyBestGrid = (int[])grid.Clone();
        FirstExamine(0, 0, 0);

        _maxScore = 0;

        grid = (int[])_copyBestGrid.Clone();
        StartExamine(0, 0, 0, new List<int>());
    }

    private void CreateGrid()
    {
        grid = new int[_colCount * _rowCount];
    }

    private void CreatePatterns()
    {
        #region NEW PATTERNS

        // Offsets are flat indices: +1 is one cell right and h is one row down. In a 6-wide area,
        // th = 18 is three rows down.
        int h = _colCount;
        int o = _colCount * 2;
        int th = _colCount * 3;


        patterns = new int[12][];
        patterns[0] = new int[] { 0, 1, 2, 3, SCORE_FOUR_BY_ONE };//core left 4 by 1
        patterns[1] = new int[] { 0, h, o, th, SCORE_FOUR_BY_ONE };//core left 1 by 4
        patterns[2] = new int[] { 0, 1, 2, 3, 4, SCORE_FIVE_BY_ONE };//core left 5 by 1
        patterns[3] = new int[] { 0, 1, h, h+1, SCORE_TWO_BY_TWO };// core left 2 by 2

        #region 3 BY 3s
        patterns[4] = new int[] { 0, 1, 2, h * -1, o* -1, SCORE_THREE_BY_THREE };
        patterns[5] = new int[] { 0,  -1, -2, h * -1, o* -1, SCORE_THREE_BY_THREE };
        patterns[6] = new int[] { 0, 1, 2, h, o, SCORE_THREE_BY_THREE };
        patterns[7] = new int[] { 0, -1, -2, h, o, SCORE_THREE_BY_THREE };

        patterns[8] = new int[] { 0 ,-1, 1, h * -1, o*-1,SCORE_THREE_BY_THREE };
        patterns[9] = new int[] { 0 , 1, 2, h * -1, h, SCORE_THREE_BY_THREE };

        patterns[10] = new int[] { 0, -1, 1, h, o, SCORE_THREE_BY_THREE };
        patterns[11] = new int[] { 0, -1, -2, h, h * -1, SCORE_THREE_BY_THREE };
        #endregion
        #endregion

        #region FIRST PATTERNS FOR 3 BY 3 ONLY

        // Each of these has no score element: it is a five-cell bar centred on the anchor plus a
        // two-cell arm leaving the anchor.
        first_patterns = new int[4][];
        
        first_patterns[0] = new int[] { -2,-1, 0, 1, 2, h * -1, o * -1};
        first_patterns[1] = new int[] {0, 1, 2, h * -1, o * -1, h, o };
        first_patterns[2] = new int[] { 0, -1, -2, h * -1, o * -1, h, o };
        first_patterns[3] = new int[] { -2, -1, 0, 1, 2, h , o };

        #endregion
    }

    /// <summary>
    /// Must follow CreateGrid: every cell that is off the board, empty or holding another color
    /// becomes -1, and the rest stay 0.
    /// </summary>
    private void FillUnnessesaryGrid()
    {
        int tempindex = 0;
        BoardCell tempcell;
        for (int i = _pivot.y; i < _pivot.y + _rowCount; i++)
        {
            for (int j = _pivot.x; j < _pivot.x + _colCount; j++)
            {
                // Row-major index relative to the pivot: with _colCount 5 and pivot (5, 2), board
                // position (7, 3) maps to 1*5+2 = 7.
                tempindex = (i - _pivot.y) * _colCount + (j - _pivot.x);
                tempcell = _board.getBoardCellByPos(j, i);
                if (tempcell == null || tempcell.block == null || tempcell.block.color != _color)
                    grid[tempindex] = -1;
            }
        }
    }

    

    /// <summary>
    /// Walks the grid in index order. At each free cell it tries every shape anchored there and
    /// then, as the extra last iteration, leaves the cell empty, so every combination is scored
    /// when index reaches the end. The score is the number of shapes placed.
    /// </summary>
    private void FirstExamine(int index,int score, int validpatterncount)
    {
        patternuid++;
        // Each call gets a fresh id of at least 2, so the undo loop clears only cells this call
        // claimed, never cells of shallower placements or -1 cells.
        int pivotid = patternuid;

        //out of index 
        if (index == grid.Length)
        {
            RecordScore(score, validpatterncount);
            return;
        }
        //align to the next if - the grid is not empty
        if (grid[index] != 0)
        {
            FirstExamine(index + 1, score, validpatterncount);
            return;
        }
        int[] pattern;
        int tempindex;
        bool hasValidPattern;
        int len_comparisions = first_patterns.Length;
        for (int i = 0; i <= len_comparisions; i++)
        {
            if (i == len_comparisions)
                FirstExamine(index + 1, score ,validpatterncount);
            else
            {
                pattern = first_patterns[i];
                hasValidPattern = true;
                for (int j = 0,leng_p = pattern.Length; j < leng_p; j++)
                {
                    tempindex = index + pattern[j];
                    // IsInsideRow stops horizontal offsets from wrapping into the next row; the
                    // range check stops rows above or below the area.
                    if (tempindex >= 0 && tempindex < grid.Length && IsInsideRow(index, pattern[j]) && grid[tempindex] == 0)
                        grid[tempindex] = pivotid;
                    else
                    {
                        hasValidPattern = false;
                    }
                }
                if (hasValidPattern)
                {
                    currentlist[validpatterncount] = new STRUCT_VALIDPATTERN(index, pattern);
                    FirstExamine(index + 1, score + 1, validpatterncount + 1);
                    currentlist[validpatterncount].isExpired = true;
                }
                for (int j = 0, leng_p = pattern.Length; j < leng_p; j++)
                {
                    tempindex = index + pattern[j];
                    if (tempindex >= 0 && tempindex < grid.Length && grid[tempindex] == pivotid)
                        grid[tempindex] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Same search as FirstExamine over patterns, except that each entry's last element is its
    /// score rather than an offset; it is skipped when placing and added to the running score.
    /// </summary>
    private void StartExamine(int index, int score, int validpatterncount, List<int> bestpetternuids)
    {
        patternuid++;
        int pivotid = patternuid;

        //out of index 
        if (index == grid.Length)
        {
            RecordScore(score, validpatterncount);
            return;
        }
        //align to the next if - the grid is not empty
        if (grid[index] != 0)
        {
            StartExamine(index + 1, score, validpatterncount, bestpetternuids);
            return;
        }
        int[] pattern;
        int tempindex;
        bool hasValidPattern;
        int len_comparisions = patterns.Length;
        for (int i = 0; i <= len_comparisions; i++)
        {
            if (i == len_comparisions)
                StartExamine(index + 1, score, validpatterncount, bestpetternuids);
            else
            {
                pattern = patterns[i];
                hasValidPattern = true;
                for (int j = 0,leng_p = pattern.Length - 1; j < leng_p; j++)
                {
                    tempindex = index + pattern[j];
                    if (tempindex >= 0 && tempindex < grid.Length && IsInsideRow(index, pattern[j]) && grid[tempindex] == 0)
                        grid[tempindex] = pivotid;
                    else
                    {
                        hasValidPattern = false;
                    }
                }
                if (hasValidPattern)
                {
                    currentlist[validpatterncount] = new STRUCT_VALIDPATTERN(index, pattern);
                    StartExamine(index + 1,score + pattern[pattern.Length - 1] ,validpatterncount + 1, bestpetternuids);

                    currentlist[validpatterncount].isExpired = true;
                }
                for (int j = 0, leng_p = pattern.Length - 1; j < leng_p; j++)
                {
                    tempindex = index + pattern[j];
                    if (tempindex >= 0 && tempindex < grid.Length && grid[tempindex] == pivotid)
                        grid[tempindex] = 0;
                }
            }
        }
    }

    /// <summary>
    /// Adds the anchor's column to the offset's horizontal part; multiples of _colCount give 0, so
    /// vertical offsets pass. With _colCount 5, anchor column 3 and offset 2 give column 5, which
    /// is rejected.
    /// </summary>
    private bool IsInsideRow(int index, int offset)
    {
        int col = index % _colCount + offset % _colCount;
        return col >= 0 && col < _colCount;
    }

    /// <summary>
    /// Only a strictly higher score replaces the best, so among equal layouts the first one found
    /// is kept; the grid is cloned because backtracking keeps changing it.
    /// </summary>
    private void RecordScore(int score, int validpatterncount)
    {
        if (score > _maxScore)
        {
            _maxScore = score;
            _copyBestGrid = (int[])grid.Clone();
            Debug.Log("패턴 완료 score = " + score + " count = " + validpatterncount);
        }
    }

}
