/*
 * Lays a conveyor belt along a path of board cells, draws a straight or corner skin on each cell,
 * and on each Run moves every block one cell forward along the path. SetData must run before Run.
 * It reads the start cell and the step letters, builds the ordered cell list, and decides whether
 * the path closes on itself. On a closed belt the last cell's block wraps into the first cell. On
 * an open belt that block first jumps to a warp point just outside the start cell and slides in
 * from there.
 */
using System;
using System.Collections.Generic;
using DorteRia;
using UnityEngine;

public class Belt
{
    Board _board;
    List<BoardCell> _listBoardCells;
    /// <summary>
    /// True when the path ends on its start cell; set in SetData and read by Run to skip the
    /// warp-in on looping belts.
    /// </summary>
    bool _bClosedBelt;

    /// <summary>
    /// Display position one cell outside the start of an open belt, where the wrapped block is
    /// placed before it moves into the first cell.
    /// </summary>
    Vector2 _v2OpenBeltWarpPosition;

    List<GameObject> _listGoSkins;
   
    static Dictionary<String, int> aho;

    public Belt()
    {
        _listBoardCells = new List<BoardCell>();
        _listGoSkins = new List<GameObject>();
    }

    public void Destroy()
    {
        foreach (var skin in _listGoSkins)
        {
            GameObject.Destroy(skin);
        }
        
        _listGoSkins.Clear();
        _listGoSkins = null;
        
        _listBoardCells.Clear();
        _listBoardCells = null;

        _board = null;
    }

    /// <summary>
    /// Expects "x.y:PATH", with one letter L, R, U or D per step in PATH. The row is flipped, so
    /// with rowCount 9 an input row of 0 becomes board y 8. The cell list gets the start cell plus
    /// one cell per letter.
    /// </summary>
    public void SetData(Board board_, string beltdata_)
    {
        _board = board_;

        string[] beltinformations = beltdata_.Split(':');
        string[] positioninformation = beltinformations[0].Split('.');

        Vector2Int v2Position = new Vector2Int();
        v2Position.x = int.Parse(positioninformation[0]);
        v2Position.y = _board.rowCount - int.Parse(positioninformation[1]) - 1;

        BoardCell firstboardcell = _board.getBoardCellByPos(v2Position.x, v2Position.y);
        _listBoardCells.Add(firstboardcell);

        char[] beltpath = beltinformations[1].ToCharArray();
        var previoustoken = string.Empty;
        var currenttoken = string.Empty;

        var previousboardcell = firstboardcell;
        
        //방향성을 체크해서 스프라이트와 회전축을 지정해줍니다.
        for (int i = 0, count=beltpath.Length; i < count; i++)
        {
            currenttoken = Convert.ToString(beltpath[i]);

            // The start cell has no incoming direction, so it is treated as running straight in
            // the first step's direction and gets a body skin.
            if (previoustoken == string.Empty)
            {
                previoustoken = currenttoken;
            }
            
            // The skin goes on the cell being left, shaped by the direction it was entered from
            // and the direction it is left by.
            SetBeltSkin(previousboardcell, previoustoken, currenttoken);
            
            //다음 이동할 셀을 찾기위한 좌표계 산출
            switch (currenttoken)
            {
                case "L" : --v2Position.x; break;
                case "R" : ++v2Position.x; break;
                // Rows were flipped, so U raises y and D lowers it.
                case "U" : ++v2Position.y; break; 
                case "D" : --v2Position.y; break;
            }
            
            var cellboardcell = _board.getBoardCellByPos(v2Position.x, v2Position.y);
            _listBoardCells.Add(cellboardcell);
            
            previoustoken = currenttoken;
            previousboardcell = cellboardcell;
        }

        //폐곡선인지 체크 - 폐곡선이라면 시작점과 끝점이 일치하므로 첫번째 루프에서 두개의 스킨이 생성되고 이중 하나를 꺼줍니다. 
        if (_listBoardCells[0] == _listBoardCells[_listBoardCells.Count - 1]) 
        {
            _bClosedBelt = true;
            
            // The start cell gets its real shape from the last step turning into the first step,
            // and the duplicate end entry is dropped. A closed path "RDLU" therefore keeps four
            // cells.
            SetBeltSkin(_listBoardCells[0], previoustoken, Convert.ToString(beltpath[0]));
            _listBoardCells.RemoveAt(_listBoardCells.Count - 1);

            _listGoSkins[0].SetActive(false);
        }
        //폐곡선이 아니라면 포탈을 만들어 줍니다.    
        else
        {
            _bClosedBelt = false;
            
            // An open end has no next step, so the last cell continues straight in its final
            // direction.
            SetBeltSkin(_listBoardCells[_listBoardCells.Count-1], previoustoken, previoustoken);
            SetOpenBeltWarpPosition(_listBoardCells[0], previoustoken);
        }
    }

    /// <summary>
    /// Offsets one cell from the given cell against the direction. For "L" the point lies one cell
    /// width to the right, so a block placed there moves left into the cell.
    /// </summary>
    void SetOpenBeltWarpPosition(BoardCell boardcell_, string dirtoken_)
    {
        _v2OpenBeltWarpPosition = new Vector2(boardcell_.displayX, boardcell_.displayY);

        switch (dirtoken_)
        {
            case "L" : _v2OpenBeltWarpPosition.x += GameEngineConfig.BOARDCELL_WIDTH; break;
            case "R" : _v2OpenBeltWarpPosition.x -= GameEngineConfig.BOARDCELL_WIDTH; break;
            case "U" : _v2OpenBeltWarpPosition.y -= GameEngineConfig.BOARDCELL_HEIGHT; break; 
            case "D" : _v2OpenBeltWarpPosition.y += GameEngineConfig.BOARDCELL_HEIGHT; break;
        }
    }

    void SetBeltSkin(BoardCell boardcell_, string previoustoken_, string currenttoken_)
    {
        if(boardcell_ == null)
        {
            return;
        }

        var anitoken = previoustoken_ == currenttoken_ ? "BELT_BODY" : "BELT_CORNER";
        var zrotation = 0f;

        // Degrees about Z. For example "RU", moving right and then turning up, rotates the corner
        // by -90. Pairs not listed keep 0.
        switch (previoustoken_ + currenttoken_)
        {
            case "LL" : zrotation = -180; break;
            case "RR" : zrotation = 0; break;
            case "UU" : zrotation = 90; break;
            case "DD" : zrotation = -90; break;
            case "RU" : case "DL" : zrotation = -90; break;
            case "LU" : case "DR" : zrotation = -180; break;
            case "RD" : case "UL" : zrotation = 0; break;
            case "LD" : case "UR" : zrotation = 90; break;
        }

        var skin = GameObject.Instantiate<GameObject>(SingletonForGameObject<ResourceManager>.Instance.GetByStr(anitoken));
        skin.transform.localPosition = new Vector3(boardcell_.displayX,boardcell_.displayY, -1);

        Singleton<GameBoardDisplayManager>.Instance.AddTileObject(skin);
        
        _listGoSkins.Add(skin);
        
        skin.transform.Rotate(Vector3.forward * zrotation);
    }

    /// <summary>
    /// All blocks are taken off their cells first, so the second pass never attaches into an
    /// occupied cell. listBlocks keeps the cell list's indexes, with null for empty cells.
    /// </summary>
    public void Run()
    {
        List<BlockBase> listBlocks = new List<BlockBase>();

        for (int i=0, count = _listBoardCells.Count; i < count; i++)
        {
            listBlocks.Add(_listBoardCells[i].block);
            
            if (listBlocks[i] != null)
            {
                // blockbase를 가진채료ㅗ 모든 cell의 connection이 끊어지면서 blockbase가 사라짐
                _listBoardCells[i].DetachBlock();

                // boardcell의 블럭을 null로 만들어 empty를 가능하도록 함.
                listBlocks[i].DetachFromBoardCell();
            }
        }

        for (int i = 0, count = _listBoardCells.Count; i < count; i++)
        {
            // Each cell takes its predecessor's block, and cell 0 takes the last one. With 4
            // cells, cell 0 gets index 3.
            var warppingcellindex = i == 0 ? listBlocks.Count - 1 : i - 1;
            var block = listBlocks[warppingcellindex];

            if (block != null)
            {
                // Only an open belt warps. Its block jumps to the warp point and
                // PlayAlphaScale(0,0,false) runs before it moves in.
                if (i == 0 && !_bClosedBelt)
                {
                    block.x = _v2OpenBeltWarpPosition.x;
                    block.y = _v2OpenBeltWarpPosition.y;

                    block.PlayAlphaScale(0,0,false);
                }
                
                _listBoardCells[i].AttachBlock(block);
                block.AssignBoardCell(_listBoardCells[i]);

                block.SetMoveToMyBoardCellPosition(GameEngineConfig.BELT_VELOCITY);
            }
            else
            {
                // A cell whose predecessor held no block is reported to its board as empty.
                _listBoardCells[i]._board.onEmpty(_listBoardCells[i]);
            }
        }
    }
}
