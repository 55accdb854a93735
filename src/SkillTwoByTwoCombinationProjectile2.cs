/*
 * Flies a pooled plane from an origin cell to a homing target in three steps and then applies the
 * combined block's effect there. Step 0 waits for the launch animation, then flies straight toward
 * the board centre for a short delay. Step 1 turns the plane in a random direction until its
 * heading lines up with the target. Step 2 flies straight at double speed and snaps onto the
 * target, which triggers CheckComplete. The plane skin, its smoke trail and a targeting marker are
 * pool items fetched in Ignite and released in Destroy.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;
using Spine;

public class SkillTwoByTwoCombinationProjectile2 : GameSkillBase
{
    private BoardCell _bcOrigin;
    private E_Blocktype _combinedtype;
    private BoardCell _bcTarget;
    private BlockBase _bbTarget;
    private PoolItemContainer _poolItem;
    private GameObject _goSkin;
    private SkeletonAnimation _skeletonAni;

    private PoolItemContainer _poolItemForSmoke;
    private GameObject _goSkinForSmoke;

    public bool IsCarpet;

    /// <summary>
    /// Suffix appended to the PLANEMOVESTART and PLANEMOVE animation names, chosen in SetSkill from
    /// the combined type and the carpet flag.
    /// </summary>
    private string _intAnimationKey = string.Empty;


    private int _intStep = 0;
    private PoolItemContainer _poolItemForTargeting;
    private GameObject _goSkinForTargeting;
    private SkeletonAnimation _skeletonAniForTargeting;
    /// <summary>
    /// Overwritten in StartStep0 before it is first read.
    /// </summary>
    private float _fStartDelay = 0.3f;


    private bool _bStartEffectDone = false;
    private float _fStartRotate;
    /// <summary>
    /// Fixed reference heading that step 1 rotates to get the current heading.
    /// </summary>
    private Vector2 _v2OriginMoveVector = Vector2.zero;
    private Vector2 _v2MoveVector = Vector2.zero;
    /// <summary>
    /// Degrees turned so far in step 1; multiplied by _intClockwise it gives the signed turn added
    /// to the start angle.
    /// </summary>
    private float _fRatate;

    /// <summary>
    /// Display units per second; step 2 moves at twice this.
    /// </summary>
    private float _fSpeed = 900.0f;

    /// <summary>
    /// Either -1 or 1, picked at random for each flight.
    /// </summary>
    private int _intClockwise = 1;

    public SkillTwoByTwoCombinationProjectile2(Board board_)
        : base(board_)
    {

    }

    public void SetSkill(BoardCell origin_, E_Blocktype combinedtype_, bool iscarpet_)
    {
        _bcOrigin = origin_;
        _combinedtype = combinedtype_;
        IsCarpet = iscarpet_;

        // VERTICAL and HORIZONTAL share one suffix; every type other than BOMB and the two line
        // types falls to default.
        switch(combinedtype_)
        {
            case E_Blocktype.BOMB:
                if (!IsCarpet)
                {
                    _intAnimationKey = "3";
                }
                else
                {
                    _intAnimationKey = "6";
                }

                break;
            case E_Blocktype.VERTICAL:
            case E_Blocktype.HORIZONTAL:
                if (!IsCarpet)
                {
                    _intAnimationKey = "2";
                }
                else
                {
                    _intAnimationKey = "5";
                }

                break;
            default:
                if (!IsCarpet)
                {
                    _intAnimationKey = string.Empty;
                }
                else
                {
                    _intAnimationKey = "4";
                }

                break;
        }
    }

    /// <summary>
    /// Each pooled object is released only when both its GameObject and container are set, and the
    /// fields are cleared afterwards so a second call releases nothing.
    /// </summary>
    override public void Destroy()
    {
        if(_goSkin != null)
        {
            if (_poolItem != null)
            {
                DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
                _poolItem = null;
            }

            // The rotation is reset so the pooled skin does not keep the plane's last heading when
            // reused.
            _goSkin.transform.localRotation = Quaternion.identity;
            _goSkin = null;
        }

        if(_goSkinForSmoke != null)
        {
            if(_poolItemForSmoke != null)
            {
                DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItemForSmoke);
                _poolItemForSmoke = null;
            }

            _goSkinForSmoke = null;
        }

        if(_goSkinForTargeting != null)
        {
            if (_poolItemForTargeting != null)
            {
                DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItemForTargeting);
                _poolItemForTargeting = null;
            }

            _goSkinForTargeting = null;
            _skeletonAniForTargeting = null;
        }
        
    }

    override public void Ignite()
    {
        // InitEffect must run first because SetTarget, called from StartStep0, shows and moves the
        // targeting marker created there.
        InitEffect();

        StartStep0();

        DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_PLANE_LAUNCH, 0);
    }

    private void InitEffect()
    {
        _poolItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("WILD_SPINE");
        _goSkin = _poolItem.GetItem();

        _skeletonAni = _goSkin.GetComponent<SkeletonAnimation>();
        
        DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goSkin);
        _goSkin.transform.localPosition = new Vector2(_bcOrigin.displayX, _bcOrigin.displayY);





        _poolItemForSmoke = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("PLANETRAILCLOUD");
        _goSkinForSmoke = _poolItemForSmoke.GetItem();

        // The smoke is parented to the plane so it follows and turns with it, offset 30 units
        // along the plane's local x and kept hidden until the launch animation ends.
        _goSkinForSmoke.transform.SetParent(_goSkin.transform, false);

        Vector3 pos = _goSkinForSmoke.transform.localPosition;
        pos.x += 30;
        _goSkinForSmoke.transform.localPosition = pos;

        _goSkinForSmoke.SetActive(false);



        _poolItemForTargeting = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("WILD_SPINE");
        _goSkinForTargeting = _poolItemForTargeting.GetItem();

        _skeletonAniForTargeting = _goSkinForTargeting.GetComponent<SkeletonAnimation>();

        DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goSkinForTargeting);

        // Stays hidden until SetTarget finds a target and places it there.
        _goSkinForTargeting.SetActive(false);
    }

    override public void UpdateMe(float delta_)
    {
        if (isDone == true)
            return;

        switch (_intStep)
        {
            case 0: UpdateStep0(delta_); break;
            case 1: UpdateStep1(delta_); break;
            case 2: UpdateStep2(delta_); break;
        }
    }

    
    
    private void StartStep0()
    {
        SetTarget();
        // With no target the skill ends at once and UpdateMe does nothing more.
        if (_bcTarget == null)
        {
            isDone = true;
            return;
        }

        SetStartRotate();

        _bcTarget.isTargetingByHomming = true;
        _intStep = 0;
        // The handler unsubscribes itself on first completion, so the looping PLANEMOVE animation
        // it starts does not fire it again.
        _skeletonAni.AnimationState.Complete += OnStep0AnimationComplete;
        _skeletonAni.AnimationState.SetAnimation(0, "PLANEMOVESTART" + _intAnimationKey, false);

        // Short flights get a longer straight run: a target under 300 display units away gives 0.4
        // seconds instead of 0.2, about 360 units instead of 180 at 900 units per second.
        _fStartDelay = 0.2f;
        if (new Vector2(_bcTarget.displayX - _bcOrigin.displayX, _bcTarget.displayY - _bcOrigin.displayY).magnitude < 300)
        {
            _fStartDelay += 0.2f;
        }
        
    }
    

    private void SetStartRotate()
    {




        _v2OriginMoveVector = new Vector2(-1, 0);
        _v2OriginMoveVector.Normalize();


        // Random.Range with int bounds excludes the upper bound, so this yields 0 or 1, an even
        // chance of either turn direction.
        _intClockwise = UnityEngine.Random.Range(0, 2) == 0 ? -1 : 1;


        // Integer division rounds the centre down, e.g. columns 0 to 8 give 4 and columns 0 to 7
        // give 3.
        int mapCenterCol = (DorteRia.SingletonForGameObject<GameState>.Instance.maxcol + DorteRia.SingletonForGameObject<GameState>.Instance.mincol) / 2;
        int mapCenterRow = (DorteRia.SingletonForGameObject<GameState>.Instance.maxrow + DorteRia.SingletonForGameObject<GameState>.Instance.minrow) / 2;


        Vector2 relativeVector = new Vector2(-1, 0);
        // Each axis points toward the centre, so the plane starts on a diagonal into the board.
        // Example: origin column 2, row 7, centre 4 and 4 give (1, -1); SignedAngle from (-1, 0)
        // to it is 135 degrees and the move vector normalises to about (0.71, -0.71).
        relativeVector.x = _bcOrigin.Col < mapCenterCol ? 1 : -1;
        relativeVector.y = _bcOrigin.Row < mapCenterRow ? 1 : -1;

        _fStartRotate = Vector2.SignedAngle(new Vector2(-1, 0), relativeVector);
        _v2MoveVector = relativeVector;
        _v2MoveVector.Normalize();

        // _fRatate is still zero here, so the skin faces the start angle; step 1 rotating (-1, 0)
        // by this same angle reproduces the heading step 0 flew.
        _goSkin.transform.localRotation = Quaternion.AngleAxis(_fStartRotate + (_fRatate * _intClockwise), Vector3.forward);



    }

    private void OnStep0AnimationComplete(TrackEntry trackEntry)
    {
        _bStartEffectDone = true;

        if(_skeletonAni != null)
        {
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

    private void UpdateStep0(float delta_)
    {
        // The plane holds at the origin until OnStep0AnimationComplete sets this flag.
        if (_bStartEffectDone == false)
            return;

        if (_fStartDelay > 0)
        {
            _fStartDelay -= delta_;

            Vector3 pos = _goSkin.transform.localPosition;
            pos.x += _v2MoveVector.x * _fSpeed * delta_;
            pos.y += _v2MoveVector.y * _fSpeed * delta_;
            _goSkin.transform.localPosition = pos;
        }
        else
        {
            FinishStep0();
        }
    }
    

    private void StartStep1()
    {
        _intStep = 1;

        // Resets the turn so step 1 begins on the heading step 0 flew.
        _fRatate = 0;
    }

    private void FinishStep1()
    {
        StartStep2();
    }

    private void UpdateStep1(float delta_)
    {
        // Heading and skin rotation come from the same angle, so the sprite always faces its
        // direction of travel.
        _fRatate += GameEngineConfig.PLANE_ROTATE_VELOCITY * delta_;

        _v2MoveVector = Quaternion.AngleAxis(_fStartRotate + (_fRatate * _intClockwise), Vector3.forward) * _v2OriginMoveVector;

        _goSkin.transform.localRotation = Quaternion.AngleAxis(_fStartRotate + (_fRatate * _intClockwise), Vector3.forward);

        // No lock-on is tried before 30 degrees of turning, so the plane always banks visibly
        // first.
        if(_fRatate >= 30)
        {
            Vector2 targetdirection = new Vector2(_bcTarget.displayX - _goSkin.transform.localPosition.x, _bcTarget.displayY - _goSkin.transform.localPosition.y);
            targetdirection.Normalize();

            // Tolerance widens by 0.2 per revolution: 0.2 during the first 360 degrees, 0.4 during
            // the second. A gap of 0.2 between unit vectors is about 11.5 degrees and 0.4 about 23
            // degrees, so a turn that misses keeps loosening until it locks on.
            if((_v2MoveVector - targetdirection).magnitude <= 0.2f * Mathf.Ceil(_fRatate / 360))
            {
                FinishStep1();
                return;
            }
        }

        // Move
        Vector3 pos = _goSkin.transform.localPosition;
        // Until lock-on the plane keeps moving along its turning heading at the base speed.
        pos.x += _v2MoveVector.x * _fSpeed * delta_;
        pos.y += _v2MoveVector.y * _fSpeed * delta_;
        _goSkin.transform.localPosition = pos;
    }




    private void StartStep2()
    {
        _intStep = 2;

        // Aims straight at the target from wherever step 1 left the plane.
        Vector2 v1 = new Vector2(_bcTarget.displayX - _goSkin.transform.localPosition.x, _bcTarget.displayY - _goSkin.transform.localPosition.y);
        v1.Normalize();
        v1 = v1.normalized;

        // Components within 0.01 of zero are dropped so a nearly axis-aligned flight becomes
        // exactly axis-aligned.
        if(Mathf.Abs(v1.x) <= 0.01f)
        {
            v1.x = 0;

        }

        if(Mathf.Abs(v1.y) <= 0.01f)
        {
            v1.y = 0;
        }

        _v2MoveVector = v1;
        

        Vector3 pos = _goSkin.transform.localPosition;
        // On a dropped axis the plane is snapped onto the target's coordinate, so it then travels
        // along a straight horizontal or vertical line.
        if(_v2MoveVector.x == 0)
        {
            pos.x = _bcTarget.displayX;
        }

        if(_v2MoveVector.y == 0)
        {
            pos.y = _bcTarget.displayY;
        }

        _goSkin.transform.localPosition = pos;
    }

    private void FinishStep2()
    {
        isDone = true;
        CheckComplete();
    }

    private void UpdateStep2(float delta_)
    {
        // Move
        Vector3 pos = _goSkin.transform.localPosition;
        // Twice the base speed, 1800 units per second.
        pos.x += _v2MoveVector.x * _fSpeed * delta_ * 2f;
        pos.y += _v2MoveVector.y * _fSpeed * delta_ * 2f;

        bool xover = false;
        bool yover = false;

        // yover is set once x reaches or passes the target's x. With a zero x component the else
        // branch runs and, since StartStep2 already snapped x, the test is true on the first
        // frame.
        if(_v2MoveVector.x < 0)
        {
            if(pos.x - _bcTarget.displayX <= 0)
            {
                yover = true;
            }
        }
        else
        {
            if (pos.x - _bcTarget.displayX >= 0)
            {
                yover = true;
            }
        }

        // xover is set the same way once y reaches or passes the target's y.
        if(_v2MoveVector.y < 0)
        {
            if(pos.y - _bcTarget.displayY <= 0)
            {
                xover = true;
            }
        }
        else
        {
            if(pos.y - _bcTarget.displayY >= 0)
            {
                xover = true;
            }
        }

        // Each axis is clamped onto the target once passed, so the plane never overshoots; the
        // step ends only when both have arrived.
        if(yover == true)
        {
            pos.x = _bcTarget.displayX;
        }

        if (xover == true)
        {
            pos.y = _bcTarget.displayY;
        }


        _goSkin.transform.localPosition = pos;

        if(xover == true && yover == true)
        {
            FinishStep2();
        }
    }


    private void SetTarget()
    {
        // The marker is shown and moved only when a target exists.
        _bcTarget = _board.GetHommingTarget(IsCarpet);

        if (_bcTarget != null)
        {
            _goSkinForTargeting.SetActive(true);
            _skeletonAniForTargeting.AnimationState.SetAnimation(0, "TARGETING", false);
            _goSkinForTargeting.transform.localPosition = new Vector2(_bcTarget.displayX, _bcTarget.displayY);
        }
    }

    /// <summary>
    /// Reached only from FinishStep2: glows and carpets the target, applies the combined effect,
    /// hides the marker, shakes the board and plays the final pop effect at the target.
    /// </summary>
    private void CheckComplete()
    {
        _bcTarget.isTargetingByHomming = false;

        if (_bcTarget != null)
        {
            _bcTarget.tile.PlayGlow();
        }

        if (IsCarpet)
        {
            if (_bcTarget != null)
            {
                if (_bcTarget.IsCarpetable() == true)
                {
                    _bcTarget.tile.SetCarpet();
                }

            }
        }

        DoFinalAction();

        if (_goSkinForTargeting != null)
        {
            _goSkinForTargeting.SetActive(false);
        }

        isDone = true;

        DorteRia.Singleton<GameEffectManager>.Instance.ShakeBoard(false, 5.0f);
        _bcTarget.isTargetingByHomming = false;

        DorteRia.Singleton<GameEffectManager>.Instance.AddPlaneFinalPopEffect(_bcTarget.displayX, _bcTarget.displayY);
    }

    /// <summary>
    /// Pops the target's block, then each line or bomb type adds its own skill at the target plus
    /// one NORMAL projectile from there; a NORMAL plane adds nothing more, ending the chain.
    /// </summary>
    private void DoFinalAction()
    {
        BoardCell boardCell = _bcTarget;

        if (_bcTarget.block != null)
        {
            _bcTarget.block.SetPop();
        }

        switch (_combinedtype)
        {
            case E_Blocktype.NORMAL:
                break;
            case E_Blocktype.HORIZONTAL:
                if (boardCell == null) return;
                DorteRia.Singleton<GameSkillManager>.Instance.AddHorizontalRemoveSkill(_board, boardCell, false, IsCarpet, 0, 0, true);
                DorteRia.Singleton<GameSkillManager>.Instance.AddTwoByTwoCombinationProjectileSkill(_board, boardCell, E_Blocktype.NORMAL, IsCarpet);
                break;
            case E_Blocktype.VERTICAL:
                if (boardCell == null) return;
                DorteRia.Singleton<GameSkillManager>.Instance.AddVerticalRemoveSkill(_board, boardCell, false, IsCarpet, 0, 0, true);
                DorteRia.Singleton<GameSkillManager>.Instance.AddTwoByTwoCombinationProjectileSkill(_board, boardCell, E_Blocktype.NORMAL, IsCarpet);
                break;
            case E_Blocktype.BOMB:
                if (boardCell == null) return;
                DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill2(_board, boardCell, IsCarpet);
                DorteRia.Singleton<GameSkillManager>.Instance.AddTwoByTwoCombinationProjectileSkill(_board, boardCell, E_Blocktype.NORMAL, IsCarpet);
                break;
        }
    }
}
