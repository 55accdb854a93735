/*
 * Serializable response carrying an error, a message and an array of JewelShopSpec products.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class ShopInfoRes
	{
		public int error;
		public string message;
		public JewelShopSpec[] product;
	}
}
