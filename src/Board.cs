/*
 * Builds and runs one match-three board: a fixed grid of cells is filled from a level string,
 * linked to its neighbours and to drop routes, and given belt, generator and gold-bar systems from
 * the same level data. The caller passes level data through SetMapData before Init, and Destroy
 * undoes the Init steps roughly in reverse. During play, cells report swap, drop and empty events
 * through the on* methods, which only queue the cell; UpdateMe then drains the queues once per
 * frame to run match checks and refill empty cells. The rest of the class scans the grid for
 * blocks, tiles and homing targets, and runs turn-based obstacles such as bubbles and
 * jack-in-the-box blocks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Owns every BoardCell of the board and keeps them in a flat row-major list, so the cell at (col,
/// row) sits at index row * colCount + col.
/// </summary>
public class Board
{
    public int boardID;
    public int colCount;
    public int rowCount;
    public int posX;
    public int posY;
    /// <summary>
    /// Level data read by Init. SetMapData must store it first, or the parsing steps have nothing
    /// to read.
    /// </summary>
    GameLevelData _leveldata;
    /// <summary>
    /// Holds colCount * rowCount cells, including cells the level does not use. Only
    /// getBoardCellByPos indexes into it.
    /// </summary>
    List<BoardCell> _listBoardCells;
    /// <summary>
    /// Each jack-in-the-box block that has popped, stored once even if OnPop reports it several
    /// times.
    /// </summary>
    List<JackInTheBoxBlock> _listPoppedJIB = new List<JackInTheBoxBlock>();
    BeltSystem _sysBelt;
    GeneratorSystem _sysGenerator;
    GoldBarMission _missionGoldBar;
    /// <summary>
    /// Cells whose drop finished since the last UpdateMe. onDropComplete fills it and
    /// HandleDropCompeleteList empties it.
    /// </summary>
    List<BoardCell> _listDropComplete;
    /// <summary>
    /// Cells whose swap finished since the last UpdateMe. They are sorted and then handled by
    /// HandleSwapCompleteList.
    /// </summary>
    List<BoardCell> _listSwapComplete;
    /// <summary>
    /// Cells that became empty since the last UpdateMe. handleEmpty refills them from a generator
    /// or from their drop-from routes.
    /// </summary>
    List<BoardCell> _listEmpty;
    List<BoardCell> _listEmptyForNested;

    /// <summary>
    /// Set by OnPop when a bubble block pops and cleared by ResetObstacles. While it is set,
    /// RunPreUserTurnObstacles skips the bubble step.
    /// </summary>
    public bool isBubblePopped;
    /// <summary>
    /// True when at least one cell, used or not, has a drop direction other than "S".
    /// </summary>
    public bool isReverseGravity;

    public Board()
    {
        // The grid always has the configured maximum size. Which cells a level really uses comes
        // from each cell's isUsing after InitBoardCellObjects.
        colCount = GameEngineConfig.MAX_BOARD_COLUMN;
        rowCount = GameEngineConfig.MAX_BOARD_ROW;

        _listBoardCells = new List<BoardCell>(colCount * rowCount);

        // Row is the outer loop and column the inner one, so cells are added in the same row-major
        // order that getBoardCellByPos uses to index.
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {   
                BoardCell cell = new BoardCell(this, c, r);
                _listBoardCells.Add(cell);
            }
        }
        
        _listDropComplete = new List<BoardCell>();
        _listSwapComplete = new List<BoardCell>();
        _listEmpty = new List<BoardCell>();
    }

    /// <summary>
    /// The steps run in reverse of Init. Systems and missions go first, then the route, listener
    /// and neighbour links between cells, and the cells themselves last, so no step reaches a cell
    /// that is already destroyed.
    /// </summary>
    public void Destroy()
    {
        DestroyMission();
        DestroyBoardSystems();
        DestroyDroppingGrid(); // DroppingGrid 노드들 파괴 
        DestroyBoardCellEvents(); // boardcell들이 가지는 listener들 파괴
        DestroyBaordCellPositionalProperties(); // boardcell들이 Near, Diagnal boardcell 연결되어 있던 것을 해제함
        DestroyBaordCellObjects();
    }

    public void SetMapData(GameLevelData data_)
    {
        _leveldata = data_;
    }

    /// <summary>
    /// The order matters. Neighbour links and drop routes need each cell's isUsing and
    /// dropDirection, which InitBoardCellObjects sets. Outlines run after the neighbour links
    /// exist. Drop depths need the drop-to routes and the generator flags, so they come last.
    /// </summary>
    public void Init()
    {
        InitBoardCellObjects();
        InitBoardCellPositionalProperites();
        InitBoardCellEvents();
        initDroppingGrid();
        InitBoardSystems();
        InitMission();
        InitOutLines();
        InitDropGridDepth();
    }

    private void InitBoardCellObjects()
    {
        // The raw board string is cell tokens, optionally followed by '^' and preset block data.
        // With no '^' there is one part and blockdata stays empty.
        string[] blockrawdataarray = _leveldata.board_rawdata.Split('^');
        string boarddata = blockrawdataarray[0];
        string blockdata = string.Empty;
        // Preset data is read only when there are exactly two parts. Any other count leaves
        // blockdata empty, so InitPresetData does nothing.
        if (blockrawdataarray.Length == 2)
        {
            blockdata = blockrawdataarray[1];
        }

        // The cell tokens are separated by '-' and read in order by the nested loops below. The
        // token count must be at least colCount * rowCount, or the datas[i] lookup runs past the
        // array.
        string[] datas = boarddata.Split('-');
        int i = 0;
        
        // Bounding box of the used cells, grown as each used cell is found. It is later used to
        // centre the board on screen.
        int mincol = 99;
        int maxcol = 0;
        int minrow = 99;
        int maxrow = 0;

        isReverseGravity = false;

        BoardCell boardcell;
        // Tokens are read column by column, and within a column from the top row down to row 0.
        // Token i therefore belongs to column i / rowCount and row rowCount - 1 - (i % rowCount).
        for (int c = 0; c < colCount; ++c)
        {
            for (int r = rowCount - 1; r >= 0; --r)
            {
                boardcell = getBoardCellByPos(c, r);
                boardcell.Init(datas[i]);
                ++i;
                if (boardcell.isUsing)
                {
                    // 포지션 오프셋 계산
                    if (boardcell.Col < mincol)
                        mincol = boardcell.Col;

                    if (boardcell.Col > maxcol)
                        maxcol = boardcell.Col;

                    if (boardcell.Row < minrow)
                        minrow = boardcell.Row;

                    if (boardcell.Row > maxrow)
                        maxrow = boardcell.Row;
                }
                // This check sits outside the isUsing test, so an unused cell with a non-"S"
                // direction also turns on reverse gravity.
                if (boardcell.dropDirection != "S")
                {
                    isReverseGravity = true;
                }
            }
        }
        // A second pass, so every cell has already been initialised from its token before any
        // block's additional data or any pipe joint is set.
        for(int c = 0; c < colCount; ++c)
        {
            for(int r = rowCount-1; r >= 0; --r)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell.block != null)
                {
                    boardcell.block.SetAdditionalData();
                }
                if(boardcell.tile != null && boardcell.tile.type == E_Tiletype.PIPE)
                {
                    (boardcell.tile as PipeTile).SetJoint();
                }
            }
        }

        // Width and height, in cells, of the used area. For example, used columns 0 to 4 give a
        // width of 5.
        int boardcolCount = maxcol - mincol + 1;
        int boardrowCount = maxrow - minrow + 1;

        // The shared game state keeps the bounding box so that other code can read it.
        DorteRia.SingletonForGameObject<GameState>.Instance.maxcol = maxcol;
        DorteRia.SingletonForGameObject<GameState>.Instance.mincol = mincol;
        DorteRia.SingletonForGameObject<GameState>.Instance.maxrow = maxrow;
        DorteRia.SingletonForGameObject<GameState>.Instance.minrow = minrow;

        // This shifts the board so the used area sits in the middle of the full grid. Example with
        // 9 columns: used columns 0 to 4 give boardcolCount 5, so the offset is -0*W + ((9-5)/2)*W
        // = 2W, and the used block moves two cells to the right. The float division keeps half
        // cells when the unused width is odd.
        GameEngineConfig.BOARD_POSITION_OFFSET_X = (-mincol * GameEngineConfig.BOARDCELL_WIDTH) + (( colCount- boardcolCount) / (float)2) * GameEngineConfig.BOARDCELL_WIDTH;
        GameEngineConfig.BOARD_POSITION_OFFSET_Y = (-minrow * GameEngineConfig.BOARDCELL_HEIGHT) + ((rowCount - boardrowCount) / (float)2) * GameEngineConfig.BOARDCELL_HEIGHT;
        GameEngine.BOARD_CONTAINER.transform.localPosition = new Vector3(GameEngineConfig.BOARD_POSITION_OFFSET_X + GameEngineConfig.GAMEBOARD_POSITION_OFFSET_X, GameEngineConfig.BOARD_POSITION_OFFSET_Y + GameEngineConfig.GAMEBOARD_POSITION_OFFSET_Y, 0);
        // The scale is put on the container's parent and set back to 1 in DestroyBaordCellObjects.
        GameEngine.BOARD_CONTAINER.transform.parent.localScale = new Vector3(GameEngineConfig.TEST_SCALE, GameEngineConfig.TEST_SCALE, 1);

        // Pre-existing matches are broken first. After that, preset block pools are handed to the
        // generators.
        BoardUtil.BreakPreMatch(this);
        InitPresetData(blockdata);
    }

    /// <summary>
    /// Each entry separated by ',' has the form "col:token-token-…". An empty string means the
    /// level has no presets.
    /// </summary>
    private void InitPresetData(string data_)
    {
        if (data_ == string.Empty)
            return;
        string[] datas = data_.Split(',');
        for(int i = 0; i < datas.Length; ++i)
        {
            string[] blockdata = datas[i].Split(':');
            // int.Parse throws on a column that is not numeric. An out-of-range column makes
            // getBoardCellByPos return null, and boardcell.isUsing then throws.
            int col = int.Parse(blockdata[0]);
            string[] blockpooldata = blockdata[1].Split('-');

            // The column is scanned from the top row down, and the pool goes only to the topmost
            // used generator cell in that column. If the column has no generator, the entry is
            // dropped.
            for(int r = rowCount-1; r >= 0; --r)
            {
                BoardCell boardcell = getBoardCellByPos(col, r);
                if (boardcell.isUsing && boardcell.isGenerator)
                {
                    boardcell.InitPresetData(blockpooldata);
                    break;
                }
            }
        }
    }

    private void DestroyBaordCellObjects()
    {
        // Undoes the TEST_SCALE that InitBoardCellObjects put on the parent.
        GameEngine.BOARD_CONTAINER.transform.parent.localScale = new Vector3(1, 1, 1);
  
        for (int c = 0; c < colCount; ++c)
        {
            for (int r = rowCount - 1; r >= 0; --r)
            {
                BoardCell boardcell = getBoardCellByPos(c, r);
                if (boardcell != null)
                {
                    boardcell.Destroy();
                }
            }
        }
    }

    /// <summary>
    /// Runs only for used cells. It adds the four orthogonal cells as "near" and the four corner
    /// cells as "diagonal", skipping only positions off the grid.
    /// </summary>
    private void InitBoardCellPositionalProperites()
    {
        for (int c = 0; c < colCount; ++c)
        {   
            for(int r = rowCount- 1; r >= 0; --r)
            {
                BoardCell tboardcell;
                BoardCell tcenter = getBoardCellByPos(c, r);
                // Unused cells get no neighbour lists of their own. They can still appear in a
                // used neighbour's list, because the neighbours below are not checked for isUsing.
                if (tcenter == null || !tcenter.isUsing)
                    continue;

                // Left and right, then below and above. Row - 1 is the row under this one, since
                // row 0 is at the bottom in getBoardCellByPixel.
                tboardcell = getBoardCellByPos(tcenter.Col - 1, tcenter.Row);
                if (tboardcell != null)
                {
                    tcenter.AddNearBoardcell(tboardcell);
                }

                tboardcell = getBoardCellByPos(tcenter.Col + 1, tcenter.Row);
                if (tboardcell != null)
                {
                    tcenter.AddNearBoardcell(tboardcell);
                }

                tboardcell = getBoardCellByPos(tcenter.Col, tcenter.Row-1);
                if (tboardcell != null)
                {
                    tcenter.AddNearBoardcell(tboardcell);
                }

                tboardcell = getBoardCellByPos(tcenter.Col, tcenter.Row+1);
                if (tboardcell != null)
                {
                    tcenter.AddNearBoardcell(tboardcell);
                }

                // The four corners, in the order below-left, below-right, above-left, above-right.
                tboardcell = getBoardCellByPos(tcenter.Col - 1, tcenter.Row - 1);
                if (tboardcell != null)
                {
                    tcenter.AddDiagnalBoardcell(tboardcell);
                }

                tboardcell = getBoardCellByPos(tcenter.Col + 1, tcenter.Row - 1);
                if (tboardcell != null)
                {
                    tcenter.AddDiagnalBoardcell(tboardcell);
                }

                tboardcell = getBoardCellByPos(tcenter.Col - 1, tcenter.Row + 1);
                if (tboardcell != null)
                {
                    tcenter.AddDiagnalBoardcell(tboardcell);
                }

                tboardcell = getBoardCellByPos(tcenter.Col + 1, tcenter.Row + 1);
                if (tboardcell != null)
                {
                    tcenter.AddDiagnalBoardcell(tboardcell);
                }
            }   
        }
    }

    /// <summary>
    /// Clears the near and diagonal lists that InitBoardCellPositionalProperites filled.
    /// </summary>
    private void DestroyBaordCellPositionalProperties()
    {
        for (int c = 0; c < colCount; ++c)
        {
            for (int r = rowCount - 1; r >= 0; --r)
            {
                BoardCell boardcell = getBoardCellByPos(c, r);
                if (boardcell != null)
                {
                    boardcell.ClearNearBoardCells();
                    boardcell.ClearDiagnalBoardCells();
                }
                
            }
        }
    }

    /// <summary>
    /// Every cell listens for mission collection, used or not, and OnMissionCollected passes the
    /// event on to the shared game state.
    /// </summary>
    private void InitBoardCellEvents()
    {
        for(int c = 0; c < colCount; ++c)
        {
            for(int r = rowCount-1; r >= 0; --r)
            {
                BoardCell boardcell = getBoardCellByPos(c, r);
                if (boardcell != null)
                {
                    boardcell.AddEventListner(E_BoardCellEvent.MISSION_COLLECTED, OnMissionCollected);
                }
            }
        }
    }

    /// <summary>
    /// Removes the same method-group handler that InitBoardCellEvents added, so each cell's
    /// listener list returns to its state before Init.
    /// </summary>
    private void DestroyBoardCellEvents()
    {
        for(int c = 0; c < colCount; ++c)
        {
            for(int r = rowCount-1; r >= 0; --r)
            {
                BoardCell boardcell = getBoardCellByPos(c, r);
                if (boardcell != null)
                {
                    boardcell.RemoveEventListener(E_BoardCellEvent.MISSION_COLLECTED, OnMissionCollected);
                }
            }
        }
    }

    /// <summary>
    /// Starts a depth-first build from every cell in list order. Cells already reached through an
    /// earlier cell's routes are skipped by their dropgridflag.
    /// </summary>
    void initDroppingGrid(){
        foreach( BoardCell boardcell in _listBoardCells){
            constructDroppingGrid(boardcell);
        }
    }

    //
    // 각셀의 경로 정보 파괴
    //
    void DestroyDroppingGrid(){
        for(int c = 0; c < colCount; ++c)
        {
            for(int r = rowCount-1; r >= 0; --r)
            {
                BoardCell boardcell = getBoardCellByPos(c, r);
                if (boardcell != null)
                {
                    boardcell.ClearDroppingGrid();
                }
                
            }
        }
    }


    //
    // 드랍되는 블록들의 경로 정보 구성
    // 1 drop to배열 설정
    // 2 drop from 배열 설정
    // 3 따라서 drop to route vertice들의 priority 1값과 2값의 개수가 정해짐.
    //   drop from route vertice의 top priority 1값과 2값의 개수가 정해짐.
    //
    void constructDroppingGrid( BoardCell boardcell ){
        // dropgridflag marks a cell as visited. It is set before the isUsing check, so unused
        // cells are also visited only once and then ignored.
        if(boardcell.dropgridflag ){
            return ;
        }
        boardcell.dropgridflag = true;
        if (! boardcell.isUsing){
            return ;
        }
        List<BoardCell> list = getDropToBoardCellList(boardcell);
        foreach(BoardCell to_boardcell in list){
            if (! to_boardcell.isUsing){
                continue;
            }
            // Each link is recorded in both directions. The drop-to side is what InitDropGridDepth
            // walks, and the drop-from side is what handleEmpty searches.
            boardcell.AppendDropToRoute(to_boardcell);
            to_boardcell.AppendDropFromRoute(boardcell);
            
            // Recursion follows the drop direction. Its depth is limited by the cell count,
            // because each cell is visited at most once.
            if( ! to_boardcell.dropgridflag ) constructDroppingGrid(to_boardcell);       
        }
    }
        
    /// <summary>
    /// The system string holds entries separated by '^', each "key=values" with '-' between values.
    /// A null or empty string means the level has no systems.
    /// </summary>
    private void InitBoardSystems()
    {
        if (_leveldata.system_rawdata == null || _leveldata.system_rawdata == string.Empty)
        {
            return;
        }
        string[] rawdataarray = _leveldata.system_rawdata.Split('^');
        for(int i = 0; i < rawdataarray.Length; ++i)
        {
            string[] data = rawdataarray[i].Split('=');
            // "B" builds the belt system and "G" builds the generator system. "R", "M" and any
            // unknown key are skipped, and each field holds one system.
            switch (data[0])
            {
                case "B" :
                    ConstructBelt(data[1].Split('-'));
                    break;
                case "R":
                    break;
                case "M":
                    break;
                case "G":
                    ConstructGenerator(data[1].Split('-'));
                    break;
            }
        }
    }

    /// <summary>
    /// Fields are set to null after Destroy, so calling this a second time does nothing.
    /// </summary>
    private void DestroyBoardSystems()
    {
        if (_sysBelt != null)
        {
            _sysBelt.Destroy();
            _sysBelt = null;
        }
        if (_sysGenerator != null)
        {
            _sysGenerator.Destroy();
            _sysGenerator = null;
        }
    }

    private void ConstructBelt(string[] data_)
    {
        _sysBelt = new BeltSystem();
        _sysBelt.SetData(this, data_);
    }

    private void ConstructGenerator(string[] data_)
    {
        _sysGenerator = new GeneratorSystem();
        _sysGenerator.SetData(this, data_);
    }

    /// <summary>
    /// Uses the same "key=a-b-…" entries separated by '^' as the system data. Only the "C" key
    /// creates a mission here.
    /// </summary>
    private void InitMission()
    {
        if (_leveldata.mission_rawdata == null || _leveldata.mission_rawdata == string.Empty)
        {
            return;
        }

        // level data로부터 mission_rawdata를 얻음
        // ^를 기준으로 split 함 각각의 데이터는 아래의 형식으로 '^' 기준으로 다시 split 후 처리
        // ^로 분리된 각각의 데이터는 '-'기준으로 split 한 다음 매션 생성에 필요한 정보를 전달함
        // ex) C=2-2-1-23-false, B=65-75-66-76-77-0-0
        List<string> missiondataarray = new List<string>(_leveldata.mission_rawdata.Split('^'));
        List<string> data;
        foreach(string missiondata in missiondataarray)
        {
            data = new List<string>(missiondata.Split('='));
            switch (data[0])
            {
                case "C":
                    ContructGoldBarMission(new List<string>(data[1].Split('-')));
                    break;
            }
        }
    }

    private void DestroyMission()
    {
        // The field is set to null after Destroy, so a repeated board Destroy skips the mission.
        if(_missionGoldBar != null)
        {
            _missionGoldBar.Destroy();
            _missionGoldBar = null;
        }
    }

    private void ContructGoldBarMission(List<string> data_)
    {
        _missionGoldBar = new GoldBarMission();
        _missionGoldBar.SetData(this, data_);
    }


    /// <summary>
    /// Runs after the neighbour links are built. The scan goes row-major from the bottom row and
    /// covers every cell, used or not.
    /// </summary>
    private void InitOutLines()
    {
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                BoardCell boardcell = getBoardCellByPos(c, r);
                if (boardcell != null)
                {
                    boardcell.DrawOutlines();
                }
            }
        }
    }
    
    /// <summary>
    /// Generator cells are collected in row-major order, and a depth walk then starts from each one
    /// at depth 0.
    /// </summary>
    private void InitDropGridDepth()
    {
        List<BoardCell> boardcelllist = new List<BoardCell>();
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                BoardCell boardcell = getBoardCellByPos(c, r);

                if (boardcell != null && boardcell.isGenerator)
                {
                    boardcelllist.Add(boardcell);
                }
            }
        }
        foreach(BoardCell boardcell in boardcelllist)
        {
            ConstructDropGridDepth(boardcell, 0);
        }
    }

    /// <summary>
    /// Gives the cell the current depth, then follows the top-priority drop-to link with depth + 1.
    /// Example: a generator whose chain runs down through three cells gives them depths 0, 1, 2 and
    /// 3. The walk stops when a cell has no top-priority vertex.
    /// </summary>
    void ConstructDropGridDepth(BoardCell boardcell_, int depth_)
    {
        boardcell_.dropToRouteVertices.SetTopPriorityDepthFromGenerator(depth_);
        if (boardcell_.dropToRouteVertices.topPrioirtyRouteVertex != null)
        {
            ConstructDropGridDepth(boardcell_.dropToRouteVertices.topPrioirtyRouteVertex, depth_ + 1);
        }
    }

    //
    //현재 셀에서 낙하시 드랍될 수 있는 셀들의 목록을 리턴
    //--- 주의 ---
    //다음에 다른 셀을 상속받는 셀 객체(spawn 데미지 셀, special 셀)을 생성하면...
    //수정되어야 할 수도 있음..
    //
    private List<BoardCell> getDropToBoardCellList( BoardCell boardcell ){
        // Returns the used cells that a block in this cell can fall into. For each direction the
        // two diagonal cells come first and the straight cell last, so "S" yields below-left,
        // below-right, then straight below.
        List<BoardCell> results = new List<BoardCell>();

        switch(boardcell.dropDirection){
            case "E":
                BoardCell boardcell1 = getBoardCellByPos(boardcell.Col + 1, boardcell.Row + 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);
                
                boardcell1 = getBoardCellByPos(boardcell.Col + 1, boardcell.Row - 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);

                boardcell1 = getBoardCellByPos(boardcell.Col + 1, boardcell.Row);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);
                break;
            case "W":
                boardcell1 = getBoardCellByPos(boardcell.Col - 1, boardcell.Row + 1);
                if ( boardcell1 != null && boardcell1.isUsing )
                    results.Add(boardcell1);

                boardcell1 = getBoardCellByPos(boardcell.Col - 1, boardcell.Row - 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);

                boardcell1 = getBoardCellByPos(boardcell.Col - 1, boardcell.Row);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);
                break;
            case "N":
                boardcell1 = getBoardCellByPos(boardcell.Col - 1, boardcell.Row + 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);

                boardcell1 = getBoardCellByPos(boardcell.Col + 1, boardcell.Row + 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);

                boardcell1 = getBoardCellByPos(boardcell.Col, boardcell.Row + 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);
                break;
            case "S":
                boardcell1 = getBoardCellByPos(boardcell.Col - 1, boardcell.Row - 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);
                boardcell1 = getBoardCellByPos(boardcell.Col + 1, boardcell.Row - 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);
                boardcell1 = getBoardCellByPos(boardcell.Col, boardcell.Row - 1);
                if (boardcell1 != null && boardcell1.isUsing)
                    results.Add(boardcell1);
                break;
            // An unknown direction only logs. The empty list then gives the cell no drop-to
            // routes.
            default:
                Debug.Log("알수없는 방향");
                break;
        }
        return results;    
    }

    /// <summary>
    /// Coordinates are measured from the centre of the full grid. Example with 9 columns of width
    /// 80: x = 0 gives floor((0 + 360) / 80) = column 4, and x = -360 gives column 0. Points off
    /// the grid return null.
    /// </summary>
    public BoardCell getBoardCellByPixel(float x_ , float y_){
        int c = Mathf.FloorToInt((x_ + (colCount * GameEngineConfig.BOARDCELL_WIDTH) / 2f) / GameEngineConfig.BOARDCELL_WIDTH);
        int r = Mathf.FloorToInt((y_ + (rowCount * GameEngineConfig.BOARDCELL_HEIGHT) / 2f) / GameEngineConfig.BOARDCELL_HEIGHT);
        return getBoardCellByPos(c , r);
    }

    /// <summary>
    /// Returns null for any position off the grid, which lets callers probe neighbours without
    /// checking bounds first. Unused cells are still returned.
    /// </summary>
    public BoardCell getBoardCellByPos(int col , int row){
        if (col < 0 || col >= colCount || row < 0 || row >= rowCount)
        {
            return null;
        }
        return _listBoardCells[row * colCount + col];
    }

    /// <summary>
    /// While the board is frozen the queues are not touched, so events pile up and are handled on
    /// the first unfrozen frame. Swaps are handled before drops, and drops before empties.
    /// </summary>
    public void UpdateMe(float delta_)
    {
        if (DorteRia.SingletonForGameObject<GameState>.Instance.IsBoardFreeze)
        {
            return;
        }
        //SwapComplete 핸들링
        HandleSwapCompleteList();
        //DropComplete핸들링
        HandleDropCompeleteList();
        //Empty핸들링
        HandleEmptyList();
    }

    private void HandleSwapCompleteList()
    {
        // The count is taken before handling. Cells queued while handlers run stay in the list for
        // the next frame, because only the first len entries are removed.
        int len = _listSwapComplete.Count;
        
        // SwapMatchComp puts cells holding normal blocks first. List.Sort is not stable, so the
        // order among cells that compare equal is not kept.
        _listSwapComplete.Sort(new SwapMatchComp());

        for(int i = 0; i < len; ++i)
        {
            HandleSwapComplete(_listSwapComplete[i]);
        }
        _listSwapComplete.RemoveRange(0, len);
    }

    private void HandleDropCompeleteList()
    {
        int len = _listDropComplete.Count;
        for(int i = 0; i < len; ++i)
        {
            handleDropComplete(_listDropComplete[i]);
        }
        _listDropComplete.RemoveRange(0, len);
    }

    private void HandleEmptyList()
    {
        int len = _listEmpty.Count;
        for(int i = 0; i < len; ++i)
        {
            handleEmpty(_listEmpty[i]);
        }
        _listEmpty.RemoveRange(0, len);
    }
    
    /// <summary>
    /// A block that can be activated by double click pops directly. Any other block is checked for
    /// a match, with true passed to HandleMatch here and false from the drop path.
    /// </summary>
    void HandleSwapComplete(BoardCell boardcell_){
        
        
        if (boardcell_.IsActivatableByDoubleClick())
        {
            boardcell_.block.SetPopByUser();
        }
        else
        {
            MatchUtil.HandleMatch(BoardUtil.FindMatch(this, boardcell_), true);

        }
    }
    
    void handleDropComplete(BoardCell boardcell){
        // 드랍이 끝나면 3매치 체크. (Check if the dropped block can make 3 match.)
        MatchUtil.HandleMatch(BoardUtil.FindMatch(this, boardcell ), false);
    }
    
    //
    //보드의 특정 셀(boardcell)에 구슬 드랍을 시도. ( 물론 해당 셀의 드ㅏㅂ 경로상에 있는 다른셀에 값싸진 경우에 수행됨. 이함수에서 판단. )
    //
    void handleEmpty(BoardCell boardcell){
        // The cell may have been filled since it was queued, and duplicate queue entries are also
        // caught here.
        if (! boardcell.IsEmpty())
            return;

        //생성기인 경우.
        if (boardcell.isGenerator){
            boardcell.setNewBlock();
            return ;
        }
        // Asks the top-priority source cell's block to try dropping, and then each
        // secondary-priority source's block. The blocks' own CheckDrop decides whether anything
        // moves.
        BoardCell first_droppable_boardcell = BoardUtil.FindDropFromTopPriority(boardcell.dropFromRouteVertices);

        if (first_droppable_boardcell != null)
        {
            if (first_droppable_boardcell.block != null)
            {
                first_droppable_boardcell.block.CheckDrop();

            }
        } 
        List<BoardCell> _first_second_list = boardcell.dropFromRouteVertices.secondaryPriorityRouteVertices;
        foreach (BoardCell bc in _first_second_list)
        {
            if (bc.block != null)
            {    
                bc.block.CheckDrop();
            }
        }
    }
  
    //
    // 보드와 셀의 events로 부터 공통으로 수신되는 이벤트 처리
    //  
    public void onEmpty(BoardCell boardcell){
        // These callbacks only queue the cell. Duplicates are not removed, so a cell queued twice
        // is handled twice in the same frame.
        _listEmpty.Add(boardcell);
    }
    public void onDropComplete(BoardCell boardcell){
        _listDropComplete.Add(boardcell);
    }
    public void onSwapComplete(BoardCell boardcell){
        _listSwapComplete.Add(boardcell);
    }

    /// <summary>
    /// Every pop is counted in the game state. The tile under the block is popped only if the block
    /// affects tiles and both the cell and the tile exist.
    /// </summary>
    public void OnPop(BoardCell boardcell_, BlockBase block_)
    {
        DorteRia.SingletonForGameObject<GameState>.Instance.CollectBlock(block_);
        if (block_.IsPopAffactTile() && boardcell_ != null && boardcell_.tile != null)
        {
            boardcell_.tile.SetPop();
        }
        
        if(block_.type == E_Blocktype.BUBBLE)
        {
            isBubblePopped = true;
        }
        // jackintheboxRemain drops by one on every call. The block is added to _listPoppedJIB only
        // once, checked with IndexOf.
        if(block_.type == E_Blocktype.JACKINTHEBOX)
        {
            DorteRia.SingletonForGameObject<GameState>.Instance.jackintheboxRemain -= 1;
            if(_listPoppedJIB.IndexOf((block_ as JackInTheBoxBlock)) == -1)
            {
                _listPoppedJIB.Add(block_ as JackInTheBoxBlock);
            }
        }
    }

    /// <summary>
    /// Only the orthogonal neighbours are affected, because listNearBoardCell holds left, right,
    /// below and above.
    /// </summary>
    public void OnAffectNear(BoardCell boardcell_)
    {
        foreach (BoardCell boardcell in boardcell_.listNearBoardCell)
        {
            if (boardcell.block != null)
                boardcell.block.SetAffectedByNear();
        }
    }

    /// <summary>
    /// Same neighbour set as OnAffectNear, but the blocks get the skill-pop notice instead.
    /// </summary>
    public void OnPoppedBySkill(BoardCell boardcell_)
    {
        foreach (BoardCell boardcell in boardcell_.listNearBoardCell)
        {
            if (boardcell.block != null)
                boardcell.block.SetAffectedByPoppedBySkill();
        }
    }
    /// <summary>
    /// Turns a popped special block into a queued skill at its cell. BOMB and BIGBONUSBOMB use the
    /// same call, BONUSBOMB is queued without the carpet flag, and any other type queues nothing.
    /// </summary>
    public void OnSpecialPop(BoardCell boardcell_, SpecialBlockBase block_)
    {
        switch(block_.type)
        {
            case E_Blocktype.HORIZONTAL:
                DorteRia.Singleton<GameSkillManager>.Instance.AddHorizontalRemoveSkill(this, boardcell_, false, boardcell_.IsCarpetSourceable(), 0, 0, false, false, false);
                break;
            case E_Blocktype.VERTICAL:
                DorteRia.Singleton<GameSkillManager>.Instance.AddVerticalRemoveSkill(this, boardcell_, false, boardcell_.IsCarpetSourceable(), 0, 0, false, false, false);
                break;
            case E_Blocktype.BOMB:
                DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill2(this, boardcell_, boardcell_.IsCarpetSourceable());
                break;
            case E_Blocktype.RAINBOW:
                DorteRia.Singleton<GameSkillManager>.Instance.AddRainbowSkill(this, boardcell_, block_ as RainbowBlock, boardcell_.IsCarpetSourceable());
                break;
            case E_Blocktype.BOOMERANG:
                DorteRia.Singleton<GameSkillManager>.Instance.AddNormalPlaneSkill(this, boardcell_, boardcell_.IsCarpetSourceable(), false);
                break;
            case E_Blocktype.BONUSBOMB:
                DorteRia.Singleton<GameSkillManager>.Instance.AddBonusBombSkill(this, boardcell_);
                break;
            case E_Blocktype.BIGBONUSBOMB:
                DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill2(this, boardcell_, boardcell_.IsCarpetSourceable());
                break;
        }
    }
    public void OnTileLayeredRemoved(BoardCell boardcell_, TileLayeredBase tilelayered_)
    {
    }

    /// <summary>
    /// Layered block removals count toward collection in the game state.
    /// </summary>
    public void OnBlockLayeredRemoved(BoardCell boardcell_, BlockLayeredBase blocklayered_)
    {
        DorteRia.SingletonForGameObject<GameState>.Instance.CollectBlockLayered(blocklayered_);
    }

    /// <summary>
    /// A payload that is not a GoldBar becomes null through the as cast before it reaches
    /// CollectMission.
    /// </summary>
    public void OnMissionCollected(BoardCell boardcell_, object goldbar_)
    {
        DorteRia.SingletonForGameObject<GameState>.Instance.CollectMission(goldbar_ as GoldBar);
    }

    /// <summary>
    /// Pops every bonus and big bonus bomb on the board and returns true if at least one was found.
    /// </summary>
    public bool CheckAndPopBonusBomb()
    {
        BoardCell boardcell;
        bool result = false;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null && boardcell.block != null)
                {
                    if(boardcell.block.type == E_Blocktype.BONUSBOMB || boardcell.block.type == E_Blocktype.BIGBONUSBOMB)
                    {
                        boardcell.block.SetPopByEngine();
                        result = true;
                    }
                }

            }
        }
        return result;
    }

    /// <summary>
    /// Like the other scans below, this one visits rows from 0 upward and, within a row, columns
    /// from left to right, so results follow that order.
    /// </summary>
    public List<TileBase> GetTilesByType(E_Tiletype type_)
    {
        List<TileBase> result = new List<TileBase>();
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null && boardcell.tile != null && boardcell.tile.type == type_)
                {
                    result.Add(boardcell.tile);
                }
            }
        }
        return result;
    }

    public List<TileLayeredBase> GetTileLayeredByType(E_TileLayeredType type_)
    {
        List<TileLayeredBase> result = new List<TileLayeredBase>();
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                // Only tiles that carry a layer are checked, and the layer's type is what gets
                // matched.
                if (boardcell != null && boardcell.tile != null && boardcell.tile.IsLayered() && boardcell.tile.layered.type == type_)
                {
                    result.Add(boardcell.tile.layered);
                }
            }
        }
        return result;
    }

    public List<BlockBase> GetBlocksByType(E_Blocktype type_)
    {
        List<BlockBase> result = new List<BlockBase>();
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null && boardcell.block != null && boardcell.block.type == type_)
                {
                    result.Add(boardcell.block);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Groups normal blocks by color and returns the largest group. Example: counts 5, 7 and 7
    /// return one of the two 7-block groups.
    /// </summary>
    public List<BlockBase> GetNumerousColoredNormalBlocks()
    {
        Dictionary<int, List<BlockBase>> indexdic = new Dictionary<int, List<BlockBase>>();
        BoardCell boardcell;
        List<BlockBase> list;
        // normalBlock 객체들 dictionary에 분류 및 수집
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null && boardcell.block != null && boardcell.block is NormalBlock)
                {
                    if(indexdic.TryGetValue(boardcell.block.color, out list) == false)
                    {
                        list = new List<BlockBase>();
                        indexdic.Add(boardcell.block.color, list);
                    }
                    list.Add(boardcell.block);
                }
            }
        }
      
        // 가장 많은 normalBlock 리스트를 반환
        int maxcount = 0;
        // If there are no normal blocks, an empty list is returned.
        list = new List<BlockBase>();
        foreach(List<BlockBase> templist in indexdic.Values)
        {
            // Because the test is >=, a tie goes to the group enumerated last among the dictionary
            // values.
            if(templist.Count >= maxcount)
            {
                list = templist;
                maxcount = templist.Count;
            }
        }

        return list;
    }

    /// <summary>
    /// Keeps any block whose IsMatchable is true, whatever its class.
    /// </summary>
    public List<BlockBase> GetNormalBlocksMatchable()
    {
        List<BlockBase> result = new List<BlockBase>();
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null && boardcell.block != null && boardcell.block.IsMatchable() == true)
                {
                    result.Add(boardcell.block);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Keeps only NormalBlock instances that have no layer on them.
    /// </summary>
    public List<BlockBase> GetNormalBlocksWithNoObstacle()
    {
        List<BlockBase> result = new List<BlockBase>();
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null && boardcell.block != null && boardcell.block is NormalBlock && boardcell.block.IsLayered() == false)
                {
                    result.Add(boardcell.block);
                }
            }
        }
        return result;
    }
    
    public List<BlockBase> GetSpecialBlocks()
    {
        List<BlockBase> result = new List<BlockBase>();
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null && boardcell.block != null && boardcell.block is SpecialBlockBase)
                {
                    result.Add(boardcell.block);
                }
            }
        }
        return result;
    }

    public List<BlockBase> GetBlocksByColor(int color_)
    {
        List<BlockBase> result = new List<BlockBase>();
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null && boardcell.block != null && boardcell.block.color == color_)
                {
                    result.Add(boardcell.block);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Sorts cells by the integer value of hommingPriority, in ascending order.
    /// </summary>
    public class HomingTargetComp : IComparer<BoardCell>
    {
        public int Compare(BoardCell x, BoardCell y)
        {
            int x1 = (int)x.hommingPriority;
            int x2 = (int)y.hommingPriority;
            if (x1 < x2)
                return -1;
            else if (x1 > x2)
                return 1;
            return 0;
        }
    }

    /// <summary>
    /// Candidates are used cells that hold a BRINGDOWN block or are poppable, that are not already
    /// targeted, and whose refreshed priority is not NONE. With no candidates it returns null.
    /// </summary>
    public BoardCell GetHommingTarget(bool isJamed = false)
    {
        List<BoardCell> list = new List<BoardCell>();
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                BoardCell boardcell = getBoardCellByPos(c, r);
                if (boardcell == null || boardcell.isUsing == false)
                    continue;
                
                if ((boardcell.block == null || boardcell.block.type != E_Blocktype.BRINGDOWN) && !boardcell.IsPoppable())
                    continue;

                if (boardcell.isTargetingByHomming)
                    continue;

                boardcell.RefreshHommingPrioirty(isJamed);
                if (boardcell.hommingPriority != E_HommingPriority.NONE)
                {
                    list.Add(boardcell);
                }
               
            }
        }
        if (list.Count == 0)
        {
            return null;
        }

        // Shuffling first makes the pick among cells of equal priority random. The unstable sort
        // does not keep any fixed order among them either.
        DorteRia.Utility.ShuffleList<BoardCell>(list);
        list.Sort(new HomingTargetComp());
        return GetCheckSecondaryCondition(list);
    }

    /// <summary>
    /// Walks the sorted list in runs of equal priority, lowest value first, and returns the first
    /// cell that a run's check accepts. The caller must pass a non-empty list.
    /// </summary>
    private BoardCell GetCheckSecondaryCondition(List<BoardCell> sortedslit)
    {
        E_HommingPriority curpriority = sortedslit[0].hommingPriority;
        List<BoardCell> secondarylist = new List<BoardCell>();
        BoardCell result;
        for (int i = 0, icount = sortedslit.Count; i < icount; ++i)
        {
            if (sortedslit[i].hommingPriority == curpriority)
            {
                secondarylist.Add(sortedslit[i]);
            }
            else
            {
                // When a run ends with no pick, the search starts a new run with the current cell.
                result = CheckInSecondaryList(secondarylist, curpriority);
                if (result != null)
                {
                    return result;
                }
                secondarylist.Clear();
                secondarylist.Add(sortedslit[i]);
                curpriority = sortedslit[i].hommingPriority;
            }
        }

        return CheckInSecondaryList(secondarylist, curpriority);
    }

    /// <summary>
    /// For any priority other than 0, the first cell of the run is taken. Because of the shuffle,
    /// that is a random member of the run.
    /// </summary>
    private BoardCell CheckInSecondaryList(List<BoardCell> secondarylist, E_HommingPriority priority_)
    {
        if (secondarylist.Count == 0)
            return null;

        if (priority_ != 0)
        {
            return secondarylist[0];
        }
        // For priority 0, a cell is taken if its block is layered and untargeted. Failing that,
        // the cell one step along its drop direction is taken, which may not be in the list at
        // all. Example: for [A, B], where A is unlayered and A's drop cell has no block, B is
        // returned if B's block is layered.
        for (int i = 0, icount = secondarylist.Count; i < icount; ++i)
        {
            if (secondarylist[i].block != null && secondarylist[i].block.IsLayered() && secondarylist[i].isTargetingByHomming == false)
            {
                return secondarylist[i];
            }

            // The drop vector is added to column and row. A target off the grid gives null, and
            // that candidate is skipped.
            BoardCell dropboardcell = getBoardCellByPos(secondarylist[i].Col + secondarylist[i].v2DropDirectionVector.x, secondarylist[i].Row + secondarylist[i].v2DropDirectionVector.y);
            if (dropboardcell != null && !dropboardcell.isTargetingByHomming && dropboardcell.block != null && dropboardcell.block.IsPoppableState() && dropboardcell.block.type != E_Blocktype.BRINGDOWN)
            {
                return dropboardcell;
            }
        }

        return null;
    }

    /// <summary>
    /// Only the belt system advances here.
    /// </summary>
    public void RunSystem()
    {
        if(_sysBelt != null)
        {
            _sysBelt.Run();
        }
    }

    /// <summary>
    /// Must run before each turn's pops, so that a bubble popped this turn stops bubbles from
    /// acting in RunPreUserTurnObstacles.
    /// </summary>
    public void ResetObstacles()
    {
        isBubblePopped = false;
    }

    /// <summary>
    /// Returns true only if a bubble acted.
    /// </summary>
    public bool RunPreUserTurnObstacles()
    {
        bool result = false;
        if (!isBubblePopped)
        {
            result = RunBubble();
        }
        return result;
    }

    /// <summary>
    /// Tries the bubbles in random order with 0 as the argument, then all of them with 1, then all
    /// with 2. The first success ends the method, so at most one bubble acts per call.
    /// </summary>
    private bool RunBubble()
    {
        
        List<BlockBase> bubbleblocks = GetBlocksByType(E_Blocktype.BUBBLE);
        if(bubbleblocks.Count == 0)
        {
            return false;
        }

        DorteRia.Utility.ShuffleList<BlockBase>(bubbleblocks);
        
        BubbleBlock bubble;
        foreach (BlockBase bb in bubbleblocks)
        {
            bubble = bb as BubbleBlock;
            if(bubble.RunBubble(0) == true)
            {
                return true;
            }
        }

        foreach (BlockBase bb in bubbleblocks)
        {
            bubble = bb as BubbleBlock;
            if (bubble.RunBubble(1) == true)
            {
                return true;
            }
        }

        foreach (BlockBase bb in bubbleblocks)
        {
            bubble = bb as BubbleBlock;
            if (bubble.RunBubble(2) == true)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Runs every jack-in-the-box block, and returns true if at least one Run call did.
    /// </summary>
    public bool RunObstacle()
    {
        bool result = false;

        result = RunJackInTheBox();

        return result;
    }

    private bool RunJackInTheBox()
    {
        List<BlockBase> jiblocks = GetBlocksByType(E_Blocktype.JACKINTHEBOX);
        bool result = false;
        // Keeps looping after a success, so every box gets its Run call.
        foreach(BlockBase block in jiblocks)
        {
            if((block as JackInTheBoxBlock).Run())
            {
                result = true;
            }
        }
        return result;
    }

    /// <summary>
    /// Scans from the top row down and left to right, asking each block in a droppable state to
    /// check its drop.
    /// </summary>
    public void CheckPreDrop()
    {
        BoardCell boardcell;
        for (int r = rowCount - 1; r >= 0; --r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell.block != null && boardcell.block.IsDroppableState())
                {
                    boardcell.block.CheckDrop();
                }
            }
        }
    }

    /// <summary>
    /// Passes the flag to every cell, used or not.
    /// </summary>
    public void SetTouchEnabled(bool value_)
    {
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                if (boardcell != null)
                {
                    boardcell.SetTouchEnabled(value_);
                }
            }
        }
    }

    /// <summary>
    /// Builds the dropping grid from the cells' current state before resetting each cell with an
    /// empty token. Level data, neighbour links and systems are not set up here.
    /// </summary>
    public void TestInit()
    {
        initDroppingGrid();
        BoardCell boardcell;
        for (int r = 0; r < rowCount; ++r)
        {
            for (int c = 0; c < colCount; ++c)
            {
                boardcell = getBoardCellByPos(c, r);
                boardcell.Init(string.Empty);
            }
        }
    }

    /// <summary>
    /// Sorts cells holding a NORMAL block before all others. A cell with no block counts as not
    /// normal.
    /// </summary>
    public class SwapMatchComp : IComparer<BoardCell>
    {
        public int Compare(BoardCell x, BoardCell y)
        {
            bool xnormal = x.block != null && x.block.type == E_Blocktype.NORMAL;
            bool ynormal = y.block != null && y.block.type == E_Blocktype.NORMAL;
            if(xnormal == ynormal)
            {
                return 0;
            }
            return xnormal ? -1 : 1;
        }
    }
}
