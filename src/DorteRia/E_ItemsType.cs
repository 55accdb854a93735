/*
 * In-game item types: NONE is zero, followed by the two hammers.
 */
namespace DorteRia
{
	public enum E_ItemsType
	{
		NONE = 0,
		SINGLEHAMMER,
		CROSSHAMMER,
	}
}
