/*
 * Serializable response with error, id, a PacketUserInfo, and item and booster arrays.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ShopJewelRes
	{
		public int error;
		public int id;
		public PacketUserInfo user;
		public IngameItemUserParamSpec[] item;
		public BoosterUserParamSpec[] booster;
	}
}
