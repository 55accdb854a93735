/*
 * Plays a combo of two blocks as a growing circular wave. A Spine animation plays at the midpoint
 * between the two blocks. Then a radius grows each frame, and every board cell whose distance from
 * that midpoint falls inside it is popped once. SetTargets records each cell's distance when the
 * animation starts, and UpdateStep2 compares those distances to the growing radius. Step 1 waits
 * for the animation to complete, step 2 runs the wave and terminates both blocks, and step 3
 * checks the completion flag before Finish sets isDone.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class SkillDoubleWildCombination : GameSkillBase
{
	private BlockBase _bbMaster;
	private BlockBase _bbSlave;
	private Vector3 _v2Origin;
	private BoardCell _bcOrigin;
	
	private int _intStep;
	private bool _bEffectDone;
	
	protected PoolItemContainer _poolItem = null;
	private GameObject _goSkin;
	protected SkeletonAnimation _skeletonSkin;//to dispose eventlistener

	private float _radius;

	private List<Target> _listTargets;

	public bool IsCarpet = false;

	public SkillDoubleWildCombination(Board board_) : base(board_)
	{

	}
	
	public void SetSkill(BlockBase master_, BlockBase slave_)
	{
		_bbMaster = master_;
		_bbSlave = slave_;

		// Midpoint example: master at (100, 0) and slave at (200, 0) give an origin of (150, 0).
		_v2Origin = new Vector2((_bbMaster.x + _bbSlave.x) / 2f, (_bbMaster.y + _bbSlave.y) / 2f);
		_v2Origin.z += -1000f;//set z depth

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
	/// Unsubscribes and releases only what AnimationState_Complete has not already cleaned up. Both
	/// methods null their fields, so the pool item is released at most once.
	/// </summary>
	public override void Destroy()
	{
		if(_skeletonSkin != null)
		{
			_skeletonSkin.AnimationState.Complete -=  AnimationState_Complete;
			_skeletonSkin = null;
		}
		if(_poolItem != null)
		{
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem = null;
		}
	}
	
	public override void Ignite()
	{
		isIgnited = true;

		PlayStep1();
		DorteRia.Singleton<GameSoundManager>.Instance.PlaySFX(E_SoundType.BLOCK_COMBINATION_DOUBLE_5X1, 0);

	}
	public override void UpdateMe(float delta_)
	{
		if(!isIgnited || isDone) return;

		switch(_intStep)
		{
		case 1: UpdateStep1(delta_); break;
		case 2: UpdateStep2(delta_); break;
		case 3: UpdateStep3(delta_); break;
		}
	}

	private void PlayStep1()
	{
		_intStep++;
		
		_bbMaster.SetHoldBySkill();
		_bbMaster.visible = false;

		_bbSlave.SetHoldBySkill();
		_bbSlave.visible = false;
		
		_bEffectDone = false;

		_poolItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("WILD_SPINE");
		_goSkin = _poolItem.GetItem();
		DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goSkin);
		_skeletonSkin = _goSkin.GetComponent<SkeletonAnimation>();
		_goSkin.transform.localPosition = _v2Origin;
		_skeletonSkin.AnimationState.Complete += AnimationState_Complete;
		// Track 0, not looping; the Complete handler unsubscribes itself on its first call and
		// sets _bEffectDone.
		_skeletonSkin.AnimationState.SetAnimation(0,"WILDPOPWILD", false);

		// The target list is built now from the board as it stands, so cells are measured before
		// the wave begins.
		SetTargets();

		DorteRia.Singleton<GameEffectManager>.Instance.AddWildWildBGEffect(_v2Origin.x, _v2Origin.y);
	}
	/// <summary>
	/// Runs when the Spine animation completes, and is the only place that sets _bEffectDone.
	/// </summary>
	private void AnimationState_Complete(Spine.TrackEntry trackEntry)
	{
		_bEffectDone = true;
		if(_skeletonSkin != null)
		{
			_skeletonSkin.AnimationState.Complete -=  AnimationState_Complete;
			_skeletonSkin = null;
		}
		if(_poolItem != null)
		{
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem = null;
		}
	}
	/// <summary>
	/// Visits every column and row position and keeps each cell that exists. Distance is the
	/// straight-line distance between the cell's display x and y and the origin; for example, a
	/// cell 30 units right of the origin and 40 units above it gets 50. The z offset of the origin
	/// plays no part.
	/// </summary>
	private void SetTargets()
	{
		_listTargets = new List<Target>();


		
		for(int i = 0; i < _board.rowCount; i++)
		{
			for(int j = 0; j < _board.colCount; j++)
			{
				BoardCell bc = _board.getBoardCellByPos(j, i);
				if(bc != null)
				{
					Target t = new Target();
					t.bc = bc;
					t.isChecked = false;
					t.distance = Mathf.Sqrt(Mathf.Pow((bc.displayX - _v2Origin.x), 2) +
					                        Mathf.Pow((bc.displayY - _v2Origin.y), 2));


					_listTargets.Add(t);
				}
			}
		}
		

	}
	private void UpdateStep1(float delta_)
	{
		if(_bEffectDone)
		{
			PlayStep1Done();
		}
	}
	private void PlayStep1Done()
	{
		PlayStep2();
	}

	private void PlayStep2()
	{
		_intStep++;

		DorteRia.Singleton<GameEffectManager>.Instance.ShakeBoard(false, 30);
	}
	/// <summary>
	/// _radius starts at 0 and grows by SKILL_WILDWILD_SPEED times delta each frame. For example,
	/// at a speed of 1000 per second and a delta of 0.02, it grows 20 per frame, so a cell at
	/// distance 50 is reached on the third frame (radius 60).
	/// </summary>
	private void UpdateStep2(float delta_)
	{
		_radius += GameSkillConfig.SKILL_WILDWILD_SPEED * delta_;

		Target target;

		bool _bDone = true;

		for(int i = 0; i < _listTargets.Count; i++)
		{
			target = _listTargets[i];
			// Each target is handled once; its flag stays set, so later frames skip it.
			if(target.isChecked) continue;

			if(target.distance < _radius)
			{
				target.isChecked = true;

				// A block is popped only when the cell is poppable. If a block is present but
				// cannot pop, the tile is not popped either because of the else-if, yet the tile
				// still glows and may get carpet.
				if (target.bc.block != null)
				{
					if (target.bc.IsPoppable())
					{
						target.bc.block.SetPopBySkill();
						DorteRia.Singleton<GameEffectManager>.Instance.ShakeBoard(false, 5);
					}
				}
				
				//Tile
				else if(target.bc.tile != null)
				{
					target.bc.tile.SetPop();
				}

				if(target.bc.tile != null)
				{
					target.bc.tile.PlayGlow();
				}

				if(IsCarpet && target.bc.IsCarpetable())
				{
					target.bc.tile.SetCarpet();
				}
			}
			else
			{
				// Any target still outside the radius keeps the wave running. When none is left,
				// including when the list is empty, the wave ends this frame.
				_bDone = false;
			}
		}

		if(_bDone)
		{
			PlayStep2Done();
		}
	}
	/// <summary>
	/// Both blocks are terminated only after the wave has reached every cell.
	/// </summary>
	private void PlayStep2Done()
	{
		_bbMaster.SetTerminate(true);
		_bbSlave.SetTerminate(true);
		
		PlayStep3();
	}
	
	private void PlayStep3()
	{
		_intStep++;
	}
	/// <summary>
	/// _bEffectDone was set during step 1 and nothing clears it afterwards, so this step finishes
	/// on its first update.
	/// </summary>
	private void UpdateStep3(float delta_)
	{
		if(_bEffectDone)
		{
			PlayStep3Done();
		}
	}
	private void PlayStep3Done()
	{
		Finish();

	}

	private void Finish()
	{
		isDone = true;
	}



	/// <summary>
	/// One record per board cell: the cell, its fixed distance from the origin, and whether the
	/// wave has handled it.
	/// </summary>
	private class Target
	{
		public BoardCell bc;
		public float distance;
		public bool isChecked;
	}

}
