/*
 * Throws a boomerang effect from an origin cell at a homing target and, once both the flight tween
 * and the FLY animation have ended, pops the target and triggers the follow-up skill for the
 * combined block type. Control runs through callbacks: Ignite starts the throw, the tween and the
 * animator each report back, and CheckComplete acts only when both have done so, which is why
 * UpdateMe is empty.
 */
using UnityEngine;
using DG.Tweening;

public class SkillTwoByTwoCombinationProjectile : GameSkillBase
{
    private BoardCell _origin;
    private E_Blocktype _combinedtype;
    private BoardCell _bcTarget;
    private GameObject _effect;

    private bool _bThrowingComplete;
    private bool _bEffectComplete;

    /// <summary>
    /// Passed to target selection, carpet laying and every follow-up skill.
    /// </summary>
    public bool IsCarpet;

    public SkillTwoByTwoCombinationProjectile(Board board_)
        : base(board_)
    {

    }

    public void SetSkill(BoardCell origin_, E_Blocktype combinedtype_, bool iscarpet_)
    {
        _origin = origin_;
        _combinedtype = combinedtype_;
        IsCarpet = iscarpet_;
    }

    /// <summary>
    /// The effect was instantiated rather than taken from a pool, so it is removed from the display
    /// and destroyed here.
    /// </summary>
    override public void Destroy()
    {
        DorteRia.Singleton<GameBoardDisplayManager>.Instance.RemoveOuterEffect(_effect);
        MonoBehaviour.Destroy(_effect);
        _effect = null;
    }

    override public void Ignite()
    {
        isIgnited = true;
        ThrowBoomerang();
    }

    override public void UpdateMe(float delta_)
    {
    }

    private void ThrowBoomerang()
    {
        _bThrowingComplete = false;
        _bEffectComplete = false;

        _effect = GameObject.Instantiate<GameObject>(DorteRia.SingletonForGameObject<DorteRia.ResourceManager>.Instance.GetByStr("BOOMERANG"));
        DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_effect);
        _effect.transform.localPosition = new Vector2(_origin.displayX, _origin.displayY);
        DorteRiaAnimationManager.PlayMecanim(_effect.GetComponent<Animator>(), "FLY", OnThrowEffectComplete);


        // The effect is shown at the origin before a target is sought; with no target the skill
        // ends here without moving it.
        SetTarget();
        if (_bcTarget == null)
        {
            isDone = true;
            return;
        }

        // The target stays marked until CheckComplete clears the flag after the hit.
        _bcTarget.isTargetingByHomming = true;

        // X and Y tween together over 0.2 seconds with an accelerating ease; only the X tween
        // reports completion.
        _effect.transform.DOLocalMoveX(_bcTarget.displayX, 0.2f).SetEase(Ease.InExpo).onComplete = OnThrowComplete;
        _effect.transform.DOLocalMoveY(_bcTarget.displayY, 0.2f).SetEase(Ease.InExpo);
    }

    private void OnThrowComplete()
    {
        _bThrowingComplete = true;
        CheckComplete();
    }

    private void OnThrowEffectComplete()
    {
        _bEffectComplete = true;
        CheckComplete();
    }

    private void SetTarget()
    {
        _bcTarget = _board.GetHommingTarget(IsCarpet);
    }

    private void CheckComplete()
    {
        // Whichever of the two callbacks arrives last finishes the skill; isDone stops any later
        // call from repeating the hit.
        if (isDone == true)
            return;

        if(_bEffectComplete == true && _bThrowingComplete == true)
        {
            if (_bcTarget != null)
            {
                _bcTarget.tile.PlayGlow();
            }

            if (IsCarpet)
            {
                if(_bcTarget != null)
                {
                    if (_bcTarget.IsCarpetable() == true)
                    {
                        _bcTarget.tile.SetCarpet();
                    }

                }
            }
            
            DoFinalAction();
            isDone = true;

            DorteRia.Singleton<GameEffectManager>.Instance.ShakeBoard(false, 5.0f);
            _bcTarget.isTargetingByHomming = false;
        }
    }

    private void DoFinalAction()
    {
        BoardCell boardCell = _bcTarget;

        if (_bcTarget.block != null)
        {
            // The target's own block pops before the type-specific skill is added.
            _bcTarget.block.SetPop();
        }

        // Each line or bomb type adds its own skill at the target plus one more projectile of type
        // NORMAL, which only pops its own target, so the chain stops after one extra throw. For
        // example a HORIZONTAL hit adds a horizontal remove skill and a NORMAL projectile from the
        // same cell.
        switch(_combinedtype)
        {
            case E_Blocktype.NORMAL:
                break;
            case E_Blocktype.HORIZONTAL:
                if (boardCell == null) return;
                DorteRia.Singleton<GameSkillManager>.Instance.AddHorizontalRemoveSkill(_board, boardCell, false, IsCarpet);
                DorteRia.Singleton<GameSkillManager>.Instance.AddTwoByTwoCombinationProjectileSkill(_board, boardCell, E_Blocktype.NORMAL, IsCarpet);
                break;
            case E_Blocktype.VERTICAL:
                if (boardCell == null) return;
                DorteRia.Singleton<GameSkillManager>.Instance.AddVerticalRemoveSkill(_board, boardCell, false, IsCarpet);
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
