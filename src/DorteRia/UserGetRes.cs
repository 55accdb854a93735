/*
 * Serializable response bundling error, message, a PacketUserInfo, and item, booster and furniture
 * arrays.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class UserGetRes
	{
		public int error;
		public string message;
		public PacketUserInfo user;
		public IngameItemUserParamSpec[] item;
		public BoosterUserParamSpec[] booster;
		public FurnitureGetResData[] furniture;
	}
}
