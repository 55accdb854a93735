/// <summary>
/// Unity event carrying the sending cell and a payload object.
/// </summary>
public class BoardCellEvent : UnityEngine.Events.UnityEvent<BoardCell, object>
{
}
