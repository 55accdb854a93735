/*
 * Plain tile with a checkerboard look: on cell assignment its Spine skin plays BGTILE1 when
 * Col+Row is even and BGTILE2 when odd, e.g. Col 1 Row 2 gives BGTILE2, then freezes under static
 * idle. SetSkin must run first.
 */
using UnityEngine;

public class NormalTile : TileBase
{
	public NormalTile()
	{
		type				= E_Tiletype.NORMAL;
		_property			= Properties.NORMAL_TILE;
		_enumGeneralState	= E_TileState.STABLE;		
	}

	public override void AssignBoardCell (BoardCell boardcell_)
	{
		base.AssignBoardCell(boardcell_);

		if (boardcell != null)
		{
			_skeletonSkin.enabled = true;

			if( ( boardcell.Col + boardcell.Row ) % 2 == 0 )
			{
				_skeletonSkin.AnimationState.SetAnimation(0, "BGTILE1", false);	
			}
			else
			{
				_skeletonSkin.AnimationState.SetAnimation(0, "BGTILE2", false);	
			}

			if (_property.isStaticIdle)
			{
				_skeletonSkin.Update(Time.fixedDeltaTime);
				_skeletonSkin.LateUpdate();
				_skeletonSkin.enabled = false;
			}
		}			
	}	
}
