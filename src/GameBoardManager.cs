/*
 * Owns every tile, layered tile, block and layered block on the board. The Alloc methods build one
 * object by type, apply its parameters and skin, and add it to a list. Each UpdateMe call advances
 * all registered objects, queues those ready to be disposed and recomputes a board-wide stability
 * flag, then destroys and unlinks the queued objects at the end. IsStable combines that flag with
 * a fresh check of each object, and the Pop methods mark blocks to pop. The lists exist only after
 * Init has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameBoardManager : DorteRia.Singleton<GameBoardManager> {

	/// <summary>
	/// Set by the first Init, so repeated calls keep the existing lists; Clear does nothing until
	/// it is set.
	/// </summary>
	private bool        _bInited = false;
	private List<TileBase> _listTile;
	private List<TileLayeredBase> _listTileLayered;
	/// <summary>
	/// The three ToDispose lists hold objects flagged during UpdateMe until Dispose runs, so the
	/// main lists are not changed while they are being iterated.
	/// </summary>
	private List<TileLayeredBase> _listTileLayeredToDispose;
	private List<BlockBase> _listBlock;
	private List<BlockBase> _listBlockToDispose;
	private List<BlockLayeredBase> _listBlockLayered;
	private List<BlockLayeredBase> _listBlockLayeredToDispose;
	
	/// <summary>
	/// Cleared by UpdateMe when any object reports an unstable state or the block count changed
	/// during the frame; read first by IsStable.
	/// </summary>
	private bool        _bStable = false;

	/// <summary>
	/// Logs when the garbage collector finalizes the instance.
	/// </summary>
	~GameBoardManager() {
		Debug.Log("????? GameBoardMAnager destroyed");
	}

	public void Init() {
		if ( _bInited ) return;
		_bInited = true;

		_listTile = new List<TileBase>();
		_listTileLayered = new List<TileLayeredBase>();
		_listTileLayeredToDispose = new List<TileLayeredBase>();
		_listBlock = new List<BlockBase>();
		_listBlockToDispose = new List<BlockBase>();
		_listBlockLayered = new List<BlockLayeredBase>();
		_listBlockLayeredToDispose = new List<BlockLayeredBase>();
	}

	/// <summary>
	/// Destroys and forgets every registered object, in the order tiles, layered tiles, blocks,
	/// layered blocks.
	/// </summary>
	public void Clear() {
		if ( !_bInited ) return;

		foreach ( TileBase tile in _listTile ) {
			tile.Destroy();
		}
		_listTile.Clear();

		foreach ( TileLayeredBase tileLayered in _listTileLayered ) {
			tileLayered.Destroy();
		}
		_listTileLayered.Clear();

		foreach ( BlockBase block in _listBlock ) {
			block.Destroy();
		}
		_listBlock.Clear();

		foreach ( BlockLayeredBase blockLayered in _listBlockLayered ) {
			blockLayered.Destroy();
		}
		_listBlockLayered.Clear();
	}

	public void UpdateMe(float delta) {
		// Starts true each frame; any unstable object below, or a change in the block count, turns
		// it off.
		_bStable = true;

		foreach ( TileBase tile in _listTile ) {
		}

		foreach ( TileLayeredBase tileLayered in _listTileLayered ) {
			tileLayered.UpdateMe( delta );

			// The IndexOf guard keeps an object from being queued more than once.
			if ( tileLayered.IsReadyToDisposeState() && _listTileLayeredToDispose.IndexOf( tileLayered ) == -1 ) {
				_listTileLayeredToDispose.Add( tileLayered );
			}

			if ( !tileLayered.IsStableState() ) _bStable = false;
		}

		BlockBase block;
		// Both this count and the loop bound n are taken before the loop, so blocks appended while
		// blocks update are not updated this frame. The count comparison after the loop then marks
		// the board unstable: for example, 10 blocks before and 12 after sets _bStable to false.
		int blockCount = _listBlock.Count;
		for ( int i = 0, n = _listBlock.Count; i < n; ++i ) {
			block = _listBlock[ i ];
			block.UpdateMe( delta );

			if ( block.IsReadyToDisposeState() && _listBlockToDispose.IndexOf( block ) == -1 ) {
				_listBlockToDispose.Add( block );
			}

			if ( !block.IsStableState() ) _bStable = false;
		}

		if ( blockCount != _listBlock.Count ) _bStable = false;

		foreach ( BlockLayeredBase blockLayered in _listBlockLayered ) {
			blockLayered.UpdateMe( delta );

			if ( blockLayered.IsReadyToDisposeState() && _listBlockLayeredToDispose.IndexOf( blockLayered ) == -1 ) {
				_listBlockLayeredToDispose.Add( blockLayered );
			}

			if ( !blockLayered.IsStableState() ) _bStable = false;
		}
		// Runs after all lists have been iterated, so removals cannot disturb the loops above.
		Dispose();
	}

	/// <summary>
	/// Destroys each queued object, removes it from its main list when IndexOf finds it (RemoveAt
	/// is skipped on -1), and then empties the queue.
	/// </summary>
	private void Dispose() {
		int index;

		foreach ( TileLayeredBase tileLayered in _listTileLayeredToDispose ) {
			tileLayered.Destroy();

			index = _listTileLayered.IndexOf( tileLayered );
			if ( index != -1 ) {
				_listTileLayered.RemoveAt( index );
			}
		}
		_listTileLayeredToDispose.Clear();

		foreach ( BlockBase block in _listBlockToDispose ) {
			block.Destroy();

			index = _listBlock.IndexOf( block );
			if ( index != -1 ) {
				_listBlock.RemoveAt( index );
			}
		}
		_listBlockToDispose.Clear();

		foreach ( BlockLayeredBase blockLayered in _listBlockLayeredToDispose ) {
			blockLayered.Destroy();

			index = _listBlockLayered.IndexOf( blockLayered );
			if ( index != -1 ) {
				_listBlockLayered.RemoveAt( index );
			}
		}
		_listBlockLayeredToDispose.Clear();
	}

	/// <summary>
	/// Unknown types return null and register nothing. SetParam runs before SetSkin, and the new
	/// tile joins _listTile so that Clear destroys it.
	/// </summary>
	public TileBase AllocTile( E_Tiletype type_, GameBoardObjectParameter param_ ) {
		TileBase tile = null;
		switch ( type_ ) {
			case E_Tiletype.NORMAL:		tile = new NormalTile();	break;
			case E_Tiletype.PIPE:		tile = new PipeTile();		break;
		}
		if ( tile == null ) return null;

		tile.SetParam( param_ );
		tile.SetSkin();
		_listTile.Add( tile );
		return tile;
	}

	public TileLayeredBase AllocTileLayeredBase( E_TileLayeredType type_, GameBoardObjectParameter param_ = null ) {
		TileLayeredBase tileLayeredBase = null;
		switch ( type_ ) {
			case E_TileLayeredType.GRASS:
				tileLayeredBase = new GrassTileLayered();
				break;
			case E_TileLayeredType.CARPET:
				tileLayeredBase = new CarpetTileLayered();
				// Creating a carpet reports to GameState through DecreaseCollectTileLayeredCount
				// with the arguments -1 and 1.
				DorteRia.SingletonForGameObject<GameState>.Instance.DecreaseCollectTileLayeredCount( E_TileLayeredType.CARPET, -1, 1 );
				break;
		}
		if ( tileLayeredBase == null ) return null;

		tileLayeredBase.SetParam( param_ );
		tileLayeredBase.SetSkin();
		_listTileLayered.Add( tileLayeredBase );
		return tileLayeredBase;
	}

	public BlockBase AllocBlock( E_Blocktype type_, GameBoardObjectParameter param_ = null ) {
		BlockBase block = null;
		switch ( type_ ) {
			case E_Blocktype.NORMAL:		block = new NormalBlock();			break;
			case E_Blocktype.HORIZONTAL:	block = new HorizontalBlock();		break;
			case E_Blocktype.VERTICAL:		block = new VerticalBlock();		break;
			case E_Blocktype.RAINBOW:		block = new RainbowBlock();			break;
			case E_Blocktype.BOMB:			block = new BombBlock();			break;
			case E_Blocktype.BOOMERANG:		block = new BoomerangBlock();		break;
			case E_Blocktype.BOX:			block = new BoxBlock();				break;
			case E_Blocktype.BRINGDOWN:
				block = new BringdownBlock();
				// Each bringdown block created raises the on-board count by one and lowers the
				// remaining count by one.
				DorteRia.SingletonForGameObject<GameState>.Instance.bringdownCountOnBoard++;
				DorteRia.SingletonForGameObject<GameState>.Instance.bringdownRemain--;
				break;
			case E_Blocktype.WOODBLOCK:		block = new WoodBlock();			break;
			case E_Blocktype.SHIELD:		block = new ShieldBlock();			break;
			case E_Blocktype.BONUSBOMB:		block = new BonusBombBlock();		break;
			case E_Blocktype.BIGBONUSBOMB:	block = new BigBonusBombBlock();	break;
			case E_Blocktype.BUBBLE:
				block = new BubbleBlock();
				// Creating a bubble reports to GameState through IncreaseCollectBlockCount with
				// the arguments -1 and 1.
				DorteRia.SingletonForGameObject<GameState>.Instance.IncreaseCollectBlockCount( E_Blocktype.BUBBLE, -1, 1 );
				break;
			case E_Blocktype.JACKINTHEBOX:		block = new JackInTheBoxBlock();	break;
			case E_Blocktype.BIGPLATE:			block = new BigPlateBlock();		break;
			case E_Blocktype.GAMCHO:			block = new GamchoBlock();			break;
		}
		// Types without a case fall through to null, and the block is not added to _listBlock.
		if ( block == null ) return null;

		block.SetParam( param_ );
		block.SetSkin();
		_listBlock.Add( block );
		return block;
	}

	public BlockLayeredBase AllocBlockLayeredBase( E_BlockLayeredType type_, GameBoardObjectParameter param_ ) {
		BlockLayeredBase blockLayered = null;
		switch ( type_ ) {
			case E_BlockLayeredType.SPRINGJAIL:		blockLayered = new SpringJailBlockLayered();		break;
			case E_BlockLayeredType.SLIME:			blockLayered = new SlimeBlockLayered();				break;
			case E_BlockLayeredType.ICE:			blockLayered = new IceBlockLayered();				break;
		}
		if ( blockLayered == null ) return null;

		blockLayered.SetParam( param_ );
		blockLayered.SetSkin();
		_listBlockLayered.Add( blockLayered );
		return blockLayered;
	}

	/// <summary>
	/// The flag from the last UpdateMe is checked first, then every object's current state, so a
	/// change since that update is also seen. It returns false at the first unstable object.
	/// </summary>
	public bool IsStable() {
		if ( !_bStable ) return false;

		foreach ( TileBase tile in _listTile ) {
		}

		foreach ( TileLayeredBase tileLayered in _listTileLayered ) {
			if ( !tileLayered.IsStableState() ) return false;
		}

		foreach ( BlockBase block in _listBlock ) {
			if ( !block.IsStableState() ) return false;
		}

		foreach ( BlockLayeredBase blockLayered in _listBlockLayered ) {
			if ( !blockLayered.IsStableState() ) return false;
		}

		return true;
	}

	public void PopRandom() {
		// The integer Range excludes its upper bound, so color is 0 to 4. Every block of that
		// color is popped, and none are popped if no block has it.
		int color = UnityEngine.Random.Range( 0, 5 );
		foreach ( BlockBase block in _listBlock ) {
			if ( block.color == color ) {
				block.SetPop( true, false );
			}
		}
	}

	/// <summary>
	/// Same as PopRandom but with the color passed in.
	/// </summary>
	public void PopColor( int color ) {
		foreach ( BlockBase block in _listBlock ) {
			if ( block.color == color ) {
				block.SetPop( true, false );
			}
		}
	}

	/// <summary>
	/// Marks every registered block to pop, whatever its color.
	/// </summary>
	public void PopAll() {
		foreach ( BlockBase block in _listBlock ) {
			block.SetPop( true, false );
		}
	}
}
