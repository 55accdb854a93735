/*
 * On reverse-gravity boards, plays a wave of gravity animations starting at every generator cell
 * and spreading along each cell's drop route, one step every 0.05 s. Droppable blocks are nudged
 * against their drop direction. Ignite seeds the first wave, and UpdateMe ticks the wave and a
 * depth counter. ShowNextGravity picks which queued cells to show and queues their next route
 * cells. When nothing is queued it waits one second and then reports done; on other boards Ignite
 * marks it done at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;

public class SkillShowGravity : GameSkillBase {

    private List<BoardCell> _listNextLinearTarget;
    private List<BoardCell> _listNextDiagnalTarget;
    private List<BoardCell> _listAlreadyShown;
    private float _fTimer;
    private int _intCurrentDepth;

    private List<PoolItemContainer> _listEffect;

    private bool _fShowingDone;

    public SkillShowGravity(Board board_) : base(board_) {
        _listNextLinearTarget = new List<BoardCell>();
        _listNextDiagnalTarget = new List<BoardCell>();
        _listAlreadyShown = new List<BoardCell>();
        _listEffect = new List<PoolItemContainer>();
    }


    public override void Destroy() {
        foreach (PoolItemContainer item in _listEffect) {
            IngameObjectPoolManager.Instance.ReleaseItem(item);
        }
        _listEffect.Clear();
        _listAlreadyShown.Clear();
    }

    public override void Ignite() {

        if (!_board.isReverseGravity) {
            isDone = true;
            return;
        }

        for (int row = 0; row < _board.rowCount; row++) {
            for (int col = 0; col < _board.colCount; col++) {
                BoardCell bc = _board.getBoardCellByPos(col, row);
                if (bc != null && bc.isGenerator) {
                    _listNextLinearTarget.Add(bc);
                }
            }
        }

        _fTimer = 0.05f;

        GameSoundManager.Instance.PlaySFX(E_SoundType.SHOW_GRAVITY);
    }

    public override void UpdateMe(float delta_) {
        _fTimer -= delta_;
        // Depth starts at 0 and grows by one per tick. A linear cell whose top depth from the
        // generator is 2 can therefore show no earlier than the third tick.
        if (_fTimer <= 0) {
            _fTimer = 0.05f;
            ShowNextGravity();
            _intCurrentDepth++;
        }
    }

    private void ShowNextGravity() {

        if (_fShowingDone) {
            isDone = true;
            return;
        }

        // The one-second timer set here is the last wait; the next tick sees the flag and ends the
        // skill.
        if (_listNextDiagnalTarget.Count == 0 && _listNextLinearTarget.Count == 0) {
            _fTimer = 1;
            _fShowingDone = true;
            return;
        }

        List<BoardCell> showedTargets = new List<BoardCell>();

        foreach (BoardCell target in _listNextLinearTarget) {
            // Cells already shown are skipped. ShowEffectOnBoardCell records each cell at once, so
            // a cell queued twice in one tick, or in both lists, is shown only once.
            if (_listAlreadyShown.IndexOf(target) != -1) {
                continue;
            }
            if (target.dropToRouteVertices.maxtopdepthfromgenerator > _intCurrentDepth) {
                continue;
            }

            ShowEffectOnBoardCell(target);
            showedTargets.Add(target);

        }

        foreach (BoardCell target in _listNextDiagnalTarget) {
            if (_listAlreadyShown.IndexOf(target) != -1) {
                continue;
            }
            // A diagonal route cell is shown only when it cannot be filled linearly.
            if (target.dropToRouteVertices.isblockpopulatablelinearly) {
                continue;
            }

            ShowEffectOnBoardCell(target);
            showedTargets.Add(target);
        }

        // Both queues are cleared, so a linear cell skipped for depth is not retried unless a
        // shown cell queues it again.
        _listNextDiagnalTarget.Clear();
        _listNextLinearTarget.Clear();

        foreach (BoardCell showed in showedTargets) {
            if (showed.dropToRouteVertices.topPrioirtyRouteVertex != null) {
                _listNextLinearTarget.Add(showed.dropToRouteVertices.topPrioirtyRouteVertex);
            }
            _listNextDiagnalTarget.AddRange(showed.dropToRouteVertices.secondaryPriorityRouteVertices);

        }

    }

    private void ShowEffectOnBoardCell(BoardCell bc) {
        PoolItemContainer item = IngameObjectPoolManager.Instance.GetItem("GRAVITY");
        GameObject go = item.GetItem();
        GameBoardDisplayManager.Instance.AddOuterEffect(go);
        go.transform.localPosition = new Vector3(bc.displayX, bc.displayY);

        string aniName = "GRAVITY_DOWN";
        // Any unlisted direction keeps GRAVITY_DOWN.
        switch (bc.dropDirection) {
            case "S":
                aniName = "GRAVITY_DOWN";
                break;
            case "N":
                aniName = "GRAVITY_UP";
                break;
            case "E":
                aniName = "GRAVITY_LEFT";
                break;
            case "W":
                aniName = "GRAVITY_RIGHT";
                break;
        }
        go.GetComponent<SkeletonAnimation>().AnimationState.SetAnimation(0, aniName, false);

        _listEffect.Add(item);
        _listAlreadyShown.Add(bc);

        // Droppable blocks get a knock-back of strength 400, opposite to the cell's drop vector.
        if (bc.block != null && bc.block.IsDroppable()) {
            bc.block.SetKnockBack(new Vector2(-bc.v2DropDirectionVector.x, -bc.v2DropDirectionVector.y), 400);
        }
    }
}
