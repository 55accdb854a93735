/*
 * Serializable request struct of three ints: idx, jewel and uid.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct ShopLifeReq
	{
		public int idx;
		public int jewel;
		public int uid;
	}
}
