/*
 * Runs one homing projectile effect over the board as a per-frame step machine. Ignite takes three
 * pooled objects (the projectile skin, a trailing smoke child and a target marker), asks the board
 * for a target cell and marks that cell. In step 0, UpdateMe waits for the launch animation and
 * then drifts; step 1 turns the skin until its heading nearly points at the target; step 2 flies
 * straight there at double speed. On arrival CheckComplete pops and carpets cells and clears the
 * mark, and Destroy returns the pooled objects.
 */
using UnityEngine;
using DorteRia;
using Spine.Unity;
using Spine;

public class SkillTwoByTwoProjectile : GameSkillBase
{
    /// <summary>
    /// This suffix is appended to every projectile animation name. It is empty by default and
    /// becomes "4" in carpet mode, which selects a different set of animation names.
    /// </summary>
    private string _intAnimationKey = string.Empty;

    /// <summary>
    /// _bcOrigin is where the projectile starts; _bcTarget is the cell the board picked and stays
    /// null when the board offers none.
    /// </summary>
    private BoardCell _bcOrigin;
    private BoardCell _bcTarget;

    /// <summary>
    /// _fStartDelay is the drift time after launch, and StartStep0 replaces this initial value.
    /// Speed is in display units per unit of delta_ and is doubled in step 2.
    /// </summary>
    private float _fStartDelay = 0.3f;
    private float _fSpeed = GameEngineConfig.PLANE_MOVE_VELOCITY;

    private bool _bAfterblow;

    private PoolItemContainer _poolItem;
    private GameObject _goSkin;
    private SkeletonAnimation _skeletonAni;


    /// <summary>
    /// The smoke is parented to the skin so it follows the skin's position and rotation; it stays
    /// hidden until the launch animation completes.
    /// </summary>
    private PoolItemContainer _poolItemForSmoke;
    private GameObject _goSkinForSmoke;

    private PoolItemContainer _poolItemForTargeting;
    private GameObject _goSkinForTargeting;
    private SkeletonAnimation _skeletonAniForTargeting;

    public bool IsCarpet;

    private int _intStep;


    public SkillTwoByTwoProjectile(Board board_) : base(board_)
    {
    }

    /// <summary>
    /// Call this before Ignite: InitEffect and the launch heading read _bcOrigin, and IsCarpet
    /// drives both the target query and the animation suffix.
    /// </summary>
    public void SetSkill(BoardCell origin_, bool afterblow, bool iscarpet_)
    {
        _bcOrigin = origin_;
        _bAfterblow = afterblow;

        IsCarpet = iscarpet_;
        if (IsCarpet)
        {
            _intAnimationKey = "4";
        }
    }

    /// <summary>
    /// The handler is unsubscribed here because the launch animation may never have completed, for
    /// example when the effect is torn down mid-launch. Otherwise a later Complete on that skeleton
    /// would still call into this object.
    /// </summary>
    public override void Destroy()
    {
        if (_skeletonAni != null)
        {
            _skeletonAni.AnimationState.Complete -= OnStep0AnimationComplete;
            _skeletonAni = null;
        }
        DestroyEffect();
    }

    private void DestroyEffect()
    {
        if(_goSkin != null)
        {
            if(_poolItem != null)
            {
                SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
                _poolItem = null;
            }
            // The rotation is reset because SetStartRotate and UpdateStep1 rotate this pooled
            // object, which would otherwise keep this flight's heading after release.
            _goSkin.transform.localRotation = Quaternion.identity;
            _goSkin = null;
        }

        if(_goSkinForSmoke != null)
        {
            if(_poolItemForSmoke != null)
            {
                SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItemForSmoke);
                _poolItemForSmoke = null;
            }
            _goSkinForSmoke = null;
        }

        if(_goSkinForTargeting != null)
        {
            if(_poolItemForTargeting != null)
            {
                SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItemForTargeting);
                _poolItemForTargeting = null;
            }
            _goSkinForTargeting = null;
            _skeletonAniForTargeting = null;
        }
    }

    public override void Ignite()
    {
        InitEffect();
        StartStep0();
    }

    /// <summary>
    /// The skin, smoke and marker all come from IngameObjectPoolManager and go back in
    /// DestroyEffect; the skin starts at the origin cell's display position.
    /// </summary>
    private void InitEffect()
    {
        _poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("WILD_SPINE");
        _goSkin = _poolItem.GetItem();
        _skeletonAni = _goSkin.GetComponent<SkeletonAnimation>();
        Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goSkin);
        _goSkin.transform.localPosition = new Vector2(_bcOrigin.displayX, _bcOrigin.displayY);

        _poolItemForSmoke = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("PLANETRAILCLOUD");
        _goSkinForSmoke = _poolItemForSmoke.GetItem();
        _goSkinForSmoke.transform.SetParent(_goSkin.transform, false);
        Vector3 _newpos = _goSkinForSmoke.transform.localPosition;
        // Shifts the smoke 30 units along the skin's local x, so the offset swings round with the
        // skin's rotation.
        _newpos.x += 30;
        _goSkinForSmoke.transform.localPosition = _newpos;
        _goSkinForSmoke.SetActive(false);

        // The marker is added to the outer effects by itself rather than under the skin, so it
        // stays over the target while the skin moves.
        _poolItemForTargeting = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("WILD_SPINE");
        _goSkinForTargeting = _poolItemForTargeting.GetItem();
        _skeletonAniForTargeting = _goSkinForTargeting.GetComponent<SkeletonAnimation>();
        Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goSkinForTargeting);
        _goSkinForTargeting.SetActive(false);
    }

    public override void UpdateMe(float delta_)
    {
        if (isDone)
        {
            return;
        }

        switch (_intStep)
        {
            case 0:
                UpdateStep0(delta_);
                break;
            case 1:
                UpdateStep1(delta_);
                break;
            case 2:
                UpdateStep2(delta_);
                break;
            case 3:
                UpdateStep3();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The target is looked up first, so a null result ends the skill before any cell is marked or
    /// any animation or callback is set up.
    /// </summary>
    private void StartStep0()
    {
        SetTarget();

        if (_bcTarget == null)
        {
            isDone = true;
            return;
        }
        SetStartRotate();

        _bcTarget.isTargetingByHomming = true;

        _intStep = 0;

        _skeletonAni.AnimationState.Complete += OnStep0AnimationComplete;
        _skeletonAni.AnimationState.SetAnimation(0, "PLANEMOVESTART" + _intAnimationKey, false);

        _fStartDelay = 0.2f;

        // A target nearer than 300 display units gets 0.4 of drift instead of 0.2, carrying the
        // projectile farther out before it turns.
        if (new Vector2(_bcTarget.displayX - _bcOrigin.displayX, _bcTarget.displayY - _bcOrigin.displayY).magnitude < 300f) _fStartDelay += 0.2f;
    }

    private float _fStartRotate;
    private Vector2 _v2OriginMoveVector;
    private Vector2 _v2MoveVector;
    private void SetStartRotate()
    {
        _v2OriginMoveVector = new Vector2(-1, 0);
        _v2OriginMoveVector.Normalize();
        // Random.Range with integer arguments excludes the upper bound, so this picks -1 or 1 with
        // equal odds as the turn direction for step 1.
        _intClockwise = Random.Range(0, 2) == 0 ? -1 : 1;

        // Midpoints use integer division. With mincol 0 and maxcol 8 the middle column is 4, so an
        // origin in column 2 gets x = 1 and one in column 4 or beyond gets x = -1; rows set y the
        // same way.
        int intMedRow = (GameState.Instance.maxrow + GameState.Instance.minrow) / 2;
        int intMedCol = (GameState.Instance.maxcol + GameState.Instance.mincol) / 2;

        Vector2 _v2NewMoveVector = new Vector2(-1, 0);
        _v2NewMoveVector.x = _bcOrigin.Col < intMedCol ? 1 : -1;
        _v2NewMoveVector.y = _bcOrigin.Row < intMedRow ? 1 : -1;

        // This is the angle in degrees from the (-1, 0) base heading to the launch heading,
        // counterclockwise positive within [-180, 180]; for example (1, -1) gives 135.
        _fStartRotate = Vector2.SignedAngle(new Vector2(-1, 0), _v2NewMoveVector);

        _v2MoveVector = _v2NewMoveVector;
        _v2MoveVector.Normalize();

        // Uses the same angle formula as UpdateStep1, so the skin's facing matches the heading
        // that step 1 later rotates from.
        _goSkin.transform.localRotation = Quaternion.AngleAxis(_fStartRotate + _fRatate * _intClockwise, Vector3.forward);
    }

    private bool _bStartEffectDone;
    private void OnStep0AnimationComplete(TrackEntry trackEntry)
    {
        _bStartEffectDone = true;

        if (_skeletonAni != null)
        {
            // Unsubscribing before the looping animation starts matters because Spine raises
            // Complete at the end of every loop, which would rerun this handler each cycle.
            _skeletonAni.AnimationState.Complete -= OnStep0AnimationComplete;
            _skeletonAni.AnimationState.SetAnimation(0, "PLANEMOVE" + _intAnimationKey, true);
        }

        if (_goSkinForSmoke != null)
        {
            _goSkinForSmoke.SetActive(true);
        }
    }
    private void FinishStep0()
    {
        StartStep1();
    }
    /// <summary>
    /// Nothing moves until the launch animation completes. After that the skin drifts along the
    /// launch heading at base speed until _fStartDelay runs out, and then hands over to step 1.
    /// </summary>
    private void UpdateStep0(float delta_)
    {
        if (!_bStartEffectDone)
        {
            return;
        }

        if (_fStartDelay > 0)
        {
            _fStartDelay -= delta_;

            Vector3 _newpos = _goSkin.transform.localPosition;
            _newpos.x += _v2MoveVector.x * _fSpeed * delta_;
            _newpos.y += _v2MoveVector.y * _fSpeed * delta_;
            _goSkin.transform.localPosition = _newpos;
            return;
        }

        FinishStep0();
    }

    private void StartStep1()
    {
        _intStep = 1;
        _fRatate = 0;
    }
    private void FinishStep1()
    {
        StartStep2();
    }
    private int _intClockwise = 1;
    private float _fRatate;
    /// <summary>
    /// Each frame turns the heading by PLANE_ROTATE_VELOCITY times delta_ in the chosen direction
    /// and moves along it, so the skin flies an arc.
    /// </summary>
    private void UpdateStep1(float delta_)
    {
        _fRatate += GameEngineConfig.PLANE_ROTATE_VELOCITY * delta_;
        _v2MoveVector = Quaternion.AngleAxis(_fStartRotate + _fRatate * _intClockwise, Vector3.forward) * _v2OriginMoveVector;
        _goSkin.transform.localRotation = Quaternion.AngleAxis(_fStartRotate + _fRatate * _intClockwise, Vector3.forward);
        
        // The first 30 degrees of turning are never compared with the target, so the projectile
        // always swings out before it can lock on.
        if (_fRatate >= 30)
        {
            Vector2 _v2TargetVector = new Vector2(_bcTarget.displayX - _goSkin.transform.localPosition.x, _bcTarget.displayY - _goSkin.transform.localPosition.y);
            _v2TargetVector.Normalize();

            // The tolerance on the gap between the unit heading and the unit direction to the
            // target grows with each full circle. It is 0.2 up to 360 degrees (for example,
            // _fRatate 45 gives ceil(0.125) = 1), then 0.4 up to 720, and so on, so a circling
            // projectile accepts a looser match over time.
            if ((_v2MoveVector - _v2TargetVector).magnitude <= 0.2f * Mathf.Ceil(_fRatate / 360))
            {
                FinishStep1();
                return;
            }
        }

        Vector3 _newpos = _goSkin.transform.localPosition;
        _newpos.x += _v2MoveVector.x * _fSpeed * delta_;
        _newpos.y += _v2MoveVector.y * _fSpeed * delta_;
        _goSkin.transform.localPosition = _newpos;
    }

    private void StartStep2()
    {
        _intStep = 2;

        Vector2 _v2MoveToTargetVector = new Vector2(_bcTarget.displayX - _goSkin.transform.localPosition.x, _bcTarget.displayY - _goSkin.transform.localPosition.y);
        _v2MoveToTargetVector.Normalize();

        _v2MoveToTargetVector = _v2MoveToTargetVector.normalized;
        // Components within 0.01 of zero are set to zero and that axis is snapped onto the target.
        // Without this, UpdateStep2's arrival test for that axis would wait on movement that never
        // comes; with a zero component it passes at once.
        if (Mathf.Abs(_v2MoveToTargetVector.x) <= 0.01f) _v2MoveToTargetVector.x = 0;
        if (Mathf.Abs(_v2MoveToTargetVector.y) <= 0.01f) _v2MoveToTargetVector.y = 0;
        _v2MoveVector = _v2MoveToTargetVector;
        Vector3 _newpos = _goSkin.transform.localPosition;
        if (_v2MoveVector.x == 0) _newpos.x = _bcTarget.displayX;
        if (_v2MoveVector.y == 0) _newpos.y = _bcTarget.displayY;
        _goSkin.transform.localPosition = _newpos;
    }
    private void FinishStep2()
    {
        isDone = true;
        CheckComplete();
    }
    private void UpdateStep2(float delta_)
    {
        Vector3 _newpos = _goSkin.transform.localPosition;
        _newpos.x += _v2MoveVector.x * _fSpeed * delta_ * 2;
        _newpos.y += _v2MoveVector.y * _fSpeed * delta_ * 2;

        bool _bXEnd = false;
        bool _bYEnd = false;
        // The x-axis test sets _bYEnd, and that flag is what clamps x below; likewise _bXEnd comes
        // from y and clamps y.
        if (_v2MoveVector.x < 0)
        {
            if (_newpos.x - _bcTarget.displayX <= 0)
            {
                _bYEnd = true;
            }
        }
        else
        {
            if (_newpos.x - _bcTarget.displayX >= 0)
            {
                _bYEnd = true;
            }
        }

        if (_v2MoveVector.y < 0)
        {
            if (_newpos.y - _bcTarget.displayY <= 0)
            {
                _bXEnd = true;
            }
        }
        else
        {
            if (_newpos.y - _bcTarget.displayY >= 0)
            {
                _bXEnd = true;
            }
        }

        if (_bYEnd)
        {
            _newpos.x = _bcTarget.displayX;
        }

        if (_bXEnd)
        {
            _newpos.y = _bcTarget.displayY;
        }

        _goSkin.transform.localPosition = _newpos;
        // The flight ends only when both axes have arrived; an axis that arrives first is clamped
        // back to the target each frame while the other catches up.
        if (_bYEnd && _bXEnd)
        {  
            FinishStep2();
        }
    }

    private void StartStep3()
    {
        _intStep = 3;
    }
    private void FinishStep3()
    {
    }
    private void UpdateStep3()
    {
    }

    /// <summary>
    /// Passes IsCarpet to the board's target query and, when a cell comes back, shows the marker
    /// over it with a one-shot TARGETING animation.
    /// </summary>
    void SetTarget()
    {
        _bcTarget = _board.GetHommingTarget(IsCarpet);


        if (_bcTarget != null)
        {
            _goSkinForTargeting.SetActive(true);
            _skeletonAniForTargeting.AnimationState.SetAnimation(0, "TARGETING", false);
            _goSkinForTargeting.transform.localPosition = new Vector2(_bcTarget.displayX, _bcTarget.displayY);
        }
    }
    void ChangeTarget()
    {
        if (_bcTarget != null)
        {
            _bcTarget.isTargetingByHomming = false;
        }
       
        SetTarget();
    }

    /// <summary>
    /// Arrival clears the mark set in StartStep0 and makes the tile glow. It pops the target block
    /// if that block is in a poppable state and lays carpet in carpet mode where the cell allows
    /// it. It shakes the board, and with _bAfterblow it applies the same pop and carpet to each
    /// cell of listNearBoardCell before the final pop effect.
    /// </summary>
    void CheckComplete()
    {
        _bcTarget.isTargetingByHomming = false;

        if (_bcTarget.tile != null)
        {
            _bcTarget.tile.PlayGlow();
        }

        if (_bcTarget.block != null && _bcTarget.block.IsPoppableState())
        {
            _bcTarget.block.SetPopByMarble();
        }

        if (IsCarpet && _bcTarget.IsCarpetable())
        {
            _bcTarget.tile.SetCarpet();
        }

        Singleton<GameEffectManager>.Instance.ShakeBoard();

        if(_bAfterblow)
        {
            foreach(var _cell in _bcTarget.listNearBoardCell)
            {
                if (_cell.block != null && _cell.block.IsPoppableState())
                {
                    _cell.block.SetPopByMarble();
                }

                if (IsCarpet && _cell.IsCarpetable())
                {
                    _cell.tile.SetCarpet();
                }
            }
        }

        if (_goSkinForTargeting != null)
        {
            _goSkinForTargeting.SetActive(false);
        }
        
        isDone = true;
        Singleton<GameEffectManager>.Instance.AddPlaneFinalPopEffect(_bcTarget.displayX, _bcTarget.displayY);
    }

}
