/*
 * Pops the 3x3 area around a cell, pushes the blocks in the surrounding ring outward, and releases
 * the popped cells after 0.4 seconds. Ignite does all the popping and knockback at once. UpdateMe
 * only counts the timer down to Finish, which de-owns every claimed cell and reports it empty
 * unless it is still temporarily owned.
 */
using UnityEngine;
using System.Collections.Generic;
using DorteRia;

public class SkillBomb : GameSkillBase
{
	int _intOriginCol;
	int _intOriginRow;
	public BoardCell origin;
	float _fTimer;
	public bool IsCarpet = false;

	int[,] _listCodinates = new int[,] {
		{ -1, 1 }, { -1, 0 }, { -1, -1 }, { 0, -1 }, { 0, 1 }, { 1, -1 }, { 1, 0 }, { 1, 1 }};

	/// <summary>
	/// The 16 cells on the border of the 5x5 square around the origin, each given as a column and
	/// row offset.
	/// </summary>
	int[,] _listKnockbacks = new int[,] {
		{ -2, 2 }, { -2, 1 }, { -2, 0 }, { -2, -1 }, { -2, -2 }, { 2, 2 }, { 2, 1 }, { 2, 0 }, { 2, -1 }, { 2, -2 }, { -1, 2 }, { 0, 2 }, { 1, 2 }, { -1, -2 }, { 0, -2 }, { 1, -2 }};
	
	List<BoardCell> _listTargetCells = new List<BoardCell>();

	public SkillBomb(Board board_) : base(board_)
	{
	}

	public void SetSkill(BoardCell origin_, bool iscarpet_)
	{
		origin = origin_;
		_intOriginCol = origin_.Col;
		_intOriginRow = origin_.Row;
		IsCarpet = iscarpet_;
	}

	public override void Destroy()
	{
	}

	public override void Ignite()
	{
		BoardCell _bc;

		_bc = _board.getBoardCellByPos(_intOriginCol, _intOriginRow);
		if (_bc != null && _bc.tile != null)
			_bc.tile.PlayGlow();


		if (IsCarpet && _bc.IsCarpetable())
			_bc.tile.SetCarpet();

		for (int _i = 0; _i < 8; _i++) {
			_bc = _board.getBoardCellByPos(_intOriginCol + _listCodinates [_i, 0],  _intOriginRow + _listCodinates [_i, 1]);
			if (_bc == null)
				continue;

			// Each claimed cell is recorded so that Finish can de-own exactly these cells.
			_bc.SetOwned();
			_listTargetCells.Add(_bc);
			if (_bc.tile != null) {
				_bc.tile.PlayGlow();
				if (_bc.block == null) {
					_bc.tile.SetPopByBomb();
				}
			}

			if (_bc.IsPoppable()) {
				_bc.block.SetPopByBomb(this);
			}

			if (IsCarpet && _bc.IsCarpetable())
				_bc.tile.SetCarpet();
		}

		KnockBack ();

		isIgnited = true;
		isDone = false;
		_fTimer = .4f;
	}

	public override void UpdateMe(float delta_)
	{
		if (!isIgnited || isDone)
			return;

		_fTimer -= delta_;
		if (_fTimer <= 0) {
			Finish();
		}
	}

	void Finish()
	{
		isDone = true;


		foreach (var _bc in _listTargetCells) {
			_bc.SetDeOwned();
			if (!_bc.isTemporaryOwned)
				_bc._board.onEmpty(_bc);
		}
		_listTargetCells.Clear();
	}

	void KnockBack()
	{
		BoardCell _bc;
		// The push direction is the cell's offset from the origin. For example, the cell at offset
		// (-2, 2) is pushed along (-2, 2) with strength 800.
		for (int _i = 0; _i < 16; _i++) {
			_bc = _board.getBoardCellByPos(_intOriginCol + _listKnockbacks [_i, 0], _intOriginRow + _listKnockbacks [_i, 1]);
			if (_bc != null && _bc.block != null) {
				_bc.block.SetKnockBack(new Vector2(_listKnockbacks [_i, 0], _listKnockbacks [_i, 1]), 800);
			}
		}
	}


}
