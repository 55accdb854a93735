/// <summary>
/// Tile settings, adding nothing to the shared skin and animation fields.
/// </summary>
public class TilePropertyBase : BoardObjectPropertyBase
{
	public TilePropertyBase() { }
}
