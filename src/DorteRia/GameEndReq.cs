/*
 * Serializable game-end request: the level result, currencies, moves, success flag, and item and
 * booster counts.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public struct GameEndReq
	{
		public int uid;
		public int level;
		public int coin;
		public int jewel;
		public int move;
		public bool success;
		public int life_time;
		public IngameItemUserParamSpec[] item;
		public BoosterUserParamSpec[] booster;
	}
}
