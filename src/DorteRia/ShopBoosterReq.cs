/*
 * Serializable request struct of four ints: uid, booster_id, cnt and jewel.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct ShopBoosterReq
	{
		public int uid;
		public int booster_id;
		public int cnt;
		public int jewel;
	}
}
