/*
 * Server action codes for hammer use, pinned to the values 11 and 12.
 */
namespace DorteRia
{
	public enum E_SvrAction
	{
		IN_ITEM_SINGLEHAMMER_USE = 11,
		IN_ITEM_CROSSHAMMER_USE = 12
	}
}
