// Stand-in game server: what it keeps of one player (the `user` record of USER_GET, item/booster counts, furniture per stage, purchases).
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class User
	{
		public int uid;
		public string facebook_id = "0";
		public string nickname = "";
		public int level;   // 0 until the game first pushes its data
		public int stage = 1;
		public int coin;
		public int jewel;
		public int life_time;
		public int reg_date;
		public int login_date;
		public int pay_cnt;
		public float pay_total;
		public int pay_date;
		public readonly SortedDictionary<int, int> items = new SortedDictionary<int, int>();
		public readonly SortedDictionary<int, int> boosters = new SortedDictionary<int, int>();
		public readonly SortedDictionary<int, JsonObject> furniture = new SortedDictionary<int, JsonObject>();
		public readonly List<string> purchases = new List<string>();

		public JsonObject Record()
		{
			return new JsonObject {
				["uid"] = uid, ["level"] = level, ["nickname"] = nickname, ["stage"] = stage, ["coin"] = coin, ["jewel"] = jewel,
				["life_time"] = life_time, ["reg_date"] = reg_date, ["login_date"] = login_date,
				["pay_cnt"] = pay_cnt, ["pay_total"] = pay_total, ["pay_date"] = pay_date
			};
		}

		public JsonArray Counts(SortedDictionary<int, int> counts, string key)
		{
			JsonArray list = new JsonArray();
			foreach (KeyValuePair<int, int> pair in counts) list.Add(new JsonObject { [key] = pair.Key, ["cnt"] = pair.Value });
			return list;
		}

		public JsonArray Furniture()
		{
			JsonArray list = new JsonArray();
			foreach (JsonObject entry in furniture.Values) list.Add(entry.DeepClone());
			return list;
		}
	}
}
