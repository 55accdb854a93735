/// <summary>
/// Base for objects layered on a tile, holding type, color, direction, distance, health and the
/// owning tile; its z order subtracts a category offset plus a per-type step.
/// </summary>
public abstract class AbstractTileLayeredObject : AbstractGameBoardObject
{
	protected	TileLayeredPropertyBase		_property;

	public E_TileLayeredType type;
	public int					color;
	public int					direction;
	public int  				distance;
	public int					health = 1;

	public TileBase				tile;
			    
    protected AbstractTileLayeredObject() { }

	public override float CalculateZOrder(float value_)
	{
		return (value_) - (GameEngineConfig.OFFSET_CATEGORY_Z) - (((int)type) * GameEngineConfig.OFFSET_TYPE_Z);
	}
}
