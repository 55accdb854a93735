/*
 * Tells what a jewel spend is for: lives or moves.
 */
namespace DorteRia
{
	public enum E_JEWEL_FOR_WHAT
	{
		LIFE,
		MOVE
	}
}
