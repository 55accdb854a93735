/*
 * Holds the jewel shop products from the last shop response. ParseProduct clears and refills the
 * id list, in response order, and the id-to-spec map, then marks the data initialized. Unknown ids
 * look up as null.
 */
using System.Collections.Generic;

namespace DorteRia
{
	public class JewelShopSpecData
	{
		public bool hasInitialized = false;
		public List<int> productList = new List<int>();

		private Dictionary<int, JewelShopSpec> _dicProduct = new Dictionary<int, JewelShopSpec>();

		public JewelShopSpecData() {}

		public void ParseProduct(ShopInfoRes res_)
		{
			productList.Clear();
			_dicProduct.Clear();

			for (int i = 0; i < res_.product.Length; i++)
			{
				productList.Add(res_.product[i].id);
				_dicProduct[res_.product[i].id] = res_.product[i];
			}

			hasInitialized = true;
		}

		public JewelShopSpec GetProductSpecByID(int id_)
		{
			JewelShopSpec spec;
			_dicProduct.TryGetValue(id_, out spec);
			return spec;
		}
	}
}
