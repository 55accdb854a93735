/*
 * Draws a pipe segment tile in the outer-effect layer. SetSkin takes the pooled Spine skin,
 * SetSkinDirection turns a compass letter into a board step and a rotation, and SetJoint then
 * looks one step back and one step ahead along that step to pick the segment shape. SetJoint reads
 * the step and boardcell, so it must follow SetSkinDirection and cell assignment, and neighbouring
 * pipes must already be placed for shapes to match.
 */
using UnityEngine;

public class PipeTile : TileBase
{
    /// <summary>
    /// Compass letter from the last SetSkinDirection call.
    /// </summary>
    private string _strDirection;
    /// <summary>
    /// One-cell step in Col and Row along the pipe's flow; zero when the letter was not recognised.
    /// </summary>
    private Vector2Int _vec2Direction;

    public PipeTile()
    {
        type = E_Tiletype.PIPE;
        _property = Properties.PIPE_TILE;
        _enumGeneralState = E_TileState.STABLE;
    }

    /// <summary>
    /// Unlike TileBase, the skin is taken off the outer-effect list, and a skin without a pool item
    /// is destroyed instead of released.
    /// </summary>
    public override void Destroy()
    {
        if (_skeletonSkin != null)
        {
            _skeletonSkin.enabled = true;
            _skeletonSkin = null;
        }

        if (_layered != null)
        {
            _layered.Destroy();
            _layered = null;
        }

        if (_goSkin != null)
        {
            DorteRia.Singleton<GameBoardDisplayManager>.Instance.RemoveOuterEffect(_goSkin);
            if (_poolItem != null)
            {
                DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
                _poolItem = null;
            }
            else
            {
                Object.Destroy(_goSkin);
            }
            _goSkin = null;
        }

        if (_goTileGlow != null)
        {
            DorteRia.Singleton<GameBoardDisplayManager>.Instance.RemoveTileObject(_goTileGlow);
            Object.Destroy(_goTileGlow);
            _goTileGlow = null;
        }

        if (_poolItemForBringdownIndicator != null)
        {
            DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance
                .ReleaseItem(_poolItemForBringdownIndicator);
            _poolItemForBringdownIndicator = null;
        }
    }

    /// <summary>
    /// Unlike TileBase, no glow copy is made here, so PlayGlow finds no glow skeleton and returns.
    /// </summary>
    public override void SetSkin()
    {
        _poolItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem(GetSkinName());
        _goSkin = _poolItem.GetItem();
        _skeletonSkin = _goSkin.GetComponent<Spine.Unity.SkeletonAnimation>();
        DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goSkin);
    }

    public void SetSkinDirection(string direction)
    {
        _strDirection = direction;
        // Reset first so an unrecognised letter leaves a zero step; the rotation is then left as
        // it was.
        _vec2Direction = default(Vector2Int);

        switch (_strDirection)
        {
            // The art faces S at 0 degrees; N, W and E turn it 180, 270 and 90 degrees about z.
            case "S":
                _vec2Direction = new Vector2Int(0, -1);
                _goSkin.transform.localRotation = Quaternion.AngleAxis(0, Vector3.forward);
                break;
            case "N":
                _vec2Direction = new Vector2Int(0, 1);
                _goSkin.transform.localRotation = Quaternion.AngleAxis(180, Vector3.forward);
                break;
            case "W":
                _vec2Direction = new Vector2Int(-1, 0);
                _goSkin.transform.localRotation = Quaternion.AngleAxis(270, Vector3.forward);
                break;
            case "E":
                _vec2Direction = new Vector2Int(1, 0);
                _goSkin.transform.localRotation = Quaternion.AngleAxis(90, Vector3.forward);
                break;
        }
    }

    /// <summary>
    /// Upstream is position minus the step, downstream plus: flowing S (0,-1) from Col 3 Row 5
    /// checks (3,6) and (3,4). A neighbour counts only if it exists, shares this cell's
    /// dropDirection and holds a pipe tile.
    /// </summary>
    public void SetJoint()
    {
        bool upPipe = false;

        BoardCell upPipeCell = boardcell._board
            .getBoardCellByPos(boardcell.Col - _vec2Direction.x, boardcell.Row - _vec2Direction.y);
        if (upPipeCell != null
            && upPipeCell.dropDirection == boardcell.dropDirection
            && upPipeCell.tile != null
            && upPipeCell.tile.type == E_Tiletype.PIPE)
        {
            upPipe = true;
        }

        bool downPipe = false;

        BoardCell downPipeCell = boardcell._board
            .getBoardCellByPos(boardcell.Col + _vec2Direction.x, boardcell.Row + _vec2Direction.y);
        if (downPipeCell != null
            && downPipeCell.dropDirection == boardcell.dropDirection
            && downPipeCell.tile != null
            && downPipeCell.tile.type == E_Tiletype.PIPE)
        {
            downPipe = true;
        }

        _skeletonSkin.enabled = true;
        // No neighbours gives PIPE_1, both gives PIPE_JOINT, only upstream gives PIPE_DOWN, only
        // downstream gives PIPE_UP.
        if (!upPipe && !downPipe)
        {
            _skeletonSkin.AnimationState.SetAnimation(0, "PIPE_1", true);
        }
        else if (upPipe && downPipe)
        {
            _skeletonSkin.AnimationState.SetAnimation(0, "PIPE_JOINT", true);
        }
        else if (upPipe)
        {
            _skeletonSkin.AnimationState.SetAnimation(0, "PIPE_DOWN", true);
        }
        else
        {
            _skeletonSkin.AnimationState.SetAnimation(0, "PIPE_UP", true);
        }

        // With static idle the chosen pose is rendered once and the skeleton disabled, so the
        // segment stays frozen.
        if (_property.isStaticIdle)
        {
            _skeletonSkin.Update(Time.fixedDeltaTime);
            _skeletonSkin.LateUpdate();
            _skeletonSkin.enabled = false;
        }
    }
}
