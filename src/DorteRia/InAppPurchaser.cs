/*
 * Starts store purchases and reports them once the server has verified them. Purchase stores the
 * caller's callback and asks the store for a receipt. It passes the receipt's signature and data,
 * with the matching shop id, to the network manager. ServerVerificationComplete later invokes the
 * last stored callback with the product id.
 */
using System;
using System.Collections.Generic;
using AppStore;

namespace DorteRia
{
	public class InAppPurchaser : SingletonForGameObject<InAppPurchaser>
	{
		public static bool HAS_INITIALIZED = false;

		/// <summary>
		/// Only one callback is held: a newer Purchase or Initialize replaces it, so an earlier
		/// purchase's completion goes to the newer callback.
		/// </summary>
		Action<string> _onPurchaseComplete;

		protected override void DorteRiaAwake()
		{
			DontDestroyOnLoad(gameObject);
		}

		public void Initialize(Action onInitialize_, Action<string> onPurchaseComplete_)
		{
			_onPurchaseComplete = onPurchaseComplete_;
			onInitialize_();
		}

		public void Purchase(string productID_, Action<string> onPurchaseComplete_)
		{
			_onPurchaseComplete = onPurchaseComplete_;

			Receipt receipt = Store.Buy(productID_);
			if (null == receipt)
			{
				// the store refused: the purchase-failed text of the string table, nothing credited
				string text = SingletonForGameObject<TableManager>.Instance.GetstringtableRow(Table_stringtableRow.PURCHASE_RETRY_AGAIN).GetLocalString();
				PopupSingletonForGameObject<PopupManager, AbstractPopup>.Instance.Show<PopupCommon>(E_Resource.PopupCommon).SetType(text);
				return;
			}

			Singleton<NetworkManager>.Instance.ShopJewel(productID_, receipt.signature, receipt.purchaseData, GetShopID(productID_));
		}

		public void ServerVerificationComplete(string productID_)
		{
			if (null != _onPurchaseComplete)
			{
				_onPurchaseComplete(productID_);
			}
		}

		public static void Clear()
		{
			HAS_INITIALIZED = false;
		}

		/// <summary>
		/// Matches the store product id against the parsed shop list and returns the first matching
		/// id; 0 means no product matched.
		/// </summary>
		int GetShopID(string productID_)
		{
			JewelShopSpecData specData = SingletonForGameObject<DataManager>.Instance.GetSpecData().jewelShopSpecData;
			List<int> productList = specData.productList;
			for (int i = 0; i < productList.Count; ++i)
			{
				if (specData.GetProductSpecByID(productList[i]).product_id == productID_)
				{
					return productList[i];
				}
			}

			return 0;
		}
	}
}
