/*
 * Serializable level game info; GameRetryBoard reads bit i of boosters as whether booster slot i
 * is enabled.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class PacketGameInfo
	{
		public int gid;
		public int move_cnt;
		public int difficulty;
		public int items;
		public int boosters;
		public int powerup;
		public string drop_data;
		public string board_data;
		public string clear_condition;
		public string system_data;
		public string mission_data;
	}
}
