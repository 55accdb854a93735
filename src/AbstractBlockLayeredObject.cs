/// <summary>
/// Holds a layer's type, covered block and level values; z order subtracts a category offset plus
/// the type's enum index times a per-type offset.
/// </summary>
public abstract class AbstractBlockLayeredObject : AbstractGameBoardObject
{
    protected BlockLayeredPropertyBase _property;
    public E_BlockLayeredType type;
    public BlockBase block;
    public int color;
    public int direction;
    public int distance;
    public int health = 1;

    protected AbstractBlockLayeredObject()
    {
    }

    public override float CalculateZOrder(float value_)
    {
        return value_ - GameEngineConfig.OFFSET_CATEGORY_Z - (int)this.type * GameEngineConfig.OFFSET_TYPE_Z;
    }
}
