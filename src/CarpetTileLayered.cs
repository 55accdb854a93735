/*
 * Carpet layer: sets its type, carpet properties and stable start state; everything else is
 * inherited.
 */
using UnityEngine;

public class CarpetTileLayered : TileLayeredBase
{
    public CarpetTileLayered() : base()
    {
        type = E_TileLayeredType.CARPET;
        
        _property = Properties.CARPET_TILELAYERED;
        _enumGeneralState = E_TileLayeredState.STABLE;
    }   
}
