/*
 * Enum that maps a named item index to the unlimited-life item constant.
 */
namespace DorteRia
{
	public static class CommonDefineData
	{
		public enum ITEM_INDEX
		{
			ITEM_INDEX_INFINITELIFE = ItemDefinition.ITEM_IDX_UNLIMITED_LIFE,
		}
	}
}
