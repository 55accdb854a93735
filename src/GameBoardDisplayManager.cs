/*
 * Singleton that groups board visuals into four containers under one root, one per layer: tiles,
 * inner effects, blocks and outer effects. SetDisplayHierachy builds them on its first call and
 * ignores later ones, so every Add method needs it first. Clear needs both Init and that call, and
 * only detaches children without destroying them.
 */
using DorteRia;
using UnityEngine;

public class GameBoardDisplayManager : Singleton<GameBoardDisplayManager> {

	private enum E_DPLAYER {
		TILE = 0, INNEREFFECT, BLOCK, OUTEREFFECT, TOTAL
	}

	private static readonly float _layerZGap = 1000f;

	private bool _bInited = false;

	// containers
	private GameObject _rootContainer = null;
	private GameObject[] _displayLayers = null;

	public void Init () {

		if (_bInited) {
			return ;
		}
		_bInited = true;
	}

	public void Clear () {

		if (_bInited == false) {
			return ;
		}

		int maxLayer = (int)E_DPLAYER.TOTAL;
		for (int i = 0; i < maxLayer; i++) {
			_displayLayers[i].transform.DetachChildren ();
		}
	}

	public void SetDisplayHierachy (GameObject root) {

		if (_rootContainer != null) {
			return;
		}

		_rootContainer = root;

		InitDisplayLayers ();
	}

	private void InitDisplayLayers () {
		int maxLayer = (int)E_DPLAYER.TOTAL;

		_displayLayers = new GameObject[maxLayer];
		for (int i = 0; i < maxLayer; i++) {

			_displayLayers [i] = new GameObject ();
			_displayLayers [i].transform.SetParent (_rootContainer.transform);
			// Each layer sits at (TOTAL - index) * 1000 along z: tiles at 4000, inner effects
			// 3000, blocks 2000, outer effects 1000.
			_displayLayers [i].transform.localPosition = new Vector3 (0, 0, (maxLayer - i) * _layerZGap);
		}

		_displayLayers [(int)E_DPLAYER.TILE].name = "TILE_CONTAINER";
		_displayLayers [(int)E_DPLAYER.INNEREFFECT].name = "INNEREFFECT_CONTAINER";
		_displayLayers [(int)E_DPLAYER.BLOCK].name = "BLOCK_CONTAINER";
		_displayLayers [(int)E_DPLAYER.OUTEREFFECT].name = "OUTEREFFECT_CONTAINER";		
	}

	/// <summary>
	/// Passing false keeps the object's local transform, so positions set by callers are relative
	/// to the layer container.
	/// </summary>
	public void AddTileObject (GameObject obj) {
		obj.transform.SetParent (_displayLayers [(int)E_DPLAYER.TILE].transform, false);
	}

	/// <summary>
	/// The Remove methods only unparent the object.
	/// </summary>
	public void RemoveTileObject (GameObject obj) {
		obj.transform.parent = null;
	}

	public void AddInnerEffect (GameObject obj_) {
		obj_.transform.SetParent(_displayLayers[(int)E_DPLAYER.INNEREFFECT].transform, false);
	}

	public void AddBlockObject (GameObject obj) {
		obj.transform.SetParent (_displayLayers [(int)E_DPLAYER.BLOCK].transform, false);
	}

	public void RemoveBlockObject (GameObject obj) {
		obj.transform.parent = null;
	}

	public void AddOuterEffect (GameObject obj) {
		obj.transform.SetParent (_displayLayers [(int)E_DPLAYER.OUTEREFFECT].transform, false);
	}

	public void RemoveOuterEffect (GameObject obj) {
		obj.transform.parent = null;
	}
}
