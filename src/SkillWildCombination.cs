/*
 * Plays the combo of a rainbow block swapped with a special block. Four steps run in order from
 * UpdateMe: both blocks slide together; a spine effect appears at their meeting point and launches
 * one projectile skill every 0.05 seconds at each target normal block; a 1.6 second pause ends
 * with both source blocks terminated; finally every block of the combined type is popped, one
 * every 0.2 seconds. Steps advance when _bStepDone turns true, set by a tween callback, a timer or
 * an empty target list. SetSkill must run before Ignite, because it picks the blocks and prepares
 * the pooled effect.
 */
using System.Collections;
using System.Collections.Generic;
using DorteRia;
using DG.Tweening;
using UnityEngine;

public class SkillWildCombination : GameSkillBase
{
    private BlockBase _bbMaster;
    private BlockBase _bbSlave;
    private E_Blocktype _combinedtype;
    /// <summary>
    /// Current step, 1 to 4; Ignite moves it from 0 to 1 and each PlayStep method adds one.
    /// </summary>
    private int _intStep;
    /// <summary>
    /// Set when the current step has finished; the matching Update method then starts the next step
    /// on its next call.
    /// </summary>
    private bool _bStepDone;
    private float _fTimer;
    private List<BlockBase> _listTargets;
    private List<BlockBase> _listPopTargets;
    private string _animationPrefix = string.Empty;
    public bool IsCarpet;
    protected PoolItemContainer _poolItem;
    private GameObject _goSkin;
    protected Spine.Unity.SkeletonAnimation _skeletonSkin;
    public SkillWildCombination(Board board_) : base(board_)
    {

    }

	/// <summary>
	/// Whichever block is RAINBOW becomes the master, and the other block's type becomes the
	/// combined type that projectiles create and the final step pops.
	/// </summary>
	public void SetSkill(BlockBase master_, BlockBase slave_)
	{
        if (master_.type == E_Blocktype.RAINBOW)
		{
            _bbMaster = master_;
            _bbSlave = slave_;
            _combinedtype = _bbSlave.type;
        }
        else
        {
            _bbMaster = slave_;
            _bbSlave = master_;
            _combinedtype = _bbSlave.type;
        }

        // If either cell can source carpet, both cells get carpet where allowed, and every
        // projectile spreads it too.
        IsCarpet = _bbMaster.boardcell.IsCarpetSourceable() || _bbSlave.boardcell.IsCarpetSourceable();
        if (IsCarpet)
        {
            if (_bbMaster.boardcell.IsCarpetable())
            {
                _bbMaster.boardcell.tile.SetCarpet();
            }
            if (_bbSlave.boardcell.IsCarpetable())
            {
                _bbSlave.boardcell.tile.SetCarpet();
            }
        }

        InitEffect();
	}
	private void InitEffect()
    {
		_poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("WILD_SPINE");
		_goSkin = _poolItem.GetItem();
		Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goSkin);

		_skeletonSkin = _goSkin.GetComponent<Spine.Unity.SkeletonAnimation>();
		_goSkin.SetActive(false);
		switch (_combinedtype)
        {
            case E_Blocktype.BOMB:
                _animationPrefix = "WILDPOPBOMB_";
				break;
            case E_Blocktype.HORIZONTAL:
            case E_Blocktype.VERTICAL:
                _animationPrefix = "WILDPOPBOMB2_";
				break;
            case E_Blocktype.BOOMERANG:
                _animationPrefix = "WILDPOPPLANE_";
				break;
		}
	}
    /// <summary>
    /// Finish already releases the pooled item and nulls these fields, so a later Destroy from the
    /// manager does nothing; both check for null first.
    /// </summary>
    public override void Destroy()
    {
 		if (_skeletonSkin != null)
 		{
			_skeletonSkin.AnimationState.Complete -= OnStandbyEffectComplete;
            _skeletonSkin = null;
        }
        if (_poolItem != null)
        {
            SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
            _goSkin = null;
        }
    }

    public override void Ignite()
    {
        isIgnited = true;

        _bStepDone = true;
        PlayStep1();
    }

    public override void UpdateMe(float delta_)
    {
        if (!isIgnited) return;
        if (isDone) return;

        switch (_intStep)
        {
            case 1:
                UpdateStep1(delta_);
                break;
            case 2:
                UpdateStep2(delta_);
                break;
            case 3:
                UpdateStep3(delta_);
                break;
            case 4:
                UpdateStep4(delta_);
                break;
        }
    }

	private void PlayStep1()
	{
        _intStep++;
        _bStepDone = false;

        // 합체하기
        _bbMaster.SetHoldBySkill();
        _bbSlave.SetHoldBySkill();
        // Each block moves over 0.1 seconds to the midpoint of the two positions, computed once
        // when the tweens start; only the master Y tween marks the step done.
        DOTween.To(_bbMaster.GetX, _bbMaster.SetX, (_bbSlave.x + _bbMaster.x) / 2f, 0.1f);
        DOTween.To(_bbMaster.GetY, _bbMaster.SetY, (_bbSlave.y + _bbMaster.y) / 2f, 0.1f).onComplete = PlayStep1Done;
        DOTween.To(_bbSlave.GetX, _bbSlave.SetX, (_bbSlave.x + _bbMaster.x) / 2f, 0.1f);
        DOTween.To(_bbSlave.GetY, _bbSlave.SetY, (_bbSlave.y + _bbMaster.y) / 2f, 0.1f);
	}

	private void UpdateStep1(float delta_)
	{
        if (_bStepDone)
		{
            PlayStep2();
		}
	}

    private void PlayStep1Done()
    {
        _bStepDone = true;
    }

	private void PlayStep2()
    {
        _intStep++;
        _bStepDone = false;

        _bbMaster.visible = false;
        _bbSlave.visible = false;

        _fTimer = 0.05f;
        _goSkin.SetActive(true);
		_goSkin.transform.localPosition = new Vector2(_bbMaster.x, _bbMaster.y);

        // The handler swaps the one-shot START animation for a looping IDLE once it completes,
        // then unsubscribes itself.
        _skeletonSkin.AnimationState.Complete += OnStandbyEffectComplete;
        _skeletonSkin.AnimationState.SetAnimation(0, _animationPrefix + "START", false);
        Singleton<GameSoundManager>.Instance.PlaySFXLoop(E_SoundType.BLOCK_WILD_PLAY, 0);

        SetTargets();
	}

	private void OnStandbyEffectComplete(Spine.TrackEntry trackEntry)
	{
        if (_skeletonSkin != null)
        {
			_skeletonSkin.AnimationState.Complete -= OnStandbyEffectComplete;
			_skeletonSkin.AnimationState.SetAnimation(0, _animationPrefix + "IDLE", true);
		}
    }

	private void SetTargets()
    {
        // Sorting by x minus y sets the order in which projectiles are fired.
        _listTargets = _board.GetNumerousColoredNormalBlocks(); 
        _listTargets.Sort(new Comp());
    }

    private void UpdateStep2(float delta_)
    {
        if (_bStepDone)
        {
            PlayStep3();
        }

        _fTimer -= delta_;
        if (_fTimer <= 0)
        {
            ThrowProjectile();
        }
    }

    private void ThrowProjectile()
    {
        // An empty list ends step 2; the next UpdateStep2 call then starts step 3.
        if (_listTargets.Count == 0)
        {
            PlayStep2Done();
            return;
        }

        BlockBase tgt = _listTargets[0];
        _listTargets.RemoveAt(0);
        // Slime-layered targets are skipped without resetting the timer, so the next target is
        // tried on the next frame.
        if (tgt.IsLayered() && tgt.layered.type == E_BlockLayeredType.SLIME) return;
        Singleton<GameSkillManager>.Instance.AddWildCombinationProjectileSkill(
            _board,         
            new Vector2(_bbMaster.x, _bbMaster.y),        
            tgt,
            _combinedtype,
            IsCarpet);

        _fTimer = 0.05f;
        // Line types alternate per projectile, so a line combo converts targets to horizontal and
        // vertical blocks in turn.
        if (_combinedtype == E_Blocktype.VERTICAL)
        {
            _combinedtype = E_Blocktype.HORIZONTAL;
        }
        else if (_combinedtype == E_Blocktype.HORIZONTAL)
        {
            _combinedtype = E_Blocktype.VERTICAL;
        }
    }

    private void PlayStep2Done()
    {
        _bStepDone = true;
    }

    /// <summary>
    /// Orders blocks by x minus y ascending: a block at (0, 200) has key -200 and comes before one
    /// at (100, 50) with key 50. Ties return 0, and List.Sort does not keep their order fixed.
    /// </summary>
    public class Comp : IComparer<BlockBase>
    {
        public int Compare(BlockBase x, BlockBase y)
        {
            float xvalue = x.x - x.y;
            float yvalue = y.x - y.y;
            if (xvalue < yvalue)
            {
                return -1;
            }
            else if (xvalue > yvalue)
            {
                return 1;
            }
            return 0;
        }
    }

    private void PlayStep3()
    {
        _intStep++;
        _bStepDone = false;

        _fTimer = 1.6f;
    }

    private void UpdateStep3(float delta_)
    {
        if (_bStepDone)
        {
            PlayStep4();
        }

        _fTimer -= delta_;
        if (_fTimer <= 0f)
        {
            PlayStep3Done();
        }
    }

    private void PlayStep3Done()
    {
        _bStepDone = true;
		// Source blocks are terminated only after the pause, once all projectiles have been
		// thrown.
		_bbMaster.SetTerminate(true);
		_bbSlave.SetTerminate(true);

		_goSkin.SetActive(false);
        Singleton<GameSoundManager>.Instance.StopSFXLoop(E_SoundType.BLOCK_WILD_PLAY, 0);
		Singleton<GameEffectManager>.Instance.AddWildOriginPopEffect(_goSkin.transform.localPosition.x, _goSkin.transform.localPosition.y);
	}

	private void PlayStep4()
	{
        _intStep++;
        _bStepDone = false;
        _fTimer = 0.2f;

        SetPopTargets();
    }

    private void UpdateStep4(float delta_)
    {
        _fTimer -= delta_;
        if (_fTimer <= 0)
        {
            _fTimer = 0.2f;
            PopNextTarget();
        }
    }

    private void PlayStep4Done()
    {
        Finish();
    }

    private void SetPopTargets()
    {
        // Adding the other line type means the toggling in ThrowProjectile does not change which
        // blocks are gathered.
        _listPopTargets = _board.GetBlocksByType(_combinedtype);
        if (_combinedtype == E_Blocktype.VERTICAL)
        {
            _listPopTargets.AddRange(_board.GetBlocksByType(E_Blocktype.HORIZONTAL));
        }
        else if (_combinedtype == E_Blocktype.HORIZONTAL)
        {
            _listPopTargets.AddRange(_board.GetBlocksByType(E_Blocktype.VERTICAL));
        }
        _listPopTargets.Sort(new Comp());
    }
    private void PopNextTarget()
    {
        if (_listPopTargets.Count == 0)
        {
            PlayStep4Done();
            return;
        }

        // Skips blocks that can no longer pop within the same tick, so each tick pops at most one
        // block; when the last entry is skipped the list empties and the next tick finishes.
        while (_listPopTargets.Count != 0)
        {
			BlockBase tgt = _listPopTargets[0];
			_listPopTargets.RemoveAt(0);
			if (tgt.IsPoppableState())
			{
				tgt.SetPopBySkill();
                return;
			}
		}
    }

    /// <summary>
    /// Marks the skill done after releasing the effect; the manager then removes it and calls
    /// Destroy.
    /// </summary>
    private void Finish()
    {
		if (_skeletonSkin != null)
		{            
            _skeletonSkin.AnimationState.Complete -= OnStandbyEffectComplete;
            _skeletonSkin = null;
		}

		if (_poolItem != null)
		{
			SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem = null;
			_goSkin = null;
		}

		isDone = true;
    }
}
