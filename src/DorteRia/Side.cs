/*
 * Eight sides and corners. Right comes first, with value 0.
 */
namespace DorteRia
{
	public enum Side
	{
		Right,
		Left,
		Top,
		Bottom,
		RightTop,
		RightBottom,
		LeftTop,
		LeftBottom,
	}
}
