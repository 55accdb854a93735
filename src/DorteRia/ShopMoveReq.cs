/*
 * Serializable request struct of two ints: jewel and uid.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct ShopMoveReq
	{
		public int jewel;
		public int uid;
	}
}
