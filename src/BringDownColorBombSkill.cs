/*
 * Picks up to five random normal blocks of another colour and sends a colour-bomb projectile from
 * the bring-down block at each, one every 0.05 seconds. SetSkill fixes the colour and Ignite
 * reserves the targets. UpdateMe launches the targets in order and, once the queue is empty, polls
 * the projectiles until every one is done. Finish then releases the source block and runs the drop
 * check on each replacement block.
 */
using UnityEngine;
using System.Collections.Generic;
using DorteRia;

public class BringDownColorBombSkill : GameSkillBase
{
	BringdownBlock _block;

	int _intColor;
	List <BlockBase> _listTargets;
	List <ColorBombProjectile> _listColorBombSkills;
	float _fTimer;

	public BringDownColorBombSkill(Board board_) : base(board_)
	{
		_listTargets = new List<BlockBase>();
		_listColorBombSkills = new List<ColorBombProjectile>();
	}

	public void SetSkill(BoardCell origin_, BringdownBlock block_)
	{
		_block = block_;
		_intColor = block_.color;
		// A colourless source block takes a colour from the game's drop table instead, so the
		// projectiles have a colour to convert to.
		if (_intColor == (int)E_BlockColor.NONE) {
			_intColor = SingletonForGameObject<GameState>.Instance.PickColorFromDropTable();
		}
	}

	public override void Destroy()
	{
	}

	public override void Ignite()
	{
		_fTimer = .05f;
		isIgnited = true;
		SetTargets();
	}

	public override void UpdateMe(float delta_)
	{
		if (!isIgnited || isDone)
			return;

		_fTimer -= delta_;
		if (_fTimer > 0)
			return;

		// The timer is not reset on this path, so once the queue is empty the finish check runs
		// every frame.
		if (_listTargets.Count == 0) {
			UpdateCheckFinish();
			return;
		}

		_fTimer = .05f;

		BlockBase _target = _listTargets[0];
		_listTargets.RemoveAt(0);
		Targeting(_target);
	}

	void UpdateCheckFinish()
	{
		for (int i = 0; i < _listColorBombSkills.Count; i++) {
			if (!_listColorBombSkills [i].isDone)
				return;
		}
		Finish();
	}
	void Finish()
	{
		isDone = true;
		_block.SetDone();

		for (int i = 0; i < _listColorBombSkills.Count; i++) {
			if (_listColorBombSkills [i].newblock != null) {
				_listColorBombSkills [i].newblock.CheckDrop ();
			}
		}

	}

	void Targeting(BlockBase target)
	{
		// Drops this skill's reservation. The projectile adds its own when it is thrown, so the
		// block stays reserved while it flies.
		target.countTargeted--;
		_listColorBombSkills.Add(Singleton<GameSkillManager>.Instance.AddColorBombProjectileSkill(_board, new Vector2(_block.x, _block.y), target, E_Blocktype.NORMAL, _intColor));
	}







	void SetTargets()
	{
		List <BlockBase> _listPool = _board.GetNormalBlocksMatchable();
		Utility.ShuffleList<BlockBase>(_listPool);
		for (int _i = 0; _i < _listPool.Count; _i++) {
			var _bb = _listPool [_i];
			// Only stable, unreserved blocks of a different colour qualify. Each one is reserved
			// and has its movement suspended until its projectile lands.
			if (_bb.IsStableState() && _bb.countTargeted == 0 && _bb.color != _intColor) {
				_listTargets.Add(_bb);
				_bb.countTargeted ++;
				_bb.SetSuspendMoving(true);
			}
			if (_listTargets.Count >= 5)
				return;
		}
	}
}
