/*
 * Copies the config table's values into typed fields, one row per field, and derives the largest
 * level clear reward from three of them. ParseData must run after the tables are loaded, because
 * GetValue reads each row through the TableManager.
 */
namespace DorteRia
{
	public class OptionSpecData
	{
		public int max_level;
		public int max_episode;
		public int max_furniture;
		public int max_life;
		public float life_time;
		public int initial_coin;
		public int initial_jewel;
		public int price_five_move;
		public int price_full_lives;
		public int coin_reward_per_extra_move;
		public int max_coin_reward_move_amount;
		public int coin_reward_per_level_clear;
		/// <summary>
		/// The only field not read from a row: it is computed at the end of ParseData.
		/// </summary>
		public int max_level_clear_reward;
		public int price_item_single_hammer;
		public int price_item_double_hammer;
		public int price_booster_firebome;
		public int price_booster_tv;
		public int price_booster_plane;

		public OptionSpecData() {}

		/// <summary>
		/// Example: a clear reward of 50, 10 coins per extra move and at most 5 rewarded moves give
		/// max_level_clear_reward = 50 + 10 × 5 = 100.
		/// </summary>
		public void ParseData()
		{
			max_level = GetValue(Table_configRow.MAX_LEVEL);
			max_episode = GetValue(Table_configRow.MAX_EPISODE);
			max_furniture = GetValue(Table_configRow.MAX_FURNITURE);
			max_life = GetValue(Table_configRow.MAX_LIFE);
			// The charge time row holds an int, stored here as a float.
			life_time = GetValue(Table_configRow.LIFE_CHARGE_TIME);
			initial_coin = GetValue(Table_configRow.INITIAL_COIN);
			initial_jewel = GetValue(Table_configRow.INITIAL_JEWEL);
			price_five_move = GetValue(Table_configRow.PRICE_FIVE_MOVES);
			price_full_lives = GetValue(Table_configRow.PRICE_FULL_LIFE);
			coin_reward_per_extra_move = GetValue(Table_configRow.REWARD_COIN_PER_EXTRA_MOVE);
			max_coin_reward_move_amount = GetValue(Table_configRow.MAX_REWARD_MOVE);
			coin_reward_per_level_clear = GetValue(Table_configRow.LEVEL_CLEAR_COIN_REWARD);
			price_item_single_hammer = GetValue(Table_configRow.PRICE_INGAME_SINGLE_HAMMER);
			price_item_double_hammer = GetValue(Table_configRow.PRICE_INGAME_DOUBLE_HAMMER);
			price_booster_firebome = GetValue(Table_configRow.PRICE_BOOSTER_FIREBOMB);
			price_booster_tv = GetValue(Table_configRow.PRICE_BOOSTER_TV);
			price_booster_plane = GetValue(Table_configRow.PRICE_BOOSTER_PLANE);

			// the clear reward plus the most that the extra moves can add
			max_level_clear_reward = coin_reward_per_level_clear + coin_reward_per_extra_move * max_coin_reward_move_amount;
		}

		/// <summary>
		/// Every field comes through this one lookup of a config row by its id.
		/// </summary>
		private int GetValue(int id_)
		{
			return SingletonForGameObject<TableManager>.Instance.GetconfigRow(id_).value;
		}
	}
}
