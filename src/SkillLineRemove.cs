/*
 * Moves a point from the origin cell's display position in one of four directions and acts on each
 * board cell it enters. On each cell it makes the tile glow, pops a poppable block or a tile with
 * no block, and may lay carpet. SetSkill must run before Ignite. UpdateMe then moves the point
 * each frame after the delay, until it leaves the board or meets an unlayered shield.
 */
using UnityEngine;


public class SkillLineRemove : GameSkillBase {

    private E_SkillLDirection _enumDirection;
    private float _fX;
    private float _fY;
    private float _fSpeed;
    private BoardCell _origin;
    public Vector2 v2Direction;
    private BoardCell _bcPrevTarget;
    public bool IsCarpet;
    private bool _bIgnoreShield;
    private bool _bIgnoreOrigin;
    private float _fDelay;
    private bool _bScissor;


    public SkillLineRemove(Board board_) : base(board_) {

    }

    public void SetSkill(BoardCell origin_, E_SkillLDirection dir_, bool iscarpet, float delay, bool ignoreOrigin_, bool ignoreShield_, float speed_, bool isscissor) {

        const bool t = true;

        _enumDirection = dir_;

        _fX = origin_.displayX;
        _fY = origin_.displayY;

        if (speed_ != 0) {
            _fSpeed = speed_;
        }
        else {
            _fSpeed = GameSkillConfig.SKILL_LINE_REMOVE_SPEED;
        }

        _origin = origin_;

        // && binds tighter than ||, so the block null check guards only the carpeted-pop test.
        IsCarpet = origin_.IsCarpetSourceable() || iscarpet || origin_.block != null && origin_.block.IsPopBySomthingCarpeted == t ? true : false;

        _bIgnoreOrigin = ignoreOrigin_;
        _bIgnoreShield = ignoreShield_;

        switch (_enumDirection) {
            case E_SkillLDirection.NORTH:
                v2Direction = new Vector2(0, 1);
                break;
            case E_SkillLDirection.SOUTH:
                v2Direction = new Vector2(0, -1);
                break;
            case E_SkillLDirection.WEST:
                v2Direction = new Vector2(-1, 0);
                break;

            case E_SkillLDirection.EAST:

                v2Direction = new Vector2(1, 0);
                break;
        }

        v2Direction.Normalize();

        _fDelay = delay;

        _bScissor = isscissor;
    }

    public override void Destroy() {

    }

    public override void Ignite() {
        isIgnited = true;
    }

    public override void UpdateMe(float delta_) {

        if (!isIgnited)
            return;

        if (isDone) {
            return;
        }

        if (_fDelay > 0) {
            _fDelay -= delta_;
            return;
        }

        // Movement is in display pixels. With a speed of 1000 and a 0.016 s frame the point moves
        // 16 pixels, so it usually stays inside one cell for several frames.
        _fX += v2Direction.x * _fSpeed * delta_;
        _fY += v2Direction.y * _fSpeed * delta_;

        BoardCell target = _board.getBoardCellByPixel(_fX, _fY);
        if (target == null) {
            isDone = true;
            return;
        }

        // Each cell is handled only once, on the first frame the point is inside it.
        if (_bcPrevTarget == target) {
            return;
        }

        _bcPrevTarget = target;

        if (target.tile != null) {
            target.tile.PlayGlow();
        }

        // An ignored origin still glows, but popping, carpet and the shield stop are all skipped
        // for it.
        if (target == _origin && _bIgnoreOrigin) {
            return;
        }

        if (target.IsPoppable()) {
            target.block.SetPopByLineRemove(this);

            if (_bScissor) {
                GameEffectManager.Instance.AddScissorPopEffect(target.displayX, target.displayY);
            }
        }

        if (target.block == null && target.tile != null) {

            target.tile.SetPopByLineRemove(this);

            if (_bScissor) {
                GameEffectManager.Instance.AddScissorPopEffect(target.displayX, target.displayY);
            }

        }

        // A wood block switches carpet off before carpet is laid, so the wood cell gets none. The
        // check below can switch it back on from this same cell, for later cells, if the cell can
        // source carpet.
        if (target.block != null && target.block.type == E_Blocktype.WOODBLOCK) {
            IsCarpet = false;
        }

        if (IsCarpet && target.IsCarpetable()) {
            target.tile.SetCarpet();
        }

        if (!IsCarpet) {
            IsCarpet = target.IsCarpetSourceable();
        }

        // A shield stops the line only after its own cell has been handled; a layered shield is
        // passed through.
        if (!_bIgnoreShield) {
                if (target.block != null && target.block.type == E_Blocktype.SHIELD && !target.block.IsLayered()) {
                    isDone = true;
                }
            }
    }
}
