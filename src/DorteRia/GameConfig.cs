using System;

namespace DorteRia
{
	public static class GameConfig
	{
		public static bool IS_LOCAL = false;
		public static bool IS_LOCAL_ON_APPLAUNCH = false;
		public static bool IS_NEWMEMBER = false;
		public static bool UNLIMITED_LIFE_MODE = false;
		public static int CA_UID = 0;
		public static DateTime appStartTime;

		// jewels are stored as (value + add) * mul
		public static int creditAddFactor = 0;
		public static int creditMulFactor = 1;

		// play counters read by the app events
		public static int LAST_PLAYED_LEVEL = 0;
		public static int LEVEL_START_TIME_FROM_EPOCH = 0;
		public static int LEVEL_FAIL_COUNT_STREAK = 0;
		public static int SESSION_LEVEL_PLAY_COUNT = 0;
		public static int SESSION_LEVEL_FAIL_COUNT = 0;
		public static int NUMBER_OF_INGAMEITEM_USE = 0;
		public static int NUMBER_OF_MOVE_PURCHASED = 0;
		public static int FURNITURE_ACTION_STREAK = 0;
		public static int HOW_MANY_CLICKS_BEFORE_FURNITURE_BUY = 0;

		// the fail counts are counted by the retry board (GameRetryBoard.OnShow), where a level is failed
		public static void InitGameStateOnLevelStart()
		{
			LAST_PLAYED_LEVEL = SingletonForGameObject<GameState>.Instance.CurrentLevel;
			LEVEL_START_TIME_FROM_EPOCH = Utils.GetCurrentTimeSecondFromEpoch();
			SESSION_LEVEL_PLAY_COUNT++;
			NUMBER_OF_INGAMEITEM_USE = 0;
			NUMBER_OF_MOVE_PURCHASED = 0;
			FURNITURE_ACTION_STREAK = 0;
		}

		public static void InitGameStateOnLevelClear()
		{
			LEVEL_FAIL_COUNT_STREAK = 0;
		}
	}
}
