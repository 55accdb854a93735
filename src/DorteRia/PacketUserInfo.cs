/*
 * A serializable record of a user's uid, nickname, level, stage, coins, jewels, life time, dates
 * and payment counts.
 */
using System;

namespace DorteRia
{
	[Serializable]
	public class PacketUserInfo
	{
		public int uid;
		public string nickname;
		public int level;
		public int stage;
		public int coin;
		public int jewel;
		public int life_time;
		public int reg_date;
		public int login_date;
		public int pay_cnt;
		public float pay_total;
		public int pay_date;
	}
}
