/*
 * Plays a combo of two blocks as a timed chain of bomb skills placed around the slave block's
 * cell, then leaves a bonus bomb block in that cell. SetSkill must run before Ignite; after that,
 * UpdateMe is called each frame and hands off to one UpdateStepN method chosen by _intStep. Each
 * PlayStepN starts a step and clears _bStepDone. A tween callback or the _fTimer countdown sets
 * the flag again, and a later update moves to the next step. Bombs go two rows away on each side,
 * then two columns away on each side, then on all four diagonal neighbours in one step.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class SkillDoubleThreeByThreeCombination : GameSkillBase
{
	private BlockBase _bbMaster;
	private BlockBase _bbSlave;
	/// <summary>
	/// Taken from the slave's cell when SetSkill runs. Every bomb offset and the final bonus bomb
	/// are measured from it, even after the master has slid over.
	/// </summary>
	private BoardCell _bcOrigin;

	/// <summary>
	/// Index of the running step, 0 to 6; UpdateMe ignores any other value, so a value past 6
	/// stalls the skill.
	/// </summary>
	private int _intStep;
	/// <summary>
	/// Set true by a tween callback or an expired timer, and read on a later update to start the
	/// following step.
	/// </summary>
	private bool _bStepDone;

	/// <summary>
	/// Held from step 1 until the effect animation ends or Destroy runs. Whichever comes first
	/// nulls the field, so the item goes back to the pool at most once.
	/// </summary>
	private PoolItemContainer _poolItem = null;
	private GameObject _effect;

	private float _fTimer;

	/// <summary>
	/// True when either block's cell can act as a carpet source; it is passed on to every bomb
	/// skill this sequence queues.
	/// </summary>
	public bool IsCarpet = false;

	public SkillDoubleThreeByThreeCombination(Board board_) : base(board_)
	{
		
	}

	/// <summary>
	/// Lays carpet on whichever of the two cells accepts it, but only when at least one of them is
	/// a carpet source. The origin is read from the slave's cell at this moment.
	/// </summary>
	public void SetSkill(BlockBase master_, BlockBase slave_)
	{
		_bbMaster = master_;
		_bbSlave = slave_;
		_bcOrigin = _bbSlave.boardcell;

		IsCarpet = _bbMaster.boardcell.IsCarpetSourceable() || _bbSlave.boardcell.IsCarpetSourceable();
		if(IsCarpet)
		{
			if(_bbMaster.boardcell.IsCarpetable())
				_bbMaster.boardcell.tile.SetCarpet();
			if(_bbSlave.boardcell.IsCarpetable())
				_bbSlave.boardcell.tile.SetCarpet();
		}
	}

	/// <summary>
	/// Releases the combine effect only if OnEffectDone has not already returned it to the pool.
	/// </summary>
	public override void Destroy()
	{
		if(_poolItem != null)
		{
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem = null;
		}

		_effect = null;
	}

	public override void Ignite()
	{
		isIgnited = true;

		_bStepDone = true;



		PlayStep0();
		DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_COMBINATION_DOUBLE_3X3, 0);
	}
	public override void UpdateMe(float delta_)
	{
		if(!isIgnited || isDone) return;

		switch(_intStep)
		{
		case 0: UpdateStep0(delta_); break;
		case 1: UpdateStep1(delta_); break;
		case 2: UpdateStep2(delta_); break;
		case 3: UpdateStep3(delta_); break;
		case 4: UpdateStep4(delta_); break;
		case 5: UpdateStep5(delta_); break;
		case 6: UpdateStep6(delta_); break;
		}
	}


	/// <summary>
	/// Holds both blocks for the skill and slides the master onto the slave. Only the Y tween
	/// reports completion; both tweens start together and last 0.1 s.
	/// </summary>
	private void PlayStep0()
	{
		_intStep = 0;

		_bStepDone = false;

		_bbMaster.SetHoldBySkill();
		_bbSlave.SetHoldBySkill();

		DOTween.To(new DOGetter<float>(this._bbMaster.GetX), new DOSetter<float>(this._bbMaster.SetX), _bbSlave.x, 0.1f);
		DOTween.To(new DOGetter<float>(this._bbMaster.GetY), new DOSetter<float>(this._bbMaster.SetY), _bbSlave.y, 0.1f).onComplete = PlayStep0Done;
	}
	private void UpdateStep0(float delta_)
	{
		if(_bStepDone)
		{
			PlayStep1();
		}
	}
	private void PlayStep0Done()
	{
		_bStepDone = true;
	}

	/// <summary>
	/// Hides both blocks and shows the combine effect at the origin cell's display position. Step 1
	/// ends on its 0.4 s timer, not on the animation, so the effect can still be playing while the
	/// first bombs go off.
	/// </summary>
	private void PlayStep1()
	{
		_intStep++;

		_bStepDone = false;

		_bbMaster.visible = false;
		_bbSlave.visible = false;

		_fTimer = 0.4f;


		_poolItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("SPECIALBLOCKCOMBINE");
		_effect = _poolItem.GetItem();
		DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_effect);
		DorteRiaAnimationManager.PlayMecanim(_effect.GetComponent<Animator>(), "PLAY", OnEffectDone);
		_effect.transform.localPosition = new Vector2(_bcOrigin.displayX, _bcOrigin.displayY);
	}
	private void OnEffectDone()
	{
		if(_poolItem != null)
		{
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem = null;
		}
		_effect = null;
	}
	private void UpdateStep1(float delta_)
	{
		if(_bStepDone)
		{
			PlayStep2();
		}

		_fTimer -= delta_;
		if(_fTimer <= 0)
		{
			// Unlike later steps, an expired timer here calls PlayStep2 at once through
			// PlayStep1Done. Step 2 therefore starts in this same frame instead of one update
			// later.
			PlayStep1Done();
		}
	}
	private void PlayStep1Done()
	{
		_bStepDone = true;
		PlayStep2();
	}
	
	/// <summary>
	/// Bomb at Row + 2 in the origin's column. The timer is set before the null check, so a
	/// position off the board only skips the bomb, and the chain still advances after 0.06 s.
	/// </summary>
	private void PlayStep2()
	{
		_intStep++;

		_bStepDone = false;

		_bbMaster.visible = false;
		_bbSlave.visible = false;

		_fTimer = 0.06f;

		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col, _bcOrigin.Row + 2);
		if(targetCell == null) return;
		DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill(this._board, targetCell, false, IsCarpet);
	}
	private void UpdateStep2(float delta_)
	{
		if(_bStepDone)
		{
			PlayStep3();
		}

		_fTimer -= delta_;
		if(_fTimer <= 0)
		{
			PlayStep2Done();
		}
	}
	private void PlayStep2Done()
	{
		_bStepDone = true;
	}
	
	private void PlayStep3()
	{
		_intStep++;

		_bStepDone = false;

		_bbMaster.visible = false;
		_bbSlave.visible = false;

		_fTimer = 0.06f;

		// Bomb at Row - 2. As in every step, a missing cell skips only the bomb.
		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col, _bcOrigin.Row - 2);
		if(targetCell == null) return;
		DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill(this._board, targetCell, false, IsCarpet);
	}
	/// <summary>
	/// PlayStep4 runs before the countdown below, so the new step's 0.06 s timer already loses this
	/// frame's delta. At 60 fps (delta about 0.0167), the timer reaches zero on its fourth update
	/// counting this one, and the step changes one update after that.
	/// </summary>
	private void UpdateStep3(float delta_)
	{
		if(_bStepDone)
		{
			PlayStep4();
		}

		
		
		
		_fTimer -= delta_;
		if(_fTimer <= 0)
		{
			PlayStep3Done();
		}
	}
	private void PlayStep3Done()
	{
		_bStepDone = true;
	}
	
	private void PlayStep4()
	{
		_intStep++;

		_bStepDone = false;

		_bbMaster.visible = false;
		_bbSlave.visible = false;

		_fTimer = 0.06f;

		// Bomb at Col - 2 in the origin's row.
		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 2, _bcOrigin.Row);
		if(targetCell == null) return;
		DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill(this._board, targetCell, false, IsCarpet);
	}
	private void UpdateStep4(float delta_)
	{
		if(_bStepDone)
		{
			PlayStep5();
		}

		
		
		_fTimer -= delta_;
		if(_fTimer <= 0)
		{
			PlayStep4Done();
		}
	}
	private void PlayStep4Done()
	{
		_bStepDone = true;
	}
	
	private void PlayStep5()
	{
		_intStep++;

		_bStepDone = false;

		_bbMaster.visible = false;
		_bbSlave.visible = false;

		_fTimer = 0.06f;

		// Bomb at Col + 2 in the origin's row.
		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 2, _bcOrigin.Row);
		if(targetCell == null) return;
		DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill(this._board, targetCell, false, IsCarpet);
	}
	private void UpdateStep5(float delta_)
	{
		if(_bStepDone)
		{
			PlayStep6();
		}

		
		
		_fTimer -= delta_;
		if(_fTimer <= 0)
		{
			PlayStep5Done();
		}
	}
	private void PlayStep5Done()
	{
		_bStepDone = true;
	}
	
	/// <summary>
	/// The four diagonal neighbours are each checked on their own, so a corner off the board does
	/// not stop the others.
	/// </summary>
	private void PlayStep6()
	{
		_intStep++;

		_bStepDone = false;

		_bbMaster.visible = false;
		_bbSlave.visible = false;

		_fTimer = 0.06f;

		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row - 1);
		if(targetCell != null)
			DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill(this._board, targetCell, false, IsCarpet);

		targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row + 1);
		if(targetCell != null)
			DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill(this._board, targetCell, false, IsCarpet);

		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row - 1);
		if(targetCell != null)
			DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill(this._board, targetCell, false, IsCarpet);

		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row + 1);
		if(targetCell != null)
			DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill(this._board, targetCell, false, IsCarpet);
	}
	/// <summary>
	/// Finish sets isDone, which makes UpdateMe stop dispatching from the next frame.
	/// </summary>
	private void UpdateStep6(float delta_)
	{
		if(_bStepDone)
		{
			Finish();
		}

		
		
		_fTimer -= delta_;
		if(_fTimer <= 0)
		{
			PlayStep6Done();
		}
	}
	private void PlayStep6Done()
	{
		_bStepDone = true;
	}

	/// <summary>
	/// Both blocks are terminated before the bonus bomb is put into the origin cell.
	/// </summary>
	private void Finish()
	{
		_bbMaster.SetTerminate(true);
		_bbSlave.SetTerminate(true);

		isDone = true;

		PlaceBonusBomb();
	}


	/// <summary>
	/// Allocates a BONUSBOMB block, links it and the origin cell in both directions, then calls
	/// ResetPosition on the cell.
	/// </summary>
	private void PlaceBonusBomb()
	{
		BlockBase bb = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.BONUSBOMB, null);
		_bcOrigin.AttachBlock(bb);
		bb.AssignBoardCell(_bcOrigin);
		_bcOrigin.ResetPosition();
	}
}
