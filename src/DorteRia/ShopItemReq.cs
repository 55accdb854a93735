/*
 * Serializable request struct of four ints: uid, item_id, cnt and jewel.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct ShopItemReq
	{
		public int uid;
		public int item_id;
		public int cnt;
		public int jewel;
	}
}
