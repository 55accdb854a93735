/// <summary>
/// Base for tiles: stores the tile type and shifts z order down by one type step per enum value.
/// </summary>
public abstract class AbstractTileObject : AbstractGameBoardObject
{
	protected	TilePropertyBase		_property;

	public		E_Tiletype	type;
	
	protected AbstractTileObject() { }

	public override float CalculateZOrder(float value_)
	{
		return (value_) - ((int)type * GameEngineConfig.OFFSET_TYPE_Z);
	}
}
