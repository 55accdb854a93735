/*
 * Models a big block that covers a two-by-two group of board cells and takes several hits before
 * it breaks. SetAdditionalData runs at most once, after the block is placed in its anchor cell. It
 * gathers the four cells, terminates any blocks already in the other three and attaches itself to
 * each. Every hit lowers health, and the idle and pop animations are chosen by the current health
 * value. The hit that finds health at 1 starts popping, and SetPoppingStateComplete then detaches
 * the block from all four cells and marks it for disposal.
 */
using System.Collections.Generic;
using UnityEngine;

public class BigPlateBlock : BlockBase
{
    /// <summary>
    /// Cells covered by the block, in the order SetAdditionalData visits them, so the first entry
    /// is the cell at the anchor's own column and row. The list is cleared when popping completes.
    /// </summary>
    private List<BoardCell> _listBoardCell;
    /// <summary>
    /// Makes SetAdditionalData gather and attach the cells no more than once.
    /// </summary>
    private bool _bInited;

    public BigPlateBlock()
    {
        type = E_Blocktype.BIGPLATE;
        _property = Properties.BIGPLATE_BLOCK;

        _enumGeneralState = E_BlockState.STABLE;
        _enumMovingState = E_BlockMovingState.IDLE;

        // Starting health; SetParam replaces it with the level parameter or the property default.
        health = 7;
    }

    public override void SetParam(GameBoardObjectParameter param_)
    {
        if (param_ == null)
        {
            return;
        }

        // A parameter of -1 means unset, so the property default is used instead; e.g. L = 3 gives
        // health 3, while L = -1 gives default_level.
        health = param_.L == -1 ? this._property.default_level : param_.L;
        color = param_.C == -1 ? this._property.default_color : param_.C;
        direction = param_.D == -1 ? this._property.default_direction : param_.D;
        distance = param_.S == -1 ? this._property.default_distance : param_.S;
    }

    public override void SetPop(bool affectnear_, bool byskill_ = false)
    {
        // A block with no health left ignores further hits.
        if (health <= 0)
        {
            return;
        }

        PlayPopAnimation();

        // On the final hit health is not decremented; popping starts instead. E.g. starting from
        // 7, six hits bring health to 1 and the seventh pops the block.
        if (health == 1)
        {
            PlayPopSound();
            SetPoppingState();
        }
        else
        {
            health--;

            // NOTE
            // pop 했을 때는 이펙트만 뿜어주자... 
            // 이게 가운데 타일이기 때문에...
            if (_listBoardCell[0] != null)
            {
                // The hit is reported to the board through the first covered cell only, not once
                // per covered cell.
                boardcell._board.OnPop(_listBoardCell[0], this);
            }
        }
    }

    protected override void SetPoppingStateComplete()
    {
        // Each covered cell releases the block and is reported empty to its board.
        for (int i = 0; i < _listBoardCell.Count; ++i)
        {
            _listBoardCell[i].DetachBlock();
            _listBoardCell[i]._board.onEmpty(_listBoardCell[i]);
        }

        _listBoardCell.Clear();

        SetReadyToDispose();
    }

    public override void SetAdditionalData()
    {
        // The anchor cell must already be assigned; a call made before that, or a second call,
        // does nothing.
        if (boardcell == null || _bInited)
        {
            return;
        }

        _bInited = true;

        Board board = boardcell._board;

        // 애초에 가운데 위치로 초기화가 된다고 가정...

        _listBoardCell = new List<BoardCell>();

        int col = boardcell.Col;
        int row = boardcell.Row;

        // Walks columns col and col + 1 and rows row and row - 1, giving four cells; e.g. an
        // anchor at (3, 5) covers (3, 5), (3, 4), (4, 5), (4, 4) in that order.
        for (int i = col; i < col + 2; ++i)
        {
            for (int j = row; j > row - 2; --j)
            {
                BoardCell cell = board.getBoardCellByPos(i, j);

                _listBoardCell.Add(cell);

                // The anchor already holds this block, so it is listed but is neither terminated
                // nor reattached.
                if (cell == boardcell)
                {
                    continue;
                }

                if (cell.block != null)
                {
                    // NOTE
                    // 잡혀있는 블럭들도 다 터지도록 처리...
                    cell.block.SetTerminate(false);
                }

                cell.AttachBlock(this);
            }
        }

        // Offsets the drawn position by half a cell in x and minus half a cell in y from the
        // anchor, matching the columns and rows walked above.
        x = boardcell.displayX + GameEngineConfig.BOARDCELL_WIDTH / 2f;
        y = boardcell.displayY - GameEngineConfig.BOARDCELL_HEIGHT / 2f;
    }

    protected override string GetPopAnimationName()
    {
        // Animation names carry the current health as a suffix, so each damage level has its own
        // art; e.g. health 4 gives the pop name followed by "_4".
        return _property.animation_pop + "_" + health;
    }

    protected override string GetPopAnimationNameFroSpine()
    {
        return _property.animation_prefix + _property.animation_pop + "_" + health;
    }

    protected override string GetIdleAnimationName()
    {
        return _property.animation_idle + "_" + health;
    }

    protected override string GetIdleAnimationForSpine()
    {
        return _property.animation_prefix + _property.animation_idle + "_" + health;
    }

    public override bool IsKnockBackable()
    {
        return false;
    }
}
