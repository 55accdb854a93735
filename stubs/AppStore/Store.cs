// Stands in for the app store (Google Play / App Store billing): every purchase fails, unless a test marks the product paid with SetPaid.
using System.Collections.Generic;

namespace AppStore
{
	public static class Store
	{
		static readonly HashSet<string> _paid = new HashSet<string>();
		static int _orderCount;

		// test only: the next purchase of this product is paid
		public static void SetPaid(string productId)
		{
			_paid.Add(productId);
		}

		// the paid receipt, or null when the purchase failed
		public static Receipt Buy(string productId)
		{
			if (!_paid.Remove(productId))
			{
				return null;
			}

			Receipt receipt = new Receipt();
			receipt.productId = productId;
			receipt.purchaseData = "{\"orderId\":\"GPA." + (++_orderCount) + "\",\"productId\":\"" + productId + "\"}";
			receipt.signature = "stand-in";
			return receipt;
		}
	}
}
