/*
 * Pops the cells next to the origin, optionally shows a take-off effect, and hands off to a
 * two-by-two projectile skill, all within Ignite. The skill marks itself done right after the
 * hand-off, so UpdateMe has nothing to do.
 */
using UnityEngine;
using System.Collections.Generic;
using DorteRia;

public class SkillNormalPlane : GameSkillBase
{
	BoardCell _origin;
	BoomerangBlock _source;
	BoardCell _bcTarget; 
	BlockBase _bbTarget;
	GameObject _effect = null;

	Vector2 _v2ThrowDir;

	public bool IsCarpet = false;
	bool _bNoEffect;
	public SkillNormalPlane(Board board_) : base(board_)
	{
	}

	public void SetSkill(BoardCell origin_, bool iscarpet_, bool noeffect_)
	{
		_origin = origin_;
		// Carpet spreads if the origin can source it, if the caller asks for it, or if the origin
		// block was popped by something carpeted. The flag is also passed on to the projectile.
		IsCarpet = origin_.IsCarpetSourceable() || iscarpet_ ||
		(origin_.block != null && origin_.block.IsPopBySomthingCarpeted == true);
		_bNoEffect = noeffect_;

	}

	public override void Destroy()
	{
	}

	public override void Ignite()
	{
		isIgnited = true;
		PopNearBlocks();
		ThrowBoomerang();
	}

	public override void UpdateMe(float delta_)
	{
	}

	void PopNearBlocks()
	{

		if(!_bNoEffect)
			Singleton<GameEffectManager>.Instance.AddPlaneTakeOffEffect(_origin.displayX, _origin.displayY, false);
		if (IsCarpet && _origin.IsCarpetable())
			_origin.tile.SetCarpet();
		List<BoardCell> _listnear = _origin.listNearBoardCell;
		foreach(var _bc in _listnear) {
			if(_bc.tile != null) {
			_bc.tile.PlayGlow();
		}
		if (IsCarpet && _bc.IsCarpetable())
			_bc.tile.SetCarpet();
		if(_bc != null && _bc.IsPoppable())
		{
				_bc.block.SetPopBySkill();
		}
		}
	}

	void ThrowBoomerang()
	{
		Singleton<GameSkillManager>.Instance.AddTwoByTwoProjectileSkill(_board, _origin, false, IsCarpet);
		isDone = true;

	}





}
