/*
 * Directions read by SlidableUIBase.gapVector; NONE gives a zero offset.
 */
namespace DorteRia
{
	public enum SlideType
	{
		NONE,
		UP,
		DOWN,
		LEFT,
		RIGHT
	}
}
