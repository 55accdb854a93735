/*
 * Serializable response holding an int error and one IngameItemUserParamSpec item.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ShopItemRes
	{
		public int error;
		public IngameItemUserParamSpec item;
	}
}
