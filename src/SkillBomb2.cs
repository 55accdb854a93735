/*
 * Pops a bomb blast in two waves. The first wave hits the eight cells around the origin; 0.13
 * seconds later the second wave hits up to twelve cells on the next ring out, and 0.3 seconds
 * after that every claimed cell is released. Outward spread is decided per first-ring neighbour: a
 * shield block in a neighbour stops the second wave behind it, and a wood block stops carpet from
 * spreading behind it. The first phase fills the second-wave and carpet lists, the second phase
 * consumes them, and UpdateMe sequences the phases with one shared timer.
 */
using UnityEngine;
using System.Collections.Generic;
using DorteRia;

public class SkillBomb2 : GameSkillBase
{
	int _intOriginCol;
	int _intOriginRow;
	public BoardCell origin;
	float _fTimer;
	bool _bSecondPhaseDone;
	public bool IsCarpet = false;

	/// <summary>
	/// The index into this table selects a case in PopFirstPhase's switches, so reordering it
	/// changes which outer cells each neighbour opens.
	/// </summary>
	int[,] _listCodinates = new int[,] {
		{ -1, 1 }, { 0, 1 }, { 1, 1 }, { -1, 0 }, { 1, 0 }, { -1, -1 }, { 0, -1 }, { 1, -1 }};

	int[,] _listKnockbacks = new int[,] {
		{ -2, 2 }, { -2, 1 }, { -2, 0 }, { -2, -1 }, { -2, -2 }, { 2, 2 }, { 2, 1 }, { 2, 0 }, { 2, -1 }, { 2, -2 }, { -1, 2 }, { 0, 2 }, { 1, 2 }, { -1, -2 }, { 0, -2 }, { 1, -2 }};
	
	/// <summary>
	/// Outer cells to pop in the second wave. No two cases open the same cell, so each cell appears
	/// at most once.
	/// </summary>
	List<BoardCell> _listSecondTarget = new List<BoardCell>();
	List<BoardCell> _listTargetCells = new List<BoardCell>();
	/// <summary>
	/// Outer cells the carpet may reach. PopSecondPhase carpets a second-wave cell only if the cell
	/// is also in this list.
	/// </summary>
	List<BoardCell> _listSecondCarpetable = new List<BoardCell>();

	public SkillBomb2(Board board_) : base(board_)
	{
	}

	public void SetSkill(BoardCell origin_, bool iscarpet)
	{
		origin = origin_;
		_intOriginCol = origin_.Col;
		_intOriginRow = origin_.Row;
		// Carpet spreads if the caller asks for it, if the origin cell can source carpet, or if
		// the origin block was popped by something carpeted.
		IsCarpet = iscarpet || origin_.IsCarpetSourceable() ||
		(origin.block != null && origin.block.IsPopBySomthingCarpeted == true);

	}

	public override void Destroy()
	{
		_listTargetCells.Clear();
		_listSecondCarpetable.Clear();
		_listSecondTarget.Clear();
	}

	public override void Ignite()
	{
		PopFirstPhase();
	}

	void PopFirstPhase()
	{

		BoardCell _bc;
		BoardCell _bb;

		_bc = _board.getBoardCellByPos(_intOriginCol, _intOriginRow);
		if (_bc != null && _bc.tile != null)
			_bc.tile.PlayGlow();


		if (IsCarpet && _bc.IsCarpetable())
			_bc.tile.SetCarpet();

		for (int _i = 0; _i < 8; _i++) {
			_bc = _board.getBoardCellByPos(_intOriginCol + _listCodinates [_i, 0],  _intOriginRow + _listCodinates [_i, 1]);
			if (_bc == null)
				continue;

			_bc.SetOwned();
			_listTargetCells.Add(_bc);
			if (_bc.tile != null) {
				_bc.tile.PlayGlow();
				if (_bc.block == null) {
					_bc.tile.SetPopByBomb();
				}
			}

			if (_bc.IsPoppable()) {
				_bc.block.SetPopByBomb2(this);
			}

			if (IsCarpet && _bc.IsCarpetable())
				_bc.tile.SetCarpet();

			// An orthogonal neighbour (cases 1, 3, 4, 6) opens the single cell straight beyond it.
			// A diagonal neighbour (cases 0, 2, 5, 7) opens the two cells beside the far corner;
			// for example case 0, offset (-1, 1), opens (-2, 1) and (-1, 2). The four corners of
			// the 5x5 square are never opened.
			if (_bc.block == null || _bc.block.type != E_Blocktype.SHIELD) {
				switch (_i) {
				case 0:
					_bb = _board.getBoardCellByPos (_intOriginCol - 2, _intOriginRow + 1);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					_bb = _board.getBoardCellByPos (_intOriginCol - 1, _intOriginRow + 2);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					break;
				case 1:
					_bb = _board.getBoardCellByPos (_intOriginCol, _intOriginRow + 2);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					break;
				case 2:
					_bb = _board.getBoardCellByPos (_intOriginCol + 1, _intOriginRow + 2);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					_bb = _board.getBoardCellByPos (_intOriginCol + 2, _intOriginRow + 1);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					break;
				case 3:
					_bb = _board.getBoardCellByPos (_intOriginCol - 2, _intOriginRow);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					break;
				case 4:
					_bb = _board.getBoardCellByPos (_intOriginCol + 2, _intOriginRow);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					break;
				case 5:
					_bb = _board.getBoardCellByPos (_intOriginCol - 2, _intOriginRow - 1);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					_bb = _board.getBoardCellByPos (_intOriginCol - 1, _intOriginRow - 2);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					break;
				case 6:
					_bb = _board.getBoardCellByPos (_intOriginCol, _intOriginRow - 2);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					break;
				case 7:
					_bb = _board.getBoardCellByPos (_intOriginCol + 1, _intOriginRow - 2);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					_bb = _board.getBoardCellByPos (_intOriginCol + 2, _intOriginRow - 1);
					if (_bb != null)
						_listSecondTarget.Add (_bb);
					break;
				}
			}

			// Uses the same mapping as above but is blocked by a wood block instead of a shield. A
			// shield can therefore stop the second pop while carpet still spreads past it, and the
			// other way round.
			if (IsCarpet) {
				if (_bc.block == null || _bc.block.type != E_Blocktype.WOODBLOCK) {
					switch (_i) {
					case 0:
						_bb = _board.getBoardCellByPos (_intOriginCol - 2, _intOriginRow + 1);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						_bb = _board.getBoardCellByPos (_intOriginCol - 1, _intOriginRow + 2);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						break;
					case 1:
						_bb = _board.getBoardCellByPos (_intOriginCol, _intOriginRow + 2);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						break;
					case 2:
						_bb = _board.getBoardCellByPos (_intOriginCol + 1, _intOriginRow + 2);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						_bb = _board.getBoardCellByPos (_intOriginCol + 2, _intOriginRow + 1);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						break;
					case 3:
						_bb = _board.getBoardCellByPos (_intOriginCol - 2, _intOriginRow);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						break;
					case 4:
						_bb = _board.getBoardCellByPos (_intOriginCol + 2, _intOriginRow);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						break;
					case 5:
						_bb = _board.getBoardCellByPos (_intOriginCol - 2, _intOriginRow - 1);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						_bb = _board.getBoardCellByPos (_intOriginCol - 1, _intOriginRow - 2);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						break;
					case 6:
						_bb = _board.getBoardCellByPos (_intOriginCol, _intOriginRow - 2);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						break;
					case 7:
						_bb = _board.getBoardCellByPos (_intOriginCol + 1, _intOriginRow - 2);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						_bb = _board.getBoardCellByPos (_intOriginCol + 2, _intOriginRow - 1);
						if (_bb != null)
							_listSecondCarpetable.Add (_bb);
						break;
					}
				}
			}
		}

		isDone = false;
		isIgnited = true;
		// Delay before UpdateMe runs the second wave.
		_fTimer = .13f;
	}

	void PopSecondPhase()
	{
		BoardCell _bc;

		for (int _i = 0, _count = _listSecondTarget.Count; _i < _count; _i++) {
			_bc = _listSecondTarget [_i];
			if (_bc == null)
				continue;

			_bc.SetOwned();
			// Second-wave cells join the same list as the first ring, so a single Finish releases
			// both.
			_listTargetCells.Add(_bc);
			if (_bc.tile != null) {
				_bc.tile.PlayGlow();
				if (_bc.block == null) {
					_bc.tile.SetPopByBomb();
				}
			}

			if (_bc.IsPoppable()) {
				_bc.block.SetPopByBomb2(this);
			}

			if (IsCarpet && _bc.IsCarpetable() && _listSecondCarpetable.IndexOf(_bc) != -1)
				_bc.tile.SetCarpet();

		}


		// Second wait, before Finish releases the cells.
		_fTimer = .3f;
		_bSecondPhaseDone = true;
	}

	public override void UpdateMe(float delta_)
	{
		if (!isIgnited || isDone)
			return;

		_fTimer -= delta_;
		if (_fTimer <= 0) {
			// One timer serves both waits: the first timeout runs the second wave, which resets
			// the timer, and the next timeout finishes.
			if (!_bSecondPhaseDone) {
				PopSecondPhase ();
			} else {
				Finish ();
			}
		}
	}

	void Finish()
	{
		isDone = true;


		foreach (var _bc in _listTargetCells) {
			_bc.SetDeOwned();
			// Cells that another skill still holds temporarily are not reported empty.
			if (!_bc.isTemporaryOwned)
				_bc._board.onEmpty(_bc);
		}
		_listTargetCells.Clear();
	}

	void KnockBack()
	{
		BoardCell _bc;
		for (int _i = 0; _i < 16; _i++) {
			_bc = _board.getBoardCellByPos(_intOriginCol + _listKnockbacks [_i, 0], _intOriginRow + _listKnockbacks [_i, 1]);
			if (_bc != null && _bc.block != null) {
				_bc.block.SetKnockBack(new Vector2(_listKnockbacks [_i, 0], _listKnockbacks [_i, 1]), 800);
			}
		}
	}


}
