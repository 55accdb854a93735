/*
 * Runs a rainbow block's skill. It settles on one color, then on each delay tick fires a TVLaser
 * at the next shuffled block of that color, holding it. When no target remains, it pops all held
 * targets together. SetSkill picks the color and places the pooled Spine skin, Ignite builds the
 * target list and starts the opening animation, and UpdateMe drives the lasers and the timer.
 * Finishing waits for both the timer and the end of that opening animation.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine.Unity;
using DorteRia;

public class SkillRainbow3 : GameSkillBase {

    private RainbowBlock _block;
    private BoardCell _origin;
    private int _intColor;
    private float _fTimer;
    private List<BlockBase> _listCandidates;
    private List<TVLaser> _listLaser = new List<TVLaser>();
    private bool isTargetingFinished;

    public bool IsCarpet;

    protected PoolItemContainer _poolItem;
    private GameObject _goSkin;
    protected SkeletonAnimation _skeletonSkin;
    private bool _bStandbyEffectDone;

    public SkillRainbow3(Board board_) : base(board_) {
        _listCandidates = new List<BlockBase>();
    }

    public void SetSkill(BoardCell origin_, RainbowBlock block_, bool iscarpet_) {
        const bool t = true;
        _origin = origin_;
        _block = block_;
        _intColor = block_.color;
        IsCarpet = iscarpet_ || origin_.block != null && origin_.block.IsPopBySomthingCarpeted == t ? true : false;

        // A color of 0 means none is set, and each fallback runs only while it is still 0. The
        // order is the drop table's collect data, then the first block of the board's
        // numerous-colored normal block list, then the drop table.
        if (_intColor == 0) {
            _intColor = GameState.Instance.PickColorFromDropTableCollectDataFirst();
        }
        if (_intColor == 0) {
            List<BlockBase> list = _board.GetNumerousColoredNormalBlocks();
            if (list.Count != 0) {
                _intColor = list[0].color;
            }
        }
        if (_intColor == 0) {
            _intColor = GameState.Instance.PickColorFromDropTable();
        }
        InitEffect();
    }

    private void InitEffect() {
        _poolItem = IngameObjectPoolManager.Instance.GetItem("WILD_SPINE");
        _goSkin = _poolItem.GetItem();
        GameBoardDisplayManager.Instance.AddOuterEffect(_goSkin);
        _skeletonSkin = _goSkin.GetComponent<SkeletonAnimation>();

        Vector3 goSkinPos = new Vector3(_block.x, _block.y);
        _goSkin.transform.localPosition = goSkinPos;
    }

    /// <summary>
    /// Unsubscribes the animation callback and releases the skin and any lasers still alive. After
    /// Finish the laser list is already empty, so no laser is released twice.
    /// </summary>
    public override void Destroy() {
        if (_skeletonSkin != null) {
            _skeletonSkin.AnimationState.Complete -= OnStandbyEffectComplete;
            _skeletonSkin = null;
        }

        if (_poolItem != null) {
            IngameObjectPoolManager.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
            _goSkin = null;
        }

        foreach (TVLaser laser in _listLaser) {
            laser.Destroy();
        }
        _listLaser.Clear();
    }

    public override void Ignite() {

        // The first laser fires one normal delay after ignition, because UpdateMe counts this
        // timer down before targeting.
        _fTimer = GameSkillConfig.SKILL_RAINBOW_NORMAL_DELAY;
        isIgnited = true;

        if (IsCarpet && _origin.IsCarpetable()) {
            _origin.tile.SetCarpet();
        }

        MakeTargetList();

        _bStandbyEffectDone = false;
        // The handler removes itself on the first Complete, so only the end of WILDPOP_START sets
        // the standby flag and switches to the looping idle animation.
        _skeletonSkin.AnimationState.Complete += OnStandbyEffectComplete;
        _skeletonSkin.AnimationState.SetAnimation(0, "WILDPOP_START", false);
        GameSoundManager.Instance.PlaySFXLoop(E_SoundType.BLOCK_WILD_PLAY);
    }

    private void OnStandbyEffectComplete(Spine.TrackEntry trackEntry) {
        _bStandbyEffectDone = true;

        if (_skeletonSkin != null) {
            _skeletonSkin.AnimationState.Complete -= OnStandbyEffectComplete;
            _skeletonSkin.AnimationState.SetAnimation(0, "WILDPOP_IDLE", true);
        }
    }

    /// <summary>
    /// Both the timer below zero and the opening animation being done are required. If the
    /// animation ends late, Finish runs on the first frame after it, since the timer keeps falling.
    /// </summary>
    public void UpdateFinishDelay(float delta_) {
        _fTimer -= delta_;
        if (_fTimer < 0) {
            if (!isDone && _bStandbyEffectDone) {
                Finish();
                return;
            }
        }
    }

    public override void UpdateMe(float delta_) {

        if (!isIgnited)
            return;

        if (isDone) {
            return;
        }

        // Lasers keep moving every frame, including while the skill waits to finish.
        UpdatePositions(delta_);

        if (isTargetingFinished) {
            UpdateFinishDelay(delta_);
            return;
        }

        _fTimer -= delta_;
        if (_fTimer > 0) {
            return;
        }

        _fTimer = GameSkillConfig.SKILL_RAINBOW_NORMAL_DELAY;

        BlockBase block = GetNextTarget();
        // With no target left, targeting ends and the timer is reused as a one-second wait before
        // Finish.
        if (block == null) {
            _fTimer = 1f;
            isTargetingFinished = true;
            return;
        }

        Targeting(block);
    }

    private void UpdatePositions(float delta_) {
        for (int i = 0, cnt = _listLaser.Count ; i < cnt; i++) {
            _listLaser[i].UpdateMe(delta_);
        }
    }

    /// <summary>
    /// Replaces the candidate list with the board's current blocks of the chosen color, in random
    /// order.
    /// </summary>
    private void MakeTargetList() {
        _listCandidates = _board.GetBlocksByColor(_intColor);
        Utility.ShuffleList<BlockBase>(_listCandidates);
    }

    private BlockBase GetNextTarget() {

        BlockBase block;

        // Candidates are consumed from the front. Slimed blocks and blocks not in a poppable state
        // are dropped for good.
        while (_listCandidates.Count != 0) {
            block = _listCandidates[0];
            _listCandidates.RemoveAt(0);
            if (block.IsLayered() && block.layered.type == E_BlockLayeredType.SLIME) {
                continue;
            }
            if (block.IsPoppableState()) {
                return block;
            }
        }

        // When the list runs dry it is rebuilt from the board once and scanned again. Null is
        // returned only when this second pass also finds nothing.
        MakeTargetList();
        while (_listCandidates.Count != 0) {
            block = _listCandidates[0];
            _listCandidates.RemoveAt(0);
            if (block.IsLayered() && block.layered.type == E_BlockLayeredType.SLIME) {
                continue;
            }
            if (block.IsPoppableState()) {
                return block;
            }
        }

        return null;
    }

    private void Targeting(BlockBase block_) {
        TVLaser laser = new TVLaser(block_, _block, IsCarpet);
        _listLaser.Add(laser);

        laser.Play();
    }

    /// <summary>
    /// Every laser pops its target and is released in the same frame. Then the rainbow block is
    /// marked done and its pop effect is placed at the skin's position.
    /// </summary>
    private void Finish() {

        foreach (TVLaser laser in _listLaser) {
            laser.Pop();
            laser.Destroy();
        }
        _listLaser.Clear();

        _block.SetDone();


        isDone = true;

        GameSoundManager.Instance.StopSFXLoop(E_SoundType.BLOCK_WILD_PLAY);

        GameEffectManager.Instance.AddWildOriginPopEffect(_goSkin.transform.localPosition.x, _goSkin.transform.localPosition.y);
    }
}

/// <summary>
/// Owns three pooled skins for one target: the flying laser, plus front and back markers, with the
/// back one on the inner effect layer.
/// </summary>
public class TVLaser {

    private BlockBase _origin;
    private BlockBase _target;

    private PoolItemContainer _itemLaser;
    private GameObject _skinLaser;

    private PoolItemContainer _itemFront;
    private GameObject _skinFront;

    private PoolItemContainer _itemBack;
    private GameObject _skinBack;

    /// <summary>
    /// -1 is idle before Play, 0 is flying toward the target and 1 is locked on it. UpdateMe does
    /// nothing for any other step.
    /// </summary>
    private int _currentStep = -1;

    private bool _bIscarpet;

    public TVLaser(BlockBase target_,BlockBase origin_,bool iscarpet_) {
        _target = target_;
        _origin = origin_;
        _bIscarpet = iscarpet_;
        InitEffect();
    }

    /// <summary>
    /// Releases all three pooled items; Finish calls this right after Pop.
    /// </summary>
    public void Destroy() {
        IngameObjectPoolManager.Instance.ReleaseItem(_itemLaser);
        _itemLaser = null;

        IngameObjectPoolManager.Instance.ReleaseItem(_itemFront);
        _itemFront = null;

        IngameObjectPoolManager.Instance.ReleaseItem(_itemBack);
        _itemBack = null;

    }

    private void InitEffect() {
        _itemLaser = IngameObjectPoolManager.Instance.GetItem("WILDTARGETLASER");
        _skinLaser = _itemLaser.GetItem();
        GameBoardDisplayManager.Instance.AddOuterEffect(_skinLaser);

        _itemFront = IngameObjectPoolManager.Instance.GetItem("WILDTARGETFRONT");
        _skinFront = _itemFront.GetItem();
        GameBoardDisplayManager.Instance.AddOuterEffect(_skinFront);
        _skinFront.SetActive(false);

        _itemBack = IngameObjectPoolManager.Instance.GetItem("WILDTARGETBACK");
        _skinBack = _itemBack.GetItem();
        GameBoardDisplayManager.Instance.AddInnerEffect(_skinBack);
        _skinBack.SetActive(false);

    }

    public void Play() {
        // Holds the target until Pop releases it, and starts the laser at the rainbow block's
        // position.
        _target.SetHoldBySkill();

        Vector3 goLaserPos = new Vector3(_origin.x, _origin.y);
        _skinLaser.transform.localPosition = goLaserPos;

        _currentStep = 0;

        GameSoundManager.Instance.PlaySFX(E_SoundType.BLOCK_WILD_TARGETING);
    }

    public void UpdateMe(float delta_) {

        switch (_currentStep) {
            case 0:
                UpdateStep0(delta_);
                break;
            case 1:
                UpdateStep1(delta_);
                break;
        }
    }

    private void UpdateStep0(float delta_) {

        Vector2 pos = _skinLaser.transform.localPosition;

        Vector3 dir = new Vector3(_target.x - pos.x, _target.y - pos.y);
        dir.Normalize();

        // The laser moves 1500 units a second toward the target's current position. At 1/60 s a
        // frame that is 25 units, below the 30-unit snap radius, so a step lands inside the radius
        // instead of jumping past it.
        pos.x += dir.x * 1500f * delta_;
        pos.y += dir.y * 1500f * delta_;

        if (Vector2.Distance(pos, new Vector3(_target.x, _target.y)) <= 30) {
            _currentStep++;
            _skinLaser.SetActive(false);
            _skinFront.SetActive(true);
            _skinBack.SetActive(true);

            Vector2 endpos = new Vector2(_target.x, _target.y);
            _skinFront.transform.localPosition = endpos;
            _skinBack.transform.localPosition = endpos;
        }
        else {
            _skinLaser.transform.localPosition = pos;
        }
    }

    private void UpdateStep1(float delta_) {
        // The markers are set to the target's position each frame, so they track any change in it.
        Vector2 endpos = new Vector2(_target.x, _target.y);
        _skinFront.transform.localPosition = endpos;
        _skinBack.transform.localPosition = endpos;
    }

    public void Pop() {
        // Carpet is laid only when the skill was carpeted and the target still sits on a
        // carpetable cell.
        if (_bIscarpet) {
            if (_target.boardcell != null && _target.boardcell.IsCarpetable()) {
                _target.boardcell.tile.SetCarpet();
            }
        }
        // The hold is released before the rainbow pop is requested.
        _target.SetUnholdBySkill();
        _target.SetPopByRainbow();
        _skinFront.SetActive(false);
        _skinBack.SetActive(false);

        GameEffectManager.Instance.AddWildTargetPopEffect(_target.x, _target.y);
    }
}
