/*
 * Manages a board tile: a pooled Spine skin, a hidden second copy of that skin used as a glow, at
 * most one layered object on top, and an optional bring-down arrow. Position setters push each new
 * coordinate to the layer and glow so they follow the tile. Pops from hammer, line or bomb reach
 * only the layer, and only when it reports itself poppable. Lock and Release switch between
 * WAITFOREXTERNALSIGNAL and STABLE, IsStableState also demands a stable layer, and Destroy returns
 * each pooled piece and destroys the layer.
 */
using UnityEngine;

public class TileBase : AbstractTileObject
{
	protected E_TileState				_enumGeneralState;	
	protected float						_fStateTimer;
	protected PoolItemContainer			_picTileGlow;
	protected GameObject  				_goTileGlow;
	protected Spine.Unity.SkeletonAnimation	_skeletonTileGlow;

	protected bool						_bGlowPlaying;
	protected int						_intGlowPlayingCount;
	
	protected TileLayeredBase			_layered;

	protected PoolItemContainer			_poolItemForBringdownIndicator;
	protected GameObject				_goBringdownIndicator;

	/// <summary>
	/// Each axis setter stores the value, moves the layer to the same value, and copies the stored
	/// coordinate into the glow's local position while keeping its other axes.
	/// </summary>
	public override float x
	{
		set
		{
			base.x = value;

			if (_layered != null)
				_layered.x = value;

			if (_goTileGlow != null)
			{
				Vector3 temppos = _goTileGlow.transform.localPosition;
				temppos.x = _fx;
				_goTileGlow.transform.localPosition = temppos;
			}
		}
	}

	public override float y
	{
		set
		{
			base.y = value;
			
			if (_layered != null)
				_layered.y = value;

			if (_goTileGlow != null)
			{
				Vector3 temppos = _goTileGlow.transform.localPosition;
				temppos.y = _fy;
				_goTileGlow.transform.localPosition = temppos;
			}
		}
	}

	public override float z
	{
		set
		{
			base.z = value;
			
			if (_layered != null)
				_layered.z = value;

			if (_goTileGlow != null)
			{
				Vector3 temppos = _goTileGlow.transform.localPosition;
				// The glow is offset by -200 on z from the tile; e.g. tile z 10 puts the glow at
				// -190.
				temppos.z = _fz - 200;
				_goTileGlow.transform.localPosition = temppos;
			}
		}
	}

	public TileLayeredBase layered
	{
		get { return _layered; }
	}
	
	public TileBase() {}

	/// <summary>
	/// The layer is destroyed along with the tile; skeletons are re-enabled before their objects go
	/// back to the pool, since static idle may have switched them off, and the glow's completion
	/// handler is removed.
	/// </summary>
	public override void Destroy()
	{
		if (_skeletonSkin != null)
		{
			_skeletonSkin.enabled	= true;
			_skeletonSkin			= null;
		}

		if (_skeletonTileGlow != null)
		{
			_skeletonTileGlow.enabled	= true;
			_skeletonTileGlow.AnimationState.Complete -= OnTileGlowComplete;
			_skeletonTileGlow = null;
		}

		if (_layered != null)
		{
			_layered.Destroy();
			_layered = null;
		}

		if (_poolItem != null)
		{
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItem);
			_poolItem		= null;
			_goSkin			= null;
			_skeletonSkin	= null;
		}

		if (_picTileGlow != null)
		{
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_picTileGlow);
			_picTileGlow	= null;
			_goTileGlow		= null;
		}

		if (_poolItemForBringdownIndicator != null)
		{
			DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.ReleaseItem(_poolItemForBringdownIndicator);
			_poolItemForBringdownIndicator	= null;
		}
	}

	/// <summary>
	/// Tiles take no level, color, direction or distance from parameters.
	/// </summary>
	public override void SetParam(GameBoardObjectParameter param_)
	{
		if (param_ == null)
			return;
	}

	/// <summary>
	/// The glow is a second pooled instance of the same skin, hidden and with its skeleton disabled
	/// until PlayGlow; both objects are registered as tile objects.
	/// </summary>
	public override void SetSkin()
	{
		_poolItem = DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem(GetSkinName());
		_goSkin = _poolItem.GetItem();

		_skeletonSkin = _goSkin.GetComponent<Spine.Unity.SkeletonAnimation>();
		DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddTileObject(_goSkin);

		_picTileGlow	= DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem(GetSkinName());
		_goTileGlow 	= _picTileGlow.GetItem();
		_goTileGlow.SetActive(false);
		_skeletonTileGlow = _goTileGlow.GetComponent<Spine.Unity.SkeletonAnimation>();
		_skeletonTileGlow.enabled 	= false;
		DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddTileObject(_goTileGlow);
	}

	public override string GetSkinName()
	{
		return _property.skinnamebase;
	}

	/// <summary>
	/// A tile keeps its first cell; assigning again only logs an error, so DetachFromBoardCell must
	/// run first.
	/// </summary>
	public virtual void AssignBoardCell(BoardCell boardcell_)
	{
		if (boardcell != null)
		{
			Debug.LogError("[TileBase][AssignBoardCell] 이미 다른셀에 할당되어있다");
			return;
		}

		boardcell = boardcell_;
	}

	public void DetachFromBoardCell()
	{
		if (boardcell == null)
		{
			Debug.LogError("[TileBase][DetachFromBoardCell] 이미 할당되어있는 셀이 없다");
			return;
		}

		boardcell = null;
	}

	/// <summary>
	/// One layer at a time; the layer learns its tile and is snapped to the tile's current
	/// position, after which the position setters keep it in step.
	/// </summary>
	public void AttachTileLayered(TileLayeredBase tilelayered_)
	{
		if (_layered != null)
		{
			Debug.LogError("[TileBase][AttachTileLayered] 이미 다른레이어드가 할당되어있다");
			return;
		}

		_layered = tilelayered_;
		_layered.AssignTile(this);
		_layered.x = _fx;
		_layered.y = _fy;
		_layered.z = _fz;
	}

	/// <summary>
	/// The field is cleared before the board callback and the TILELAYERED_REMOVED event, so
	/// handlers already see the tile without a layer; the layer itself is not destroyed here.
	/// </summary>
	public void DetachTileLayered()
	{
		if (_layered == null)
		{
			Debug.LogError("[TileBase][DetachTileLayered] 레이어드가 없다");
			return;
		}

		TileLayeredBase removedLayered = _layered;
		_layered = null;
		
	    if (boardcell != null)
	        boardcell._board.OnTileLayeredRemoved(boardcell, removedLayered);

		if (boardcell != null)
			boardcell.DispatchEvent(E_BoardCellEvent.TILELAYERED_REMOVED, removedLayered);
	}

	public override void UpdateMe(float delta_)
	{
		UpdateGeneralState(delta_);
	}

	/// <summary>
	/// Both handlers are empty, so state changes come only from Lock and Release.
	/// </summary>
	protected void UpdateGeneralState(float delta_)
	{
		switch (_enumGeneralState)
		{
		case E_TileState.STABLE:
			UpdateStableState(delta_);
			break;
			
		case E_TileState.WAITFOREXTERNALSIGNAL:
			UpdateWaitForExternalSignal(delta_);
			break;
		}
	}

	protected void SetStableState()
	{
		_enumGeneralState = E_TileState.STABLE;
	}

	protected void SetStableStateComplete()
	{
	}

	protected void UpdateStableState(float delta_)
	{
	}

	protected void UpdateWaitForExternalSignal(float delta_)
	{
	}
	
	public bool IsReadyToDisposeState()
	{
		return (_enumGeneralState == E_TileState.READYTODISPOSE);
	}

	public bool IsStableState()
	{
		// True only when the tile is STABLE and it has no layer or its layer is stable; a locked
		// tile or a popping layer makes it false.
		return ((_enumGeneralState == E_TileState.STABLE) && !((_layered != null) && (_layered.IsStableState() == false)));
	}

	public bool IsLayered()
	{
		return (_layered != null);
	}

	public bool IsCarpeted()
	{
		return ((_layered != null) && (_layered.type == E_TileLayeredType.CARPET));
	}

	/// <summary>
	/// A plain tile cannot be single-hammered; only a layer that allows it can.
	/// </summary>
	public bool IsSingleHammerAble()
	{
		if ((_layered != null) && _layered.IsSingleHammerAble())
			return true;

		return false;
	}

	public bool IsCrossHammerAble()
	{
		return true;
	}

	/// <summary>
	/// Does nothing if any layer exists, carpet included; otherwise a carpet is allocated, attached
	/// and positioned, then its make animation and sound start.
	/// </summary>
	public void SetCarpet()
	{
		if (_layered != null)
			return;

		TileLayeredBase	carpet = DorteRia.Singleton<GameBoardManager>.Instance.AllocTileLayeredBase(E_TileLayeredType.CARPET);
		AttachTileLayered(carpet);
		carpet.PlayMakeAnimation();
		carpet.PlayMakeSound();
	}

	/// <summary>
	/// The arrow follows the cell's dropDirection, with E and W mapped to LEFT and RIGHT: a cell
	/// dropping E plays BRINGARROW_LEFT, and an unknown direction leaves the suffix empty. The
	/// arrow sits at the tile's x and y with z 0, and boardcell must be set.
	/// </summary>
	public void SetAsBringDownDestination(int dir_)
	{
		_poolItemForBringdownIndicator	= DorteRia.SingletonForGameObject<IngameObjectPoolManager>.Instance.GetItem("BRINGDOWN");
		_goBringdownIndicator			= _poolItemForBringdownIndicator.GetItem();
		DorteRia.Singleton<GameBoardDisplayManager>.Instance.AddOuterEffect(_goBringdownIndicator);
		
		string		dropDirString = string.Empty;
		switch (boardcell.dropDirection)
		{
		case "S":
			dropDirString = "DOWN";
			break;
			
		case "E":
			dropDirString = "LEFT";
			break;
			
		case "N":
			dropDirString = "UP";
			break;
			
		case "W":
			dropDirString = "RIGHT";
			break;
		}
		Spine.Unity.SkeletonAnimation arrowSkeleton = _goBringdownIndicator.GetComponent<Spine.Unity.SkeletonAnimation>();
		arrowSkeleton.AnimationState.SetAnimation(0, "BRINGARROW_" + dropDirString, true);

		_goBringdownIndicator.transform.localPosition = new Vector3(_fx, _fy, 0.0f);
	}

	/// <summary>
	/// The tile itself never pops; hammer, line and bomb pops all come here and reach only a layer
	/// that is poppable.
	/// </summary>
	public void SetPop()
	{		
		if ((_layered != null) && (_layered.IsPoppableState() == true))
		{
			_layered.SetPop();
			return;
		}
	}

	public void SetPopByHammer()
	{
		SetPop();
	}

	public void SetPopByLineRemove(SkillLineRemove skill_)
	{
		SetPop();
	}

	public void SetPopByBomb()
	{
		SetPop();
	}

	/// <summary>
	/// Lock parks the tile in WAITFOREXTERNALSIGNAL, making IsStableState false until Release.
	/// </summary>
	public void Lock()
	{
		_enumGeneralState = E_TileState.WAITFOREXTERNALSIGNAL;
	}

	public void Release()
	{
		SetStableState();
	}

	/// <summary>
	/// Shows the glow and plays HIGHLIGHTTILE once; the handler added here is removed by
	/// OnTileGlowComplete when the animation ends.
	/// </summary>
	public void PlayGlow()
	{
		if (_skeletonTileGlow == null)
			return;

		_goTileGlow.SetActive(true);

		_skeletonTileGlow.enabled = true;
		_skeletonTileGlow.AnimationState.Complete += OnTileGlowComplete;
		_skeletonTileGlow.AnimationState.SetAnimation(0, "HIGHLIGHTTILE", false);
	}

	/// <summary>
	/// Unhooks itself and disables the glow skeleton, which stops further animation updates.
	/// </summary>
	private void OnTileGlowComplete(Spine.TrackEntry obj)
	{
		if (_skeletonTileGlow != null)
		{
			_skeletonTileGlow.AnimationState.Complete -= OnTileGlowComplete;
			_skeletonTileGlow.enabled = false;
		}
	}
}
