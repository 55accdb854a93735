/*
 * Serializable request struct with signature and purchase strings, int currency and level fields,
 * and item and booster arrays.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct ShopJewelReq
	{
		public int uid;
		public int id;
		public string signature;
		public string purchase;
		public int jewel;
		public int coin;
		public int level;
		public IngameItemUserParamSpec[] item;
		public BoosterUserParamSpec[] booster;
	}
}
