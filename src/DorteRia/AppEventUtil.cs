/*
 * Computes the values attached to analytics events: session length and gap from two static times,
 * calendar-day counts in UTC, install and purchase figures, 50-level ranges, item names, prices
 * and counts, and life and booster state. Many getters read the DataManager, GameState or
 * LifeManager singletons, so those must exist before the getters are called. recordSessionTime
 * resets both session times.
 */
using System;
using Facebook.Unity;
using UnityEngine;

namespace DorteRia
{
	public static class AppEventUtil
	{
		public static int OUTOFMOVE_CNT = 0;

		/// <summary>
		/// Static initializers run in textual order, so _sessionStartTime is set before
		/// _lastSessionTime copies it. Both keep these values until recordSessionTime runs.
		/// </summary>
		static int _sessionStartTime = Utils.GetCurrentTimeSecondFromEpoch();
		static int _lastSessionTime = _sessionStartTime;

		public static string deviceID
		{
			// Calls Utility.GetDeviceID on every read; nothing is cached here.
			get { return Utility.GetDeviceID(); }
		}

		// the session starts now (at login, before the saved user data is loaded and its session end
		// time renewed): the "since last session end" values count from the saved session_end_time
		public static void recordSessionTime()
		{
			_sessionStartTime = Utils.GetCurrentTimeSecondFromEpoch();
			// Without a saved "bud" entry, the last session end equals the start, so the
			// since-last values begin at 0.
			_lastSessionTime = PlayerPrefsManager.HasKey("bud") ? JsonUtility.FromJson<BasicUserData>(PlayerPrefsManager.GetString("bud")).session_end_time : _sessionStartTime;
		}

		public static int GetSessionTimeinTenSeconds()
		{
			// Rounded down to a multiple of ten: 37 seconds gives 30.
			return (Utils.GetCurrentTimeSecondFromEpoch() - _sessionStartTime) / 10 * 10;
		}

		public static int GetDaysSinceLastSessionEnd()
		{
			return GetDaysSinceCertainTimeUTC(_lastSessionTime);
		}

		public static int GetHoursSinceLastSessionEnd()
		{
			// Whole hours, truncated: a difference of 7199 gives 1.
			return (Utils.GetCurrentTimeSecondFromEpoch() - _lastSessionTime) / 3600;
		}

		public static int GetDaysSinceCertainTimeUTC(int epochSeconds_)
		{
			// Counts calendar days between UTC dates, not elapsed 24-hour spans. From 23:59 one
			// day to 00:01 the next gives 1.
			return (DateTime.UtcNow.Date - Utils.epochStart.AddSeconds(epochSeconds_).Date).Days;
		}

		public static int GetDaysSinceInstall()
		{
			return GetDaysSinceCertainTimeUTC(BasicData().reg_date);
		}

		public static string GetDateOfInstall()
		{
			return Utils.epochStart.AddSeconds(BasicData().reg_date).ToString("yyyy-MM-dd");
		}

		public static int GetDaysSinceLastPurchase()
		{
			// Returns -1 when the player has no purchases.
			return BasicData().pay_cnt > 0 ? GetDaysSinceCertainTimeUTC(BasicData().pay_date) : -1;
		}

		public static float GetUserAveragePurchase()
		{
			// Returns 0 when pay_cnt is 0, so there is no division by zero.
			return BasicData().pay_cnt > 0 ? BasicData().pay_total / BasicData().pay_cnt : 0f;
		}

		public static string UserAccountPlatform()
		{
			return FB.IsLoggedIn ? "FACEBOOK" : "GUEST";
		}

		public static string GetDevicePlatform()
		{
			return "Android";
		}

		public static string GetCurrentSceneName()
		{
			return SingletonForGameObject<SceneTransitionManager>.Instance.GetCurrentSceneName();
		}

		public static string GetTimeStampDayOfWeek()
		{
			// Day of week and hour use the local clock, unlike the UTC day counts above.
			return DateTime.Now.DayOfWeek.ToString();
		}

		public static int GetTimeStampTimeInADay()
		{
			return DateTime.Now.Hour;
		}

		public static int GetHighestPlayableLevel()
		{
			// The user's gid, capped by max_level from the option spec.
			return Mathf.Min(BasicData().gid, SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData.max_level);
		}

		public static string GetHighestPlayableLevel50Range()
		{
			return GetLevel50Range(GetHighestPlayableLevel());
		}

		public static string GetLastPlayedLevel50Range()
		{
			return GetLevel50Range(GameConfig.LAST_PLAYED_LEVEL);
		}

		static string GetLevel50Range(int level_)
		{
			// Blocks of 50 starting at 1. Level 73 gives (72 / 50) * 50 + 1 = 51, so "51-100", and
			// level 50 gives "1-50". Integer division truncates toward zero, so level 0 also gives
			// "1-50".
			int start = (level_ - 1) / 50 * 50 + 1;
			return string.Format("{0}-{1}", start, start + 49);
		}

		public static int GetTrailerStageNum()
		{
			return UserData.FOCUSED_EPISODE;
		}

		public static int GetTrailerOpenedFurnitureNum(int episodeID_)
		{
			// An episodeID_ of -1 means the focused episode.
			int episode = episodeID_ == -1 ? UserData.FOCUSED_EPISODE : episodeID_;
			return SingletonForGameObject<DataManager>.Instance.GetUserData().trailerUserData.GetEpisodeTrailer(episode).GetOpenedFurnitureNum();
		}

		public static object GetUserPerceivedLifeBalance()
		{
			// Returns either the string "UNLIMITED" or the current life count, hence the object
			// return type.
			if (SingletonForGameObject<LifeManager>.Instance.isUnlimitedMode)
			{
				return "UNLIMITED";
			}

			return SingletonForGameObject<LifeManager>.Instance.currentLife;
		}

		public static int GetNumberOfBoosterUsedLevelStart()
		{
			GameState state = SingletonForGameObject<GameState>.Instance;
			// A value from 0 to 3, one for each booster flag set.
			return (state.booster_1 ? 1 : 0) + (state.booster_2 ? 1 : 0) + (state.booster_3 ? 1 : 0);
		}

		public static int GetLevelObjectiveLeftCount()
		{
			int count = 0;
			foreach (CollectData target in SingletonForGameObject<GameState>.Instance.collectTargets)
			{
				// Negative counts add nothing: targets at 3, -2 and 5 give 8.
				count += Mathf.Max(0, target.currentRealCount);
			}

			return count;
		}

		public static int GetItemErasePossNum()
		{
			return ItemCount(ItemDefinition.ITEM_IDX_SINGLE_HAMMER);
		}

		public static int GetItemScissorsPossNum()
		{
			return ItemCount(ItemDefinition.ITEM_IDX_CROSS_HAMMER);
		}

		public static string GetItemNameByIDX(int itemIdx_)
		{
			switch (itemIdx_)
			{
				case ItemDefinition.ITEM_IDX_SINGLE_HAMMER: return "SINGLE_HAMMER";
				case ItemDefinition.ITEM_IDX_CROSS_HAMMER: return "CROSS_HAMMER";
				case ItemDefinition.ITEM_IDX_BOOSTER_PACK_FIRE_BOMB: return "FIRE_BOMB";
				case ItemDefinition.ITEM_IDX_BOOSTER_PACK_TV: return "TV";
				case ItemDefinition.ITEM_IDX_BOOSTER_PACK_PLANE: return "PLANE";
				case ItemDefinition.ITEM_IDX_UNLIMITED_LIFE: return "UNLIMITED_LIFE";
				case ItemDefinition.ITEM_IDX_FIVE_MOVE: return "FIVE_MOVES";
				case ItemDefinition.ITEM_IDX_LIFE: return "LIFE";
				// Any index not listed gives "NONE".
				default: return "NONE";
			}
		}

		public static int GetItemPriceByIDX(int itemIdx_, int count_)
		{
			OptionSpecData option = SingletonForGameObject<DataManager>.Instance.GetSpecData().optionSpecData;
			switch (itemIdx_)
			{
				// Five moves and full lives are priced from the option spec, and every other item
				// from its own jewel price. Each price is multiplied by count_.
				case ItemDefinition.ITEM_IDX_FIVE_MOVE: return option.price_five_move * count_;
				case ItemDefinition.ITEM_IDX_LIFE: return option.price_full_lives * count_;
				default: return SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(itemIdx_).GetJewelPrice() * count_;
			}
		}

		public static string GetJewelSpentCategory(int itemIdx_)
		{
			switch (ItemDefinition.GetGroupIDByItemIDX(itemIdx_))
			{
				case ItemDefinition.ITEM_GROUP_INGAME_ITEM: return "INGAME_ITEM";
				case ItemDefinition.ITEM_GROUP_BOOSTER_ITEM: return "BOOSTER";
				case ItemDefinition.ITEM_GROUP_TIMELIMIT_ITEM: return "UNLIMITED_LIFE";
				case ItemDefinition.ITEM_GROUP_MOVE: return "MOVE";
				case ItemDefinition.ITEM_GROUP_LIFE: return "LIFE";
				default: return "NONE";
			}
		}

		public static string GetJewelSpentSpecificType(int itemIdx_)
		{
			if (itemIdx_ == ItemDefinition.ITEM_IDX_FIVE_MOVE)
			{
				// Five moves carries OUTOFMOVE_CNT as a suffix, e.g. "FIVE_MOVES_2" when the
				// counter is 2.
				return string.Format("{0}_{1}", GetItemNameByIDX(itemIdx_), OUTOFMOVE_CNT);
			}

			return GetItemNameByIDX(itemIdx_);
		}

		static int ItemCount(int itemIdx_)
		{
			// The held count of the item with that index, read from the user's item data.
			return SingletonForGameObject<DataManager>.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(itemIdx_).item_cnt;
		}

		static BasicUserData BasicData()
		{
			return SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData;
		}
	}
}
