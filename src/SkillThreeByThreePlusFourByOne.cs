/*
 * Plays a combo of two blocks by clearing three rows and then three columns centred on the slave's
 * cell. Meanwhile, up to eight neighbouring blocks are pulled into that cell, shrunk and made
 * invincible. After Ignite, UpdateMe runs steps 1 to 4 in order: the master slides onto the slave,
 * a combine effect plays for 0.35 s, horizontal removals run for 0.3 s, and vertical removals run
 * for 0.45 s. The neighbour cells stay owned from step 1 until step 4's timer runs out. The skill
 * ends only when that timer and the effect animation have both finished.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;

public class SkillThreeByThreePlusFourByOne : GameSkillBase
{
	private BlockBase _bbMaster;
	private BlockBase _bbSlave;
	private BoardCell _bcOrigin;

	private int _intStep;
	private bool _bStepDone;

	private PoolItemContainer _poolItem = null;
	private GameObject _effect;
	private bool _bEffectDone;
	
	private float _fTimer;

	public bool IsCarpet = false;

	/// <summary>
	/// Blocks gathered from neighbour cells; ReleaseNearbyBlock restores each one and
	/// soft-terminates it.
	/// </summary>
	private List<BlockBase> _listSuspended = new List<BlockBase>();
	/// <summary>
	/// Neighbour cells marked owned in step 1; RelaseNearbyCells releases them and empties the
	/// list.
	/// </summary>
	private List<BoardCell> _listOwned = new List<BoardCell>();
	
	public SkillThreeByThreePlusFourByOne(Board board_) : base(board_)
	{
		
	}
	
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
	
	public override void Destroy()
	{
		
	}
	
	public override void Ignite()
	{
		isIgnited = true;

		_bStepDone = true;

		PlayStep1();
		DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_COMBINATION_3X3_4X1, 0);

	}
	public override void UpdateMe(float delta_)
	{
		if(!isIgnited || isDone) return;
		
		switch(_intStep)
		{
		case 1: UpdateStep1(delta_); break;
		case 2: UpdateStep2(delta_); break;
		case 3: UpdateStep3(delta_); break;
		case 4: UpdateStep4(delta_); break;
		}
	}
	
	
	/// <summary>
	/// Gathering runs in the same frame the slide starts, so the neighbour cells are owned from the
	/// first step.
	/// </summary>
	private void PlayStep1()
	{
		_intStep++;
		
		_bStepDone = false;
		
		_bbMaster.SetHoldBySkill();
		_bbSlave.SetHoldBySkill();
		
		DOTween.To(new DOGetter<float>(this._bbMaster.GetX), new DOSetter<float>(this._bbMaster.SetX), _bbSlave.x, 0.1f);
		DOTween.To(new DOGetter<float>(this._bbMaster.GetY), new DOSetter<float>(this._bbMaster.SetY), _bbSlave.y, 0.1f).onComplete = PlayStep1Done;

		GatherAndSetInvincibleNearByBlock();
	}
	private void UpdateStep1(float delta_)
	{
		if(_bStepDone)
		{
			PlayStep2();
		}
	}
	private void PlayStep1Done()
	{
		_bStepDone = true;
	}
	
	/// <summary>
	/// _bEffectDone is cleared here and set by OnEffectDone. Step 4 reads it, so the skill cannot
	/// end before the combine animation finishes, whatever the timers say.
	/// </summary>
	private void PlayStep2()
	{
		_intStep++;
		
		_bStepDone = false;
		
		_bbMaster.visible = false;
		_bbSlave.visible = false;
		
		_fTimer = 0.35f;
		
		_bEffectDone = false;

		_poolItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("SPECIALBLOCKCOMBINE");
		_effect = _poolItem.GetItem();
		DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_effect);
		DorteRiaAnimationManager.PlayMecanim(_effect.GetComponent<Animator>(), "PLAY", OnEffectDone);
		_effect.transform.localPosition = new Vector2(_bcOrigin.displayX, _bcOrigin.displayY);
	}
	/// <summary>
	/// Returns the pool item once and marks the animation as finished for UpdateStep4.
	/// </summary>
	private void OnEffectDone()
	{
		_bEffectDone = true;

		if(_poolItem != null)
		{
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem = null;
		}
		_effect = null;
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
	
	/// <summary>
	/// Queues horizontal removal on the origin's row and on Row - 1 and Row + 1 where those cells
	/// exist, a band three rows tall. The two blocks stay hidden from step 2.
	/// </summary>
	private void PlayStep3()
	{
		_intStep++;
		
		_bStepDone = false;
		

		_fTimer = 0.3f;

		DorteRia.Singleton<GameSkillManager>.Instance.AddHorizontalRemoveSkill(this._board, _bcOrigin, false, IsCarpet, 0f, 0f, false, false, false);
		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col, _bcOrigin.Row - 1);
		if(targetCell != null)
		{
			DorteRia.Singleton<GameSkillManager>.Instance.AddHorizontalRemoveSkill(this._board, targetCell, false, IsCarpet, 0f, 0f, false, false, false);
		}
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col, _bcOrigin.Row + 1);
		if(targetCell != null)
		{
			DorteRia.Singleton<GameSkillManager>.Instance.AddHorizontalRemoveSkill(this._board, targetCell, false, IsCarpet, 0f, 0f, false, false, false);
		}
	}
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
	
	/// <summary>
	/// Same pattern for columns: the origin column, plus Col - 1 and Col + 1 where they exist. The
	/// gathered blocks lose their invincibility and are soft-terminated right after these removals
	/// are queued. Their cells stay owned until the 0.45 s timer ends.
	/// </summary>
	private void PlayStep4()
	{

		_intStep++;
		
		_bStepDone = false;
		
		_fTimer = 0.45f;

		DorteRia.Singleton<GameSkillManager>.Instance.AddVerticalRemoveSkill(this._board, _bcOrigin, false, IsCarpet, 0f, 0f, false, false, false);
		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row);
		if(targetCell != null)
		{
			DorteRia.Singleton<GameSkillManager>.Instance.AddVerticalRemoveSkill(this._board, targetCell, false, IsCarpet, 0f, 0f, false, false, false);
		}
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row);
		if(targetCell != null)
		{
			DorteRia.Singleton<GameSkillManager>.Instance.AddVerticalRemoveSkill(this._board, targetCell, false, IsCarpet, 0f, 0f, false, false, false);
		}

		ReleaseNearbyBlock();
	}
	/// <summary>
	/// Finish needs both flags. If the timer ends first, the skill waits for the effect; if the
	/// effect ends first, it waits for the timer.
	/// </summary>
	private void UpdateStep4(float delta_)
	{
		if(_bEffectDone && _bStepDone)
		{
			Finish();
		}

		// Stops the countdown once the flag is set. This way PlayStep4Done, which releases cells
		// and terminates both blocks, runs only once while the skill waits for the effect.
		if(_bStepDone) return;

		
		_fTimer -= delta_;
		if(_fTimer <= 0)
		{
			PlayStep4Done();
		}
	}
	/// <summary>
	/// Cells are released before the two blocks are terminated.
	/// </summary>
	private void PlayStep4Done()
	{
		RelaseNearbyCells();
		
		_bbMaster.SetTerminate(true);
		_bbSlave.SetTerminate(true);
		_bStepDone = true;
	}
	private void Finish()
	{
		isDone = true;
	}

	/// <summary>
	/// The offsets cover the eight cells around the origin but not the origin itself. Positions off
	/// the board give null, which the callee ignores.
	/// </summary>
	private void GatherAndSetInvincibleNearByBlock()
	{
		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row - 1);
		SetGatherAndInvincibleBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row);
		SetGatherAndInvincibleBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row + 1);
		SetGatherAndInvincibleBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col, _bcOrigin.Row - 1);
		SetGatherAndInvincibleBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col, _bcOrigin.Row + 1);
		SetGatherAndInvincibleBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row - 1);
		SetGatherAndInvincibleBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row);
		SetGatherAndInvincibleBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row + 1);
		SetGatherAndInvincibleBlockOnBoardCell(targetCell);
	}
	/// <summary>
	/// Every existing neighbour cell is owned, even when its block is skipped. A block is left
	/// alone if it cannot drop, is a SpecialBlockBase, is BRINGDOWN, or is the master, whose cell
	/// can be one of the neighbours. Other blocks move to the slave's position in 0.1 s with an
	/// InBack ease. After a 0.2 s delay they shrink to scale 0 over 0.6 s, reaching 0 at 0.8 s.
	/// </summary>
	private void SetGatherAndInvincibleBlockOnBoardCell(BoardCell bc)
	{
		if(bc != null)
		{
			bc.SetOwned();
			_listOwned.Add(bc);
		}

		if(bc != null && bc.block != null)
		{
			if(!bc.block.IsDroppable() ||
			   bc.block is SpecialBlockBase ||
			   bc.block.type == E_Blocktype.BRINGDOWN ||
			   bc.block == _bbMaster) return;
			
			DOTween.To(new DOGetter<float>(bc.block.GetScale), new DOSetter<float>(bc.block.SetScale), 0f, 0.6f).SetDelay(0.2f);
			DOTween.To(new DOGetter<float>(bc.block.GetX), new DOSetter<float>(bc.block.SetX), _bbSlave.x, 0.1f).SetEase(Ease.InBack);
			DOTween.To(new DOGetter<float>(bc.block.GetY), new DOSetter<float>(bc.block.SetY), _bbSlave.y, 0.1f).SetEase(Ease.InBack);
			
			bc.block.SetInvinsibleByExternal();


			// Only blocks that reach this line are restored and soft-terminated in
			// ReleaseNearbyBlock.
			_listSuspended.Add(bc.block);

		}
	}
	/// <summary>
	/// Walks the same eight neighbours but only calls SetSuspendMoving(true) on their blocks. It
	/// does no filtering and takes no ownership, and adds the blocks to the same _listSuspended.
	/// </summary>
	private void SuspendNearbyBlocks()
	{
		BoardCell targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row - 1);
		SuspendBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row);
		SuspendBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col - 1, _bcOrigin.Row + 1);
		SuspendBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col, _bcOrigin.Row - 1);
		SuspendBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col, _bcOrigin.Row + 1);
		SuspendBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row - 1);
		SuspendBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row);
		SuspendBlockOnBoardCell(targetCell);
		targetCell = _board.getBoardCellByPos(_bcOrigin.Col + 1, _bcOrigin.Row + 1);
		SuspendBlockOnBoardCell(targetCell);
	}
	private void SuspendBlockOnBoardCell(BoardCell bc)
	{
		if(bc != null && bc.block != null)
		{
			bc.block.SetSuspendMoving(true);
			
			_listSuspended.Add(bc.block);
		}
	}
	/// <summary>
	/// Sets scale back to 1, lifts the invincibility set during gathering, then soft-terminates
	/// each block.
	/// </summary>
	private void ReleaseNearbyBlock()
	{
		foreach(BlockBase bb in _listSuspended)
		{
			bb.Scale = 1f;
			bb.SetUninvinsibleByExternal();
			bb.SetSoftTerminate();
		}
	}
	/// <summary>
	/// Each cell is de-owned first. Then, unless isTemporaryOwned is set, the board's onEmpty is
	/// called for it. Clearing the list means a second call does nothing.
	/// </summary>
	private void RelaseNearbyCells()
	{
		foreach(BoardCell bc in _listOwned)
		{
			bc.SetDeOwned();

			if(!bc.isTemporaryOwned)
			{
				bc._board.onEmpty(bc);
			}
		}
		_listOwned.Clear();
	}
}
