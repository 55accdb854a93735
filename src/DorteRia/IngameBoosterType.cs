/*
 * Booster types whose values are the single and cross hammer item indices.
 */
namespace DorteRia
{
	public enum IngameBoosterType
	{
		MoreColor = ItemDefinition.ITEM_IDX_SINGLE_HAMMER,
		Relocation = ItemDefinition.ITEM_IDX_CROSS_HAMMER
	}
}
