/*
 * Runs the end-of-level sequence as a timed phase machine: pop the specials already on the board,
 * turn each remaining move into a random special block on a shuffled normal block while paying
 * move coins, pop those new blocks one by one, then pop any specials left and finish once the
 * board settles. UpdateMe counts _fTimer down, scaled by _fTimeScale, and calls the current
 * phase's handler only at zero; each handler sets a new wait or a new phase. PRE_CHANGE, the
 * enum's first value, is the starting phase.
 */
using System.Collections.Generic;
using DorteRia;
using DG.Tweening;
using UnityEngine;

public class SkillFinale : GameSkillBase
{
	private enum E_PHASE
	{
		PRE_CHANGE,
		CHANGING,
		POP_CHANGED,
		POP_REMAINED
	}

	private E_PHASE _enumCurrentPhase;
	private float _fTimer;
    private List<BlockBase> _listTargetBlocks;
    private List<BlockBase> _listSpecialBlocks;

	/// <summary>
	/// ChangeOneBlock picks one of these four types with equal chance.
	/// </summary>
	private E_Blocktype[] _prob = new E_Blocktype[]
	{
		E_Blocktype.HORIZONTAL,
		E_Blocktype.VERTICAL,
		E_Blocktype.BOMB,
		E_Blocktype.BOOMERANG
	};
	private float _fTimeScale = 1f;

	public SkillFinale(Board board_) : base(board_)
	{
        _listSpecialBlocks = new List<BlockBase>();
	}

	public override void Destroy()
	{
	}

	public override void Ignite()
	{
		_fTimer = 0;
		isIgnited = true;
	}

	public override void UpdateMe(float delta_)
	{
		if (!isIgnited) return;
		if (isDone) return;


        _fTimer -= delta_ * _fTimeScale;
        if (_fTimer <= 0f)
	    {
	        switch (_enumCurrentPhase)
	        {
	            case E_PHASE.PRE_CHANGE:
					HandlePreChange();
	                break;
	            case E_PHASE.CHANGING:
					HandleChanging();
	                break;
	            case E_PHASE.POP_CHANGED:
					HandlePopChanged();
					break;
                case E_PHASE.POP_REMAINED:
                    HandlePopRamained();
                    break;
            }
	    }
    }

    private void SetToPreChangePhase()
    {
		_enumCurrentPhase = E_PHASE.PRE_CHANGE;
	}

	/// <summary>
	/// Waits 1 second after popping, or 0.5 seconds if specials remain but none could pop. With
	/// none left, it advances only on a stable board; otherwise the timer stays at zero and this
	/// runs again next frame.
	/// </summary>
	private void HandlePreChange()
	{
		List<BlockBase> specials = _board.GetSpecialBlocks();
		bool popped = false;
		foreach (BlockBase block in specials)
		{
			if (block.IsPoppableState())
			{
				block.SetPopByFinale();
				popped = true;
			}
		}
		
		if (popped)
		{
			_fTimer = 1f;
			return;
		}

		if(specials.Count != 0)
		{
			_fTimer = 0.5f;
			return;
		}

		if (IsBoardStable())
		{
			SetToChangingPhase();
		}
	}

    
    private void SetToChangingPhase()
    {
        _enumCurrentPhase = E_PHASE.CHANGING;
        _fTimer = 0.5f;
    }

    private void HandleChanging()
    {
        if (SingletonForGameObject<GameState>.Instance.CurrentMove == 0)
        {
            SetToPopChangedPhase();
            return;
        }

		// The list is refilled and shuffled only when used up, so no block is picked twice from
		// one list.
		if(_listTargetBlocks == null || _listTargetBlocks.Count == 0)
		{
			_listTargetBlocks = _board.GetNormalBlocksWithNoObstacle();
			DorteRia.Utility.ShuffleList(_listTargetBlocks);
        }

        // With no eligible block, the remaining moves are dropped to zero so the sequence
        // continues.
        if (_listTargetBlocks.Count == 0)
        {
            SingletonForGameObject<GameState>.Instance.CurrentMove = 0;
            SetToPopChangedPhase(); 
            return;
        }
		ChangeOneBlock();
    }

    private void ChangeOneBlock()
    {
        int randIdx = UnityEngine.Random.Range(0, 4);
        E_Blocktype targetType = _prob[randIdx];
        BlockBase newBlock = Singleton<GameBoardManager>.Instance.AllocBlock(targetType, null);
        BoardCell target = _listTargetBlocks[0].boardcell;
        _listTargetBlocks.RemoveAt(0);
        SingletonForGameObject<GameState>.Instance.CurrentMove--;
		// The count rises on every move, but coins are paid only while it is below the maximum;
		// with a maximum of 5, only the first five moves would pay.
		if(SingletonForGameObject<GameState>.Instance.RewardedMoveCnt < SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_coin_reward_move_amount)
			SingletonForGameObject<GameState>.Instance.CurrentRewardCoin += SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.coin_reward_per_extra_move;
		SingletonForGameObject<GameState>.Instance.RewardedMoveCnt++;

        target.block.SetReadyToDispose();
        target.block.DetachFromBoardCell();
        target.DetachBlock();
        target.AttachBlock(newBlock);
        newBlock.AssignBoardCell(target);
        target.ResetPosition();
        _listSpecialBlocks.Add(newBlock);

        _fTimer = 0.5f;
        // Each conversion drains the timer 8 percent faster; after ten, the scale is about 2.16
        // and a 0.5 second wait lasts about 0.23 seconds.
        _fTimeScale *= 1.08f;
		Singleton<GameEffectManager>.Instance.AddSpecialBlockMergeEffect(target.displayX, target.displayY);
    }

    private void SetToPopChangedPhase()
	{
		_enumCurrentPhase = E_PHASE.POP_CHANGED;
		_fTimer = 0.5f;
		_fTimeScale = 1f;
	}

	private void HandlePopChanged()
	{
		// The break pops at most one block per 0.2 second wait; the list is emptied only once none
		// can pop.
		bool popped = false;
        foreach (BlockBase block in _listSpecialBlocks)
        {
			if (block.IsPoppableState())
			{
				block.SetPopByFinale();
				popped = true;
				break;
			}
        }
        if (popped)
        {
            _fTimer = 0.2f;
            return;
        }
        _listSpecialBlocks.Clear();

		if (IsBoardStable())
		{
			SetToPopRemainedPhase();
		}
		else
        {
            _fTimer = 0.5f;
            return;
        }
	}

    private void SetToPopRemainedPhase()
    {
        _enumCurrentPhase = E_PHASE.POP_REMAINED;
        _fTimer = 0.5f;
        _fTimeScale = 1f;
    }

	private void HandlePopRamained()
    {
        List<BlockBase> specials = _board.GetSpecialBlocks();
        bool popped = false;
        foreach (BlockBase block in specials)
        {
            if (block.IsPoppableState())
            {
                block.SetPopByFinale();
                popped = true;
            }
        }

        if (popped)
        {
            _fTimer = 1f;
            return;
        }

        if (specials.Count != 0)
        {
            _fTimer = 0.5f;
            return;
        }

        if (IsBoardStable())
        {
            SetDone();
        }
    }


    private void SetDone()
	{
		isDone = true;
	}


	/// <summary>
	/// Requires exactly one skill, not none, because this finale is itself still in the manager's
	/// list.
	/// </summary>
	private bool IsBoardStable()
	{
		if (Singleton<GameBoardManager>.Instance.IsStable() &&
			Singleton<GameSkillManager>.Instance.IsLastSkill() &&
			Singleton<GameEffectManager>.Instance.IsStable() &&
			SingletonForGameObject<GameSceneEffectManager>.Instance.IsStable())
		{
			return true;
		}
		return false;
	}
}
