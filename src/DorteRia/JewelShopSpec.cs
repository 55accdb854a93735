/*
 * Serializable jewel shop product: id, store product id, jewel amount and price.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class JewelShopSpec
	{
		public int id;
		public string product_id;
		public int jewel_amount;
		public float price;
	}
}
