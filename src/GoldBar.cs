/*
 * Covers a rectangle of board cells with a hidden gold bar that is collected once no covered cell
 * still holds a layered tile or a jack-in-the-box. SetData marks the cells, subscribes to their
 * cover-removed and jack-in-the-box-removed events, and shows a pooled skin. Each event rechecks
 * the whole area. When the area is clear, Clear dispatches MISSION_COLLECTED from the pivot cell,
 * returns the skin and pops any poppable blocks. Destroy unsubscribes from the cells.
 */
using DorteRia;
using UnityEngine;
using System.Collections.Generic;
using JetBrains.Annotations;
using Spine.Unity;

public class GoldBar
{
    public E_MissionType type;
    public int color;
    public float rotation;
    /// <summary>
    /// Set when any cell in the area is unused, or has a tile that is not layered, or stays covered
    /// after an event.
    /// </summary>
    public bool isPartiallyAppered;
    public bool isSingleSize;
    public float scale = 1.0f;
    
    GoldBarProperty _property;

    BoardCell                   _pivot;
    List<BoardCell>             _listBoardCells;
    Board                       _board;

    PoolItemContainer           _poolItem;
    GameObject                  _goSkin;
    SkeletonAnimation           _skeletonSkin;

    /// <summary>
    /// Set by Clear so that later events, whose listeners remain until Destroy, cannot collect the
    /// bar twice.
    /// </summary>
    bool                        _bReleased;

    Vector2Int _v2Size;

    public GoldBar()
    {
        _listBoardCells = new List<BoardCell>();

        type = E_MissionType.GOLDBAR;
        _property = new GoldBarProperty();
    }

    public void Destroy()
    {
        if (_poolItem != null)
        {
            SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }
        
        foreach (var boardcell in _listBoardCells)
        {
            boardcell.RemoveEventListener(E_BoardCellEvent.TILELAYERED_REMOVED, OnCoverRemoved);
            boardcell.RemoveEventListener(E_BoardCellEvent.JACKINTHEBOX_REMOVED, OnJackInTheBoxRemoved);

            boardcell.goldBar = null;
        }

        _listBoardCells.Clear();
        _listBoardCells = null;
    }

    public string GetSkinName()
    {
        return _property.skinnamebase;
    }

    public Vector2Int GetSize()
    {
        return _v2Size;
    }

    /// <summary>
    /// The pivot "x.y" is flipped like the board rows. The area extends to higher x and lower board
    /// y. A pivot (2,5) of size 2x3 covers x 2..3 and y 5, 4, 3.
    /// </summary>
    public void SetData(Board board_, string pivottoken_, int sizex_, int sizey_)
    {
        _v2Size = new Vector2Int(sizex_, sizey_);

        string             anitoken          = string.Empty;
        _board                = board_;

        var informations = pivottoken_.Split('.');
        int pivotx           = int.Parse(informations[0]);
        int pivoty           = _board.rowCount - int.Parse(informations[1]) - 1;

        _pivot                = _board.getBoardCellByPos(pivotx, pivoty);


        int endx = 0;
        int endy = 0;
        var x    = _pivot.displayX;
        var y    = _pivot.displayY;
        rotation = 0;

        anitoken = sizex_ + "X" + sizey_;
        
        endx = pivotx + sizex_;
        endy = pivoty - sizey_;
        
        // Centres the skin over the area: each extra cell adds half a cell, so size 2 shifts by
        // one half.
        x += ((GameEngineConfig.BOARDCELL_HEIGHT / 2.0f) * (sizex_ - 1));
        y -= ((GameEngineConfig.BOARDCELL_HEIGHT / 2.0f) * (sizey_ - 1));

        isPartiallyAppered = false;
        
        for (var cx = pivotx; cx < endx; cx++ )
        {
            for (var cy = pivoty; cy > endy; cy--)
            {
                var boardcell = _board.getBoardCellByPos(cx, cy);
                
                if (boardcell.isUsing)
                {
                    _listBoardCells.Add(boardcell);
                    
                    boardcell.AddEventListner(E_BoardCellEvent.TILELAYERED_REMOVED, OnCoverRemoved);
                    boardcell.AddEventListner(E_BoardCellEvent.JACKINTHEBOX_REMOVED, OnJackInTheBoxRemoved);
                    
                    if (boardcell.tile != null && boardcell.tile.IsLayered() == false)
                    {
                        isPartiallyAppered = true;
                    }
                }
                else
                {
                    isPartiallyAppered = true;
                }
                
                // Every cell in the rectangle points back to this bar, but only used cells get
                // listeners.
                boardcell.goldBar = this;
            }
        }

        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("HIDDEN");
        _goSkin   = _poolItem.GetItem();
        Singleton<GameBoardDisplayManager>.Instance.AddTileObject(_goSkin);
        _skeletonSkin = _goSkin.GetComponent<SkeletonAnimation>();
        // The animation name carries the size, e.g. "HIDDENIDLE_2X3", and does not loop.
        _skeletonSkin.AnimationState.SetAnimation(0, "HIDDENIDLE_" + anitoken, false);
        _goSkin.transform.localPosition = new Vector3(x, y, -300);
        
        if (sizex_ == 1 && sizey_ == 1)
        {
            isSingleSize = true;
        }
    }

    /// <summary>
    /// Collects only when every covered cell is free of layered tiles and jack-in-the-box blocks;
    /// otherwise the bar counts as partly shown.
    /// </summary>
    void OnCoverRemoved(BoardCell boardcell, object data)
    {
        if (_bReleased)
        {
            return;
        }

        bool isAllCellClear = true;
        
        foreach (var cell in _listBoardCells)
        {
            if ((cell.tile != null && cell.tile.IsLayered()) || (cell.block != null && cell.block.type == E_Blocktype.JACKINTHEBOX))
            {
                isAllCellClear = false;
                break;
            }
        }
        
        if (isAllCellClear)
        {
            Clear();
        }
        else
        {
            isPartiallyAppered = true;
        }
    }

    /// <summary>
    /// Runs the same area check as OnCoverRemoved.
    /// </summary>
    void OnJackInTheBoxRemoved(BoardCell boardcell, object data)
    {
        if (_bReleased)
        {
            return;
        }

        bool isAllCellClear = true;
        
        foreach (var cell in _listBoardCells)
        {
            if ((cell.tile != null && cell.tile.IsLayered()) || (cell.block != null && cell.block.type == E_Blocktype.JACKINTHEBOX))
            {
                isAllCellClear = false;
                break;
            }
        }
        
        if (isAllCellClear)
        {
            Clear();
        }
        else
        {
            isPartiallyAppered = true;
        }
    }

    void Clear()
    {
        // Set before dispatching, so any handler that raises more cell events returns early.
        _bReleased = true;
        
        _pivot.DispatchEvent(E_BoardCellEvent.MISSION_COLLECTED ,this);
        
        
        if (_poolItem != null)
        {
            SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }

        foreach (var boardcell in _listBoardCells)
        {
            if (boardcell.IsPoppable())
            {
                boardcell.block.SetPopByETC();
            }
            
            boardcell.goldBar = null;
        }
    }

    public Vector3 GetWorldPosition()
    {
        return _goSkin.transform.position;
    }
}
