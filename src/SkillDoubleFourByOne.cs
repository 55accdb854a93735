/*
 * Combines two special blocks. The master slides onto the slave, and both hide while a combine
 * effect plays at the slave's cell. A vertical and a horizontal line clear then fire from that
 * cell, and a bonus bomb block is placed there. _intStep selects which update runs, and it is
 * advanced by _bStepDone, the tween callback and the 0.4 and 0.2 second timers. The skill finishes
 * only after step 3 has terminated the master and the effect animation has ended.
 */
using UnityEngine;
using DorteRia;
using DG.Tweening;

public class SkillDoubleFourByOne : GameSkillBase
{
	BlockBase _bbMaster;
	BlockBase _bbSlave;
	BoardCell _bcOrigin; 

	int _intStep;
	bool _bStepDone;

	PoolItemContainer _poolItem;
	GameObject _effect;
	bool _bEffectDone;

	float _fTimer;

	public bool IsCarpet = false;

	public SkillDoubleFourByOne(Board board_) : base(board_)
	{
	}

	public void SetSkill(BlockBase master_, BlockBase slave_)
	{
		_bbMaster = master_;
		_bbSlave = slave_;
		_bcOrigin = _bbSlave.boardcell;
		// Carpet applies if either block's cell can source it, and both cells are carpeted
		// straight away, before Ignite.
		IsCarpet = _bbMaster.boardcell.IsCarpetSourceable() || _bbSlave.boardcell.IsCarpetSourceable();
		if (IsCarpet)
		{
			if (_bbMaster.boardcell.IsCarpetable())
				_bbMaster.boardcell.tile.SetCarpet();
			if (_bbSlave.boardcell.IsCarpetable())
				_bbSlave.boardcell.tile.SetCarpet();
		}
	}

	public override void Destroy()
	{
		if (_poolItem != null) {
			SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem = null;
		}
		_effect = null;
	}

	public override void Ignite()
	{
		isIgnited = true;
		_bStepDone = true;
		PlayStep1();

		Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_COMBINATION_DOUBLE_4X1);
	}

	public override void UpdateMe(float delta_)
	{
		if (!isIgnited || isDone)
			return;

		switch (_intStep) {
		case 1:
			UpdateStep1 (delta_);
			break;
		case 2:
			UpdateStep2 (delta_);
			break;
		case 3:
			UpdateStep3 (delta_);
			break;
		}
	}

	void PlayStep1()
	{

		_intStep++;
		_bStepDone = false;
		_bbMaster.SetHoldBySkill();
		_bbSlave.SetHoldBySkill();
		// The master is tweened onto the slave over 0.1 seconds. Only the Y tween's completion
		// marks step 1 done.
		DOTween.To (_bbMaster.GetX, _bbMaster.SetX, _bbSlave.x, .1f);
		DOTween.To (_bbMaster.GetY, _bbMaster.SetY, _bbSlave.y, .1f).onComplete = PlayStep1Done;

	}

	void UpdateStep1(float delta_)
	{
		if (_bStepDone)
			PlayStep2 ();
	}

	void PlayStep1Done()
	{
		_bStepDone = true;
	}

	void PlayStep2()
	{

		_intStep++;
		_bStepDone = false;
		_bbMaster.visible = false;
		_bbSlave.visible = false;
		// Step 2 ends on this timer, independent of the effect animation, which _bEffectDone
		// tracks separately.
		_fTimer = .4f;
		_bEffectDone = false;


		_poolItem = SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("SPECIALBLOCKCOMBINE");
		_effect = _poolItem.GetItem();
		Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_effect);
		DorteRiaAnimationManager.PlayMecanim(_effect.GetComponent<Animator>(), "PLAY", OnEffectDone);
		_effect.transform.localPosition = new Vector2(_bcOrigin.displayX, _bcOrigin.displayY);
	}

	void OnEffectDone()
	{
		_bEffectDone = true;

		if (_poolItem != null) {
			SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem = null;
		}
		_effect = null;
	}

	void UpdateStep2(float delta_)
	{
		if (_bStepDone)
			PlayStep3 ();
		_fTimer -= delta_;
		if (_fTimer <= 0) {
			PlayStep2Done ();
		}
	}

	void PlayStep2Done()
	{
		_bStepDone = true;
		PlayStep3();
	}

	void PlayStep3()
	{
		_intStep++;
		_bStepDone = false;
		_fTimer = .2f;
		Singleton<GameSkillManager>.Instance.AddVerticalRemoveSkill(_board, _bcOrigin, false, IsCarpet, 0, 0, false, false, false);
		Singleton<GameSkillManager>.Instance.AddHorizontalRemoveSkill(_board, _bcOrigin, false, IsCarpet, 0, 0, false, false, false);
		// The slave is terminated before the bonus bomb takes its cell. The master stays until
		// step 3's timer runs out.
		_bbSlave.SetTerminate(true);
		PlaceBonusBomb();
	}

	void UpdateStep3(float delta_)
	{
		// Finish needs both the master's termination and the end of the effect. Because this check
		// comes before the countdown, Finish happens at the earliest on the frame after
		// PlayStep3Done.
		if (_bStepDone && _bEffectDone)
			Finish ();
		_fTimer -= delta_;
		if (_fTimer <= 0) {
			PlayStep3Done ();
		}
	}

	void PlayStep3Done()
	{
		if (_bStepDone)
			return;
		_bbMaster.SetTerminate(true);
		_bStepDone = true;
	}

	void PlaceBonusBomb()
	{
		BlockBase _bb = Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.BONUSBOMB, null);
		_bcOrigin.AttachBlock(_bb);
		_bb.AssignBoardCell(_bcOrigin);
		_bcOrigin.ResetPosition(); 
	}


	void Finish()
	{
		isDone = true;
	}
}
