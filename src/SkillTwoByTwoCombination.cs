/*
 * Plays the merge of two special blocks as a four-step state machine that UpdateMe drives once per
 * frame. Ignite freezes the board and slides the master block onto the slave. A pooled combine
 * effect then plays while both blocks are marked terminated. After 0.4 seconds every near and
 * diagonal neighbour of the slave's cell is popped or glowed, and three plane skills are queued
 * from that cell. A final 1.0 second wait ends with the board unfrozen and isDone set. _intStep
 * and _bStepDone pass control from the tween or timer that ends a step to the per-frame poll that
 * starts the next.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SkillTwoByTwoCombination : GameSkillBase
{
    private PoolItemContainer _poolItem;
    private GameObject _effect;	

	private BlockBase _bbMaster;
	private BlockBase _bbSlave;
    /// <summary>
    /// Cell the slave stood on when SetSkill ran; the effect's neighbour pops, carpet and planes
    /// all centre on it.
    /// </summary>
    private BoardCell _bcOrigin;

	private float _fTimer;
	private int _intStep;
	private bool _bStepDone; 

    /// <summary>
    /// True when either of the two cells is a carpet source; it is handed to the three plane skills
    /// and spreads carpet to every carpetable cell the combo touches.
    /// </summary>
    public bool IsCarpet;

    public SkillTwoByTwoCombination(Board board_)
        : base(board_)
    {

    }

    /// <summary>
    /// Must run before Ignite, since every step reads the blocks and origin stored here. Carpet is
    /// laid on both blocks' cells at once, before any animation starts.
    /// </summary>
    public void SetSkill(BlockBase master_, BlockBase slave_)
    {
        _bbMaster = master_;
        _bbSlave = slave_;
        _bcOrigin = _bbSlave.boardcell;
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
    }

	/// <summary>
	/// Returns the combine effect to the pool if OnEffectDone has not already done so; nulling
	/// _poolItem in both places stops a second release.
	/// </summary>
	override public void Destroy()
	{
        if (_poolItem != null)
        {
            DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }
        _effect = null;
	}

	override public void Ignite()
	{    
		// The board stays frozen until Finish clears the flag at the end of step 4.
		DorteRia.SingletonForGameObject<GameState>.Instance.IsBoardFreeze = true;

		isIgnited = true;
        // PlayStep1 clears this again and moves _intStep from 0 to 1, so the first UpdateMe runs
        // step 1.
        _bStepDone = true;
        PlayStep1();

        DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_COMBINATION_DOUBLE_2X2, 0);
    }

	override public void UpdateMe(float delta_)
	{
		if(isIgnited == false || isDone == true)
			return;

		switch(_intStep)
		{
		case 1:	UpdateStep1(delta_); break;
		case 2:	UpdateStep2(delta_); break;
		case 3:	UpdateStep3(delta_); break;
		case 4:	UpdateStep4(delta_); break;
		}
	}

    private void PlayStep1()
    {
        _intStep++;
        _bStepDone = false;

        // Both tweens last 0.1 seconds and run together, so only the Y tween's completion is used
        // to end step 1.
        DOTween.To(_bbMaster.GetX, _bbMaster.SetX, _bbSlave.x, 0.1f);
        DOTween.To(_bbMaster.GetY, _bbMaster.SetY,
                     _bbSlave.y,
                     0.1f).onComplete = PlayStep1Done;
    }

    private void UpdateStep1(float delta_)
    {
        if (_bStepDone == true)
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

        _bbSlave.SetTerminate(true);
        _bbMaster.SetTerminate(true);


        // Step 2 lasts this long; the effect animation ending earlier or later does not change it.
        _fTimer = 0.4f;

        _poolItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("SPECIALBLOCKCOMBINE");
        _effect = _poolItem.GetItem();
        DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_effect);
        DorteRiaAnimationManager.PlayMecanim(_effect.GetComponent<Animator>(), "PLAY", OnEffectDone);

        // Placed on the slave's position, where the master now sits.
        _effect.transform.localPosition = new Vector3(_bbSlave.x, _bbSlave.y);       
    }

    private void OnEffectDone()
    {
        if (_poolItem != null)
        {
            DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
            _poolItem = null;
        }
        _effect = null;
    }

    private void UpdateStep2(float delta_)
    {
        if (_bStepDone == true)
        {
            PlayStep3();
        }

        // The flag is checked before the countdown, so PlayStep3 runs on the frame after the timer
        // reaches zero, roughly frame 25 at 60 frames a second.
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

        // With no origin the step only marks itself done, so the skill still runs to Finish
        // without popping anything.
        if (_bcOrigin == null)
        {
            _bStepDone = true;
            return;
        }

        List<BoardCell> list = _bcOrigin.listNearBoardCell;
        foreach(BoardCell cell in list)
        {
            // Every neighbour glows; only cells that report poppable also have their block popped
            // by the combine.
            if (cell.IsPoppable() == true)
            {
                cell.block.SetPopByCombine();
                cell.tile.PlayGlow();
            }
            else
            {
                cell.tile.PlayGlow();
            }

            if (IsCarpet)
            {
                if (cell.IsCarpetable() == true)
                {
                    cell.tile.SetCarpet();
                }
            }
            
        }
        // The same handling is repeated for the diagonal neighbours, covering the full ring around
        // the origin.
        list = _bcOrigin.listDiagnalBoardCell;
        foreach (BoardCell cell in list)
        {
            if (cell.IsPoppable() == true)
            {
                cell.block.SetPopByCombine();
                cell.tile.PlayGlow();
            }
            else
            {
                cell.tile.PlayGlow();
            }

            if (IsCarpet)
            {
                if (cell.IsCarpetable() == true)
                {
                    cell.tile.SetCarpet();
                }
                
            }
            
        }

        DorteRia.Singleton<GameEffectManager>.Instance.AddPlaneTakeOffEffect(_bcOrigin.displayX, _bcOrigin.displayY, true);
        // Three identical plane skills are queued from the origin, each carrying the carpet flag.
        DorteRia.Singleton<GameSkillManager>.Instance.AddNormalPlaneSkill(_board, _bcOrigin, IsCarpet, true);
        DorteRia.Singleton<GameSkillManager>.Instance.AddNormalPlaneSkill(_board, _bcOrigin, IsCarpet, true);
        DorteRia.Singleton<GameSkillManager>.Instance.AddNormalPlaneSkill(_board, _bcOrigin, IsCarpet, true);
        
        // Step 3 completes inside this call, so step 4 starts on the next UpdateMe.
        PlayStep3Done();
    }

    private void UpdateStep3(float delta_)
    {
        if (_bStepDone == true)
        {
            PlayStep4();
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
        // Fixed one second tail before the board is unfrozen.
        _fTimer = 1.0f;
    }

    private void UpdateStep4(float delta_)
    {
        if(_bStepDone == true)
        {
            Finish();
        }

        _fTimer -= delta_;
        if (_fTimer <= 0)
        {
            PlayStep4Done();
        }
    }

    private void PlayStep4Done()
    {
        _bStepDone = true;
    }

    private void Finish()
    {
        DorteRia.SingletonForGameObject<GameState>.Instance.IsBoardFreeze = false;        
        isDone = true;
    }
}
