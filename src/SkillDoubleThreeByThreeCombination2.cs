/*
 * Shorter version of the double combo. It slides the master onto the slave, queues one
 * AddBombSkill2 at the slave's cell, and after a 0.06 s countdown terminates both blocks and puts
 * a BIGBONUSBOMB block in that cell. UpdateMe handles only steps 1 and 2. PlayStep1 raises
 * _intStep from its initial 0, so it must run once, from Ignite.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

public class SkillDoubleThreeByThreeCombination2 : GameSkillBase
{
	private BlockBase _bbMaster;
	private BlockBase _bbSlave;
	private BoardCell _bcOrigin;

	private int _intStep;
	private bool _bStepDone;

	private GameObject _effect;
	private bool _bEffectDone;
	
	private float _fTimer;

	public bool IsCarpet = false;

	public SkillDoubleThreeByThreeCombination2(Board board_) : base(board_)
	{
		
	}

	public void SetSkill(BlockBase master_, BlockBase slave_)
	{
		_bbMaster = master_;
		_bbSlave = slave_;
		// The bomb and the final bonus block both use this cell, read when SetSkill is called.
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
	}
	public override void UpdateMe(float delta_)
	{
		if(!isIgnited || isDone) return;

		switch(_intStep)
		{
		case 1: UpdateStep1(delta_); break;
		case 2: UpdateStep2(delta_); break;
		}
	}


	private void PlayStep1()
	{
		_intStep++;
		
		_bStepDone = false;
		
		_bbMaster.SetHoldBySkill();
		_bbSlave.SetHoldBySkill();
		

		// Only the Y tween's completion sets the flag; both tweens last 0.1 s.
		DOTween.To(new DOGetter<float>(this._bbMaster.GetX), new DOSetter<float>(this._bbMaster.SetX), _bbSlave.x, 0.1f);
		DOTween.To(new DOGetter<float>(this._bbMaster.GetY), new DOSetter<float>(this._bbMaster.SetY), _bbSlave.y, 0.1f).onComplete = PlayStep1Done;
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
	
	private void PlayStep2()
	{
		_intStep++;
		
		_bStepDone = false;
		
		_bbMaster.visible = false;
		_bbSlave.visible = false;

		_fTimer = 0.06f;

		// The bomb is queued at the origin with IsCarpet. The 0.06 s timer set above, not the
		// bomb, decides when step 2 ends.
		DorteRia.Singleton<GameSkillManager>.Instance.AddBombSkill2(_board, _bcOrigin, IsCarpet);
	}

	/// <summary>
	/// Once the flag is set, Finish sets isDone and UpdateMe stops calling this method.
	/// </summary>
	private void UpdateStep2(float delta_)
	{
		if(_bStepDone)
		{
			Finish();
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

	private void Finish()
	{
		_bbMaster.SetTerminate(true);
		_bbSlave.SetTerminate(true);
		
		isDone = true;
		
		PlaceBonusBomb();
	}
	/// <summary>
	/// Same steps as the bonus bomb placement in the longer combo, but with a BIGBONUSBOMB block.
	/// </summary>
	private void PlaceBonusBomb()
	{
		BlockBase bb = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.BIGBONUSBOMB, null);
		_bcOrigin.AttachBlock(bb);
		bb.AssignBoardCell(_bcOrigin);
		_bcOrigin.ResetPosition();
	}
}
