/*
 * Serializable request struct of four ints: coin, level, jewel and life_time.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct UserUpdateReq
	{
		public int coin;
		public int level;
		public int jewel;
		public int life_time;
	}
}
