/*
 * Models one square of the match board. Init parses its cell string into a tile, an optional tile
 * layer, an optional block, an optional block layer and a touch collider. Rule queries such as
 * swap, match, carpet, hammer and bubble are mostly answered by asking the tile or the block. The
 * cell also holds drop routing (neighbor lists and route vertices) and spawns new blocks from
 * preset data or its generator. It ranks itself for homing, dispatches per-type events and draws
 * border outlines from pooled objects, all of which Destroy releases.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardCell {
	/// <summary>
	/// Parsed copy of the string given to Init; every Init step reads its types and parameters from
	/// here.
	/// </summary>
	public BoardCellData initialBoardCellData;

	public Board _board = null;

	/// <summary>
	/// Set by InitTile from the cell data; an unused cell gets no tile, block or collider and is
	/// never added as a neighbor.
	/// </summary>
	public bool isUsing = true;
	/// <summary>
	/// Compass letter and unit vector of the drop direction, set together in InitTile; setNewBlock
	/// uses the vector to start a spawned block one cell upstream.
	/// </summary>
	public string dropDirection = "S";
	public Vector2Int v2DropDirectionVector = new Vector2Int(0, -1);
	public E_HommingPriority hommingPriority;
	public bool isTargetingByHomming = false;

	public GoldBar goldBar = null;
	/// <summary>
	/// Count of current temporary owners, so the cell stays owned until each SetOwned has been
	/// matched by a SetDeOwned.
	/// </summary>
	private int _intTemporaryOwnedCount = 0;
	public bool isTemporaryOwned => _intTemporaryOwnedCount > 0;

	protected int _col;
	protected int _row = 0;

	public virtual int Col {
		get { return _col; }
		set { _col = value; }
	}
	public virtual int Row {
		get { return _row; }
		// Each row adds 50 to zorder, so row 3 gives 150.
		set { _row = value; zorder = value * 50; }
	}

	/// <summary>
	/// Cell center in board-local units, computed in the constructor and in RefreshPosition so the
	/// whole grid is centered on zero.
	/// </summary>
	public float displayX;
	public float displayY;
	public float zorder;

	/// <summary>
	/// Set by InitTile from the tile's S parameter: 1 marks a generator, 2 marks both a generator
	/// and a bringdown generator.
	/// </summary>
	public bool isGenerator = false;
	public bool isBringdownGenerator = false;
	public bool isBringdownDestination = false;
	public Generator generator = null;
	/// <summary>
	/// Queue of block data from InitPresetData; setNewBlock takes from the front, and while it has
	/// entries they win over the generator.
	/// </summary>
	private List<BoardCellData> _presetData;

	public BoardCellRouteVertices dropFromRouteVertices;
	public BoardCellRouteVertices dropToRouteVertices;
		
	public List<BoardCell> listNearBoardCell;
	public List<BoardCell> listDiagnalBoardCell;

	public TileBase tile = null;
	public BlockBase block = null;

	/// <summary>
	/// One event object per event type, created on the first AddEventListner for that type.
	/// </summary>
	Dictionary<E_BoardCellEvent, BoardCellEvent> _bcEvents = new Dictionary<E_BoardCellEvent, BoardCellEvent>();

	public bool dropgridflag = false;
	public bool checkingflag = false;

	/// <summary>
	/// Speed stored by recordPreviousBlockSpeed and handed to the next block setNewBlock spawns;
	/// Init resets it to 0.
	/// </summary>
	private float _fPreviousBlockSpeed = 0f;

	public int countTargeted = 0;
		
	// bc2 collider
	private BoardCellCollider _bccCollider = null;

	// outlines
	private List<PoolItemContainer> _outlines = new List<PoolItemContainer>();

	public BoardCell (Board board_, int col_, int row_)
	{
		_board = board_;

		Col = col_;
		Row = row_;

		// With a cell width of 100 and 8 columns, column 0 gives floor(0 + 50) - 400 = -350 and
		// column 7 gives floor(700 + 50) - 400 = 350, symmetric about zero; the Y line does the
		// same for rows.
		displayX = Mathf.Floor(Col * GameEngineConfig.BOARDCELL_WIDTH + GameEngineConfig.BOARDCELL_WIDTH / 2f) - (_board.colCount * GameEngineConfig.BOARDCELL_WIDTH) / 2f;
		displayY = Mathf.Floor(Row * GameEngineConfig.BOARDCELL_HEIGHT + GameEngineConfig.BOARDCELL_HEIGHT / 2f) - (_board.rowCount * GameEngineConfig.BOARDCELL_HEIGHT) / 2f;

		dropFromRouteVertices = new BoardCellRouteVertices ();
		dropToRouteVertices = new BoardCellRouteVertices ();

		listNearBoardCell = new List<BoardCell> ();
		listDiagnalBoardCell = new List<BoardCell> ();
	}

	/// <summary>
	/// Releases the block, tile and collider through their own Destroy calls, returns every outline
	/// to the object pool, then drops the references.
	/// </summary>
	public void Destroy () {

		dropDirection = null;

		// data
		initialBoardCellData = null;

		// block
		if (block != null) {
			block.Destroy ();
			block = null;
		}

		// tile
		if (tile != null) {
			tile.Destroy ();
			tile = null;
		}

		// collider
		if (_bccCollider != null) {
			_bccCollider.Destroy ();
			_bccCollider = null;
		}
		foreach (PoolItemContainer containerItem in _outlines) {
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem (containerItem);
		}
		_outlines.Clear ();
		_outlines = null;
	}

	/// <summary>
	/// Builds the preset queue in array order, skipping entries equal to "O"; an array of only "O"
	/// entries leaves an empty list, which setNewBlock treats like having no preset.
	/// </summary>
	public void InitPresetData (string[] data_) {
		_presetData = new List<BoardCellData> ();
		for (int i = 0; i < data_.Length; i++) {
			if (data_ [i] == "O") continue;

			BoardCellData data = new BoardCellData ();
			data.ParseData (data_ [i]);
			_presetData.Add (data);
		}
	}

	/// <summary>
	/// Order matters: InitTile sets isUsing and creates the tile that the layer and block steps
	/// require, the block layer needs the block from IntiBlock, and the collider is skipped for
	/// unused cells.
	/// </summary>
	public void Init (string data_) {
		initialBoardCellData = new BoardCellData ();
		initialBoardCellData.ParseData (data_);

		InitDynamicData ();
		InitTile ();
		InitTileLayered ();
		IntiBlock ();
		InitBlockLayered ();

		InitCollider ();
	}

	private void InitDynamicData () {
		dropgridflag = false;
		checkingflag = false;
		_fPreviousBlockSpeed = 0f;
	}
	
	private void InitTile () {

		// An unused cell returns here with tile still null, so later queries that test tile for
		// null answer false for it.
		isUsing = !initialBoardCellData.isNotUsing;
		if (!isUsing) {
			return;
		}

		tile = DorteRia.Singleton<GameBoardManager>.Instance.AllocTile (initialBoardCellData.tiletype, initialBoardCellData.tileparam);

		tile.x = displayX;
		tile.y = displayY;
		tile.z = 0.0f;
		tile.AssignBoardCell (this);

		if (initialBoardCellData.tileparam.S == 1) {
			isGenerator = true;
		}
		// bringdown level only
		if (initialBoardCellData.tileparam.S == 2) {
			isGenerator = true;
			isBringdownGenerator = true;
		}

		// D chooses the drop direction: 0 south (0,-1), 1 east, 2 north, 3 west; any other value
		// keeps the current direction, which is south for a new cell.
		switch (initialBoardCellData.tileparam.D) {
			case 0: dropDirection = "S"; v2DropDirectionVector = new Vector2Int (0, -1); break;
		case 1: dropDirection = "E"; v2DropDirectionVector = new Vector2Int (1, 0); break;
		case 2: dropDirection = "N"; v2DropDirectionVector = new Vector2Int (0, 1); break;
		case 3: dropDirection = "W"; v2DropDirectionVector = new Vector2Int (-1, 0); break;
		}

		// C equal to 1 marks a bringdown destination, and the tile also receives the direction
		// code D.
		if (initialBoardCellData.tileparam.C == 1) {
			tile.SetAsBringDownDestination (initialBoardCellData.tileparam.D);
			isBringdownDestination = true;
		}

		if (tile.type == E_Tiletype.PIPE) {
			(tile as PipeTile).SetSkinDirection (dropDirection);
		}
	}

	private void InitTileLayered () {
		if (!isUsing) {
			return;
		}

		// Tile layers, blocks and so block layers are only created on NORMAL tiles.
		if (tile == null || tile.type != E_Tiletype.NORMAL) {
			return;
		}

		if (initialBoardCellData.tilelayeredtype == E_TileLayeredType.NONE) {
			return;
		}

		TileLayeredBase tileLayer = DorteRia.Singleton<GameBoardManager>.Instance.AllocTileLayeredBase (
			initialBoardCellData.tilelayeredtype, 
			initialBoardCellData.tilelayeredparam
		);

		tile.AttachTileLayered (tileLayer);
	}

	private void IntiBlock () {

		if (!isUsing) {
			return;
		}

		if (tile == null || tile.type != E_Tiletype.NORMAL) {
			return;
		}

		if (initialBoardCellData.blocktype == E_Blocktype.NONE) {
			return;
		}

		block = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock (initialBoardCellData.blocktype, initialBoardCellData.blockparam);

		block.x = displayX;
		block.y = displayY;
		// Block depth grows with row through OFFSET_ROW_Z; AttachBlock, ResetPosition and
		// setNewBlock use the same formula.
		block.z = Row * GameEngineConfig.OFFSET_ROW_Z;
		block.AssignBoardCell (this);
	}

	private void InitBlockLayered () {
		if (!isUsing) {
			return;
		}

		if (block == null) {
			return;
		}

		if (initialBoardCellData.blocklayeredtype == E_BlockLayeredType.NONE) {
			return;
		}

		BlockLayeredBase blockLayer = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlockLayeredBase (
			initialBoardCellData.blocklayeredtype, 
			initialBoardCellData.blocklayeredparam
		);

		block.AttachBlockLayered (blockLayer);
	}

	private void InitCollider () {
		if (!isUsing) {
			return;
		}
		// init bc2d collider
		_bccCollider = new BoardCellCollider();
		_bccCollider.SetBoardCell(this);
	}
	
	/// <summary>
	/// Cells not in use are ignored, so the neighbor lists hold only playable cells.
	/// </summary>
	public void AddNearBoardcell (BoardCell boardcell_) {
		if (boardcell_.isUsing) {
			listNearBoardCell.Add (boardcell_);
		}
	}
	
	public void ClearNearBoardCells () {
		listNearBoardCell.Clear ();
	}
		
	public void AddDiagnalBoardcell (BoardCell boardcell_) {
		if (boardcell_.isUsing) {
			listDiagnalBoardCell.Add (boardcell_);
		}
	}

	public void ClearDiagnalBoardCells () {
		listDiagnalBoardCell.Clear ();
	}
	
	public void AppendDropToRoute (BoardCell target) {

		// The vertex is diagonal when the target shares neither row nor column: from (2,3), target
		// (2,2) is straight and (3,2) is diagonal.
		if (this.Row == target.Row || this.Col == target.Col) {
			dropToRouteVertices.addVertex (target, false);
		} else {
			dropToRouteVertices.addVertex (target, true);
		}
	}

	public void AppendDropFromRoute (BoardCell target) {
		if (this.Row == target.Row || this.Col == target.Col) {
			dropFromRouteVertices.addVertex (target, false);
		} else {
			dropFromRouteVertices.addVertex (target, true);
		}
	}

	/// <summary>
	/// Clears only the drop routes and dropgridflag, while ClearPositionalRelatedProperties also
	/// empties both neighbor lists and checkingflag.
	/// </summary>
	public void ClearDroppingGrid () {
		dropgridflag = false;

		dropToRouteVertices.clear ();
		dropFromRouteVertices.clear ();
	}

	public void ClearPositionalRelatedProperties () {
		dropFromRouteVertices.clear();
		dropToRouteVertices.clear();
		
		listNearBoardCell.Clear();
		listDiagnalBoardCell.Clear();

		dropgridflag = false;
		checkingflag = false;
	}

	/// <summary>
	/// Col and Row (and so zorder) change at once, but display coordinates stay as they were unless
	/// initdisplay is true.
	/// </summary>
	public void ChangePosition(int col, int row, bool initdisplay = false) {
		Col = col;
		Row = row;

		if (initdisplay == true) {
			RefreshPosition ();
		}
	}

	/// <summary>
	/// Moves neither block nor collider; ResetPosition places the block at the new center
	/// afterwards.
	/// </summary>
	public void RefreshPosition () {
		displayX = Mathf.Floor(Col * GameEngineConfig.BOARDCELL_WIDTH + GameEngineConfig.BOARDCELL_WIDTH / 2f) - (_board.colCount * GameEngineConfig.BOARDCELL_WIDTH) / 2f;
		displayY = Mathf.Floor(Row * GameEngineConfig.BOARDCELL_HEIGHT + GameEngineConfig.BOARDCELL_HEIGHT / 2f) - (_board.rowCount * GameEngineConfig.BOARDCELL_HEIGHT) / 2f;
	}

	/// <summary>
	/// An existing block is never replaced: the call logs and returns, so DetachBlock must come
	/// first. Only depth is set here; x and y stay where the block is until ResetPosition.
	/// </summary>
	public void AttachBlock (BlockBase block) {
		if (this.block != null) {
			Debug.Log ("[BoardCell][AttachBlock] 블럭이 이미 있다");
			return;
		}

		this.block = block;

		this.block.z = Row * GameEngineConfig.OFFSET_ROW_Z;
	}

	/// <summary>
	/// Drops only the reference; the block object itself is not destroyed here.
	/// </summary>
	public void DetachBlock () {
		if (block == null) {
			Debug.Log ("[BoardCell][detachBlock] 블럭이 없다");
			return;
		}

		block = null;
	}

	public void ResetPosition () {
		if (block != null) {

			block.x = displayX;
			block.y = displayY;
			block.z = Row * GameEngineConfig.OFFSET_ROW_Z;
		}
	}

	public void recordPreviousBlockSpeed (float speed) {
		_fPreviousBlockSpeed = speed;
	}

	/// <summary>
	/// Picks the source in order: the generator only when no preset entry is pending, then the next
	/// preset entry, then, if block is still null, a NORMAL block colored from the drop table. If
	/// block was already set before the call and neither source applies, that block is reused.
	/// </summary>
	public void setNewBlock () {

		// for normal play
		if (generator != null && (_presetData == null || _presetData.Count == 0)) {
			block = generator.GenerateBlock ();
		}
		// for preset data
		if (_presetData != null && _presetData.Count > 0) {
			block = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock (_presetData [0].blocktype, _presetData [0].blockparam);
			_presetData.RemoveAt (0);
		}
		// for error
		if (block == null) {
			GameBoardObjectParameter paramBlock = new GameBoardObjectParameter(null);
			paramBlock.C = DorteRia.SingletonForGameObject<GameState>.Instance.PickColorFromDropTable ();
			block = DorteRia.Singleton<GameBoardManager>.Instance.AllocBlock(E_Blocktype.NORMAL, paramBlock);
		}

		// The block starts one cell upstream, opposite the drop vector: with the default south
		// vector (0,-1), x stays at displayX and y is one cell above displayY.
		block.x = displayX - (v2DropDirectionVector.x * GameEngineConfig.BOARDCELL_HEIGHT);
		block.y = displayY - (v2DropDirectionVector.y * GameEngineConfig.BOARDCELL_WIDTH);
		block.z = Row * GameEngineConfig.OFFSET_ROW_Z;

		block.AssignBoardCell (this);

		// The recorded speed stays 0 unless recordPreviousBlockSpeed was called since the last
		// Init.
		block.SetNewBlock (_fPreviousBlockSpeed);
	}

	/// <summary>
	/// Carpet goes only on a NORMAL tile with no tile layer and not under a block that prevents it;
	/// an empty cell qualifies.
	/// </summary>
	public bool IsCarpetable () {

		if (tile == null || tile.type != E_Tiletype.NORMAL || tile.IsLayered ()) {
			return false;
		}

		if (block != null && block.IsPreventCarpet ()) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// A cell can spread carpet only when its tile is carpeted and its block, if any, has no layer.
	/// </summary>
	public bool IsCarpetSourceable () {
		if (tile == null || tile.IsCarpeted () == false) {
			return false;
		}

		if (block != null && block.IsLayered ()) {
			return false;
		}

		return true;
	}

	public bool IsEmpty () {
		return block == null;
	}

	public bool IsTileOccupiable () {
		return tile != null && tile.type == E_Tiletype.NORMAL;
	}

	public bool IsUserSwappable () {
		return block != null && block.IsSwappableState ();
	}

	public bool IsMatchable () {
		return block != null && block.IsMatchableState ();
	}

	public bool IsPoppable () {
		return block != null && block.IsPoppableState ();
	}

	public bool IsActivatableByDoubleClick () {
		return block != null && block is SpecialBlockBase && (block as SpecialBlockBase).IsActivatableByDoubleClick ();
	}

	public bool IsBlockShufflable () {
		return block != null && block.IsShufflable ();
	}

	/// <summary>
	/// Bubbles fit an empty NORMAL tile or an unlayered NORMAL block; any other block type is
	/// refused.
	/// </summary>
	public bool IsBubbleable () {

		if (tile == null || tile.type != E_Tiletype.NORMAL) {
			return false;
		}

		if (block == null) {
			return true;
		}

		if (block.type == E_Blocktype.NORMAL && block.IsLayered () == false) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// An empty NORMAL tile qualifies; a present block decides for itself.
	/// </summary>
	public bool IsJackInTheBoxable () {

		if (tile == null || tile.type != E_Tiletype.NORMAL) {
			return false;
		}

		if (block != null && block.IsJackInTheBoxable () == false) {
			return false;
		}

		return true;
	}

	/// <summary>
	/// Unused cells and cells whose tile is not NORMAL are rejected first; after that the block
	/// decides when present, else the tile.
	/// </summary>
	public bool IsSingleHammerAble () {

		if (isUsing == false || IsTileOccupiable () == false) {
			return false;
		}

		if (block != null) {
			return block.IsSingleHammerAble ();
		} else if (tile != null) {
			return tile.IsSingleHammerAble ();
		}

		return false;
	}

	public bool IsCrossHammerAble () {

		if (isUsing == false || IsTileOccupiable () == false) {
			return false;
		}

		if (block != null) {
			return block.IsCrossHammerAble ();
		} else if (tile != null) {
			return tile.IsCrossHammerAble ();
		}

		return false;
	}

	/// <summary>
	/// RemoveEventListener and DispatchEvent do nothing for a type that never had a listener added.
	/// </summary>
	public void AddEventListner (E_BoardCellEvent type_, UnityEngine.Events.UnityAction<BoardCell, object> callback_) {
		BoardCellEvent ev;
		if (_bcEvents.TryGetValue (type_, out ev) == false) {
			ev = new BoardCellEvent ();
			_bcEvents.Add (type_, ev);
		}
		ev.AddListener (callback_);
	}

	public void RemoveEventListener (E_BoardCellEvent type_, UnityEngine.Events.UnityAction<BoardCell, object> callback_) {
		BoardCellEvent ev;
		if (_bcEvents.TryGetValue (type_, out ev) == false) {
			return;
		}
		ev.RemoveListener (callback_);
	}

	public void DispatchEvent (E_BoardCellEvent type_, object data) {
		BoardCellEvent ev;
		if (_bcEvents.TryGetValue (type_, out ev) == false) {
			return;
		}
		ev.Invoke (this, data);
	}

	public void SetOwned () {
		_intTemporaryOwnedCount++;
	}

	public void SetDeOwned () {
		_intTemporaryOwnedCount--;
	}

	/// <summary>
	/// Resets to NONE, then the first matching rule wins, in order: bringdown block (bringdown
	/// levels only), big plate, jack-in-the-box, box, bubble, jam tile, gold bar cases, obstacle,
	/// non-carpet tile layer, normal block, special block. The five block-type rules return even
	/// when their mission is complete, leaving NONE, or OBSTACLE for box and bubble.
	/// </summary>
	public void RefreshHommingPrioirty (bool checkjam = false) {
		hommingPriority = E_HommingPriority.NONE;

		if (DorteRia.SingletonForGameObject<GameState>.Instance.isBringDownLevel) {

			if (block != null && block.type == E_Blocktype.BRINGDOWN) {

				if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteBlock (block) == false) {
					hommingPriority = E_HommingPriority.BRINGDOWNOBJECT;
				}

				return;
			}
		}

		if (block != null && block.type == E_Blocktype.BIGPLATE) {

			if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteBlock (block) == false) {
				hommingPriority = E_HommingPriority.BIGPLATE;
			}

			return;
		}

		if (block != null && block.type == E_Blocktype.JACKINTHEBOX) {

			if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteBlock (block) == false) {
				hommingPriority = E_HommingPriority.JACKINTHEBOX;
			}

			return;
		}

		if (block != null && block.type == E_Blocktype.BOX) {

			if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteBlock (block) == false) {
				hommingPriority = E_HommingPriority.BOX;
			} else {
				hommingPriority = E_HommingPriority.OBSTACLE;
			}

			return;
		}

		if (block != null && block.type == E_Blocktype.BUBBLE) {

			if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteBlock (block) == false) {
				hommingPriority = E_HommingPriority.BUBBLE;
			} else {
				hommingPriority = E_HommingPriority.OBSTACLE;
			}

			return;
		}

		// Applies only when checkjam is set and the tile has no layer. A rainbow block qualifies
		// only while the carpet layer count is exactly 1 and otherwise falls through; other blocks
		// qualify while the carpet mission is incomplete.
		if (checkjam && tile != null && tile.layered == null) {

			if (block != null && block.type == E_Blocktype.RAINBOW) {
				if (DorteRia.SingletonForGameObject<GameState>.Instance.GetCurrnetTileLayeredCount (E_TileLayeredType.CARPET) == 1) {
					hommingPriority = E_HommingPriority.JAMTILE;
					return;
				}
			} else if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteTileLayered (E_TileLayeredType.CARPET) == false) {
					hommingPriority = E_HommingPriority.JAMTILE;
					return;
			}
		}

		// For a partially appeared gold bar on a layered tile the priority is HIDDENOBJECT, for a
		// rainbow block only when the gold bar collect count is exactly 1; otherwise the next rule
		// gives HIDDENOBJECTSINGLESIZE while the gold bar mission is open.
		if (goldBar != null && goldBar.isPartiallyAppered && tile != null && tile.IsLayered ()) {
			if (block != null && block.type == E_Blocktype.RAINBOW) {
				if (DorteRia.SingletonForGameObject<GameState>.Instance.GetCurrnetCollectMissionCount (E_MissionType.GOLDBAR) == 1) {
					hommingPriority = E_HommingPriority.HIDDENOBJECT;
					return;
				}
			} else if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteCollectMission (E_MissionType.GOLDBAR) == false) {
					hommingPriority = E_HommingPriority.HIDDENOBJECT;
					return;
			}
		}

		if (goldBar != null && goldBar.isPartiallyAppered == false && tile != null && tile.IsLayered () && DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteCollectMission (E_MissionType.GOLDBAR) == false) {
			hommingPriority = E_HommingPriority.HIDDENOBJECTSINGLESIZE;
			return;
		}
		
		// An obstacle is a mission target when its block mission, or when layered its layer
		// mission, is incomplete.
		if (block != null && block.IsObstacle ()) {

			if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteBlock (block) == false || (block.IsLayered () == true && DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteBlockLayered (block.layered) == false)) {
				hommingPriority = E_HommingPriority.OBSTACLEMISSION;
			} else {
				hommingPriority = E_HommingPriority.OBSTACLE;
			}

			return;
		}

		// 타일에 특수 레이어가 있는 경우는 장애물로 치부
		if (tile != null && tile.IsLayered () && tile.layered.type != E_TileLayeredType.CARPET) {
			hommingPriority = E_HommingPriority.OBSTACLE;
			return;
		}

		if (block != null && block.type == E_Blocktype.NORMAL) {

			if (DorteRia.SingletonForGameObject<GameState>.Instance.CheckCompleteBlock (block) == false) {
				hommingPriority = E_HommingPriority.NORMALBLOCKMISSION;
			} else {
				hommingPriority = E_HommingPriority.NORMALBLOCK;
			}

			return;
		}

		if (block != null && block is SpecialBlockBase) {
			hommingPriority = E_HommingPriority.SPECIALBLOCK;
			return;
		}
	}

	/// <summary>
	/// Unused cells have no collider and report the origin.
	/// </summary>
	public Vector3 GetWorldPosition () {
		if (_bccCollider != null) {
			return _bccCollider.GetWorldPosition();
		}

		return Vector3.zero;
	}

	public void SetTouchEnabled (bool value_) {
		if (_bccCollider != null) {
			_bccCollider.SetEnable(value_);
		}
	}

	/// <summary>
	/// Draws a SIDE piece on each edge whose neighbor is missing, unused or a pipe, and an
	/// OUTCORNER piece only where the diagonal is open and both edges beside it were drawn. A cell
	/// at the top-left of the board, with cells to its right and below, gets left and up sides and
	/// only the up-left corner.
	/// </summary>
	public void DrawOutlines () {
		if (isUsing == false || (tile != null && tile.type == E_Tiletype.PIPE)) {
			return ;
		}
		
		// Row + 1 is up, matching displayY growing with row; a null result counts as an open edge.
		BoardCell left = _board.getBoardCellByPos(Col - 1, Row);
		BoardCell right = _board.getBoardCellByPos(Col + 1, Row);
		BoardCell up = _board.getBoardCellByPos(Col, Row + 1);
		BoardCell down = _board.getBoardCellByPos(Col, Row - 1);

		BoardCell upleft = _board.getBoardCellByPos(Col - 1, Row + 1);
		BoardCell upright = _board.getBoardCellByPos(Col + 1, Row + 1);
		BoardCell downleft = _board.getBoardCellByPos(Col - 1, Row - 1);
		BoardCell downright = _board.getBoardCellByPos(Col + 1, Row - 1);

		bool drawingOutCornerUpLeft = upleft == null || upleft.isUsing == false || (upleft.tile != null && upleft.tile.type == E_Tiletype.PIPE);
		bool drawingOutCornerUpRight = upright == null || upright.isUsing == false || (upright.tile != null && upright.tile.type == E_Tiletype.PIPE);
		bool drawingOutCornerDownLeft = downleft == null || downleft.isUsing == false || (downleft.tile != null && downleft.tile.type == E_Tiletype.PIPE);
		bool drawingOutCornerDownRight = downright == null || downright.isUsing == false || (downright.tile != null && downright.tile.type == E_Tiletype.PIPE);

		// left
		PoolItemContainer containerItem; 
		GameObject outlineObj;
		if (left == null || left.isUsing == false || (left.tile != null && left.tile.type == E_Tiletype.PIPE)) {
			containerItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem ("OUTLINE");
			outlineObj = containerItem.GetItem ();
			DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect (outlineObj);
			DorteRiaAnimationManager.PlayMecanim(outlineObj.GetComponent<Animator>(), "SIDE");
			outlineObj.transform.localPosition = new Vector3 (displayX - 52.5f, displayY, 0f);
			// Left and right sides use the SIDE piece turned 90 degrees about z; up and down keep
			// its default rotation.
			outlineObj.transform.localRotation = Quaternion.AngleAxis (90f, Vector3.forward);
			// Each pooled outline is kept so Destroy can return it to the pool.
			_outlines.Add (containerItem);
		} else {
			drawingOutCornerUpLeft = false;
			drawingOutCornerDownLeft = false;
		}

		// right
		if (right == null || right.isUsing == false  || (right.tile != null && right.tile.type == E_Tiletype.PIPE)) {
			containerItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem ("OUTLINE");
			outlineObj = containerItem.GetItem ();
			DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect (outlineObj);
			DorteRiaAnimationManager.PlayMecanim(outlineObj.GetComponent<Animator>(), "SIDE");
			outlineObj.transform.localPosition = new Vector3 (displayX + 52.5f, displayY, 0f);
			outlineObj.transform.localRotation = Quaternion.AngleAxis (90f, Vector3.forward);
			_outlines.Add (containerItem);
		} else {
			drawingOutCornerUpRight = false;
			drawingOutCornerDownRight = false;
		}

		// up
		if (up == null || up.isUsing == false || (up.tile != null && up.tile.type == E_Tiletype.PIPE)) {
			containerItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem ("OUTLINE");
			outlineObj = containerItem.GetItem ();
			DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect (outlineObj);
			DorteRiaAnimationManager.PlayMecanim(outlineObj.GetComponent<Animator>(), "SIDE");
			outlineObj.transform.localPosition = new Vector3 (displayX, displayY + 52.5f, 0f);
			_outlines.Add(containerItem);
		} else {
			drawingOutCornerUpLeft = false;
			drawingOutCornerUpRight = false;
		}

		// down
		if (down == null || down.isUsing == false || (down.tile != null && down.tile.type == E_Tiletype.PIPE)) {
			containerItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem ("OUTLINE");
			outlineObj = containerItem.GetItem ();
			DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect (outlineObj);
			DorteRiaAnimationManager.PlayMecanim(outlineObj.GetComponent<Animator>(), "SIDE");
			outlineObj.transform.localPosition = new Vector3 (displayX, displayY - 52.5f, 0f);
			_outlines.Add(containerItem);
		} else {
			drawingOutCornerDownLeft = false;
			drawingOutCornerDownRight = false;
		}

		// corner outlines
		if (drawingOutCornerUpLeft) {
			containerItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("OUTLINE");
			outlineObj = containerItem.GetItem();
			DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(outlineObj);
			DorteRiaAnimationManager.PlayMecanim(outlineObj.GetComponent<Animator>(), "OUTCORNER");
			outlineObj.transform.localPosition = new Vector3(displayX - 52.5f, displayY + 52.5f, 0f);
			_outlines.Add(containerItem);
		}

		if (drawingOutCornerUpRight) {
			containerItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("OUTLINE");
			outlineObj = containerItem.GetItem();
			DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(outlineObj);
			DorteRiaAnimationManager.PlayMecanim(outlineObj.GetComponent<Animator>(), "OUTCORNER");
			outlineObj.transform.localPosition = new Vector3(displayX + 52.5f, displayY + 52.5f, 0f);
			outlineObj.transform.localRotation = Quaternion.AngleAxis(-90f, Vector3.forward);
			_outlines.Add(containerItem);
		}

		if (drawingOutCornerDownLeft) {
			containerItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("OUTLINE");
			outlineObj = containerItem.GetItem();
			DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(outlineObj);
			DorteRiaAnimationManager.PlayMecanim(outlineObj.GetComponent<Animator>(), "OUTCORNER");
			outlineObj.transform.localPosition = new Vector3(displayX - 52.5f, displayY - 52.5f, 0f);
			outlineObj.transform.localRotation = Quaternion.AngleAxis(90f, Vector3.forward);
			_outlines.Add(containerItem);
		}

		if (drawingOutCornerDownRight) {
			containerItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("OUTLINE");
			outlineObj = containerItem.GetItem();
			DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(outlineObj);
			DorteRiaAnimationManager.PlayMecanim(outlineObj.GetComponent<Animator>(), "OUTCORNER");
			outlineObj.transform.localPosition = new Vector3(displayX + 52.5f, displayY - 52.5f, 0f);
			outlineObj.transform.localRotation = Quaternion.AngleAxis(180f, Vector3.forward);
			_outlines.Add(containerItem);
		}
	}
}
