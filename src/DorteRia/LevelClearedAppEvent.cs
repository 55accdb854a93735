/*
 * Reports a level clear with rewards, playtime, moves left and assist counts. The level comes from
 * GameConfig.LAST_PLAYED_LEVEL rather than the highest playable level used by the started and
 * failed events. makeAndFlushEvent sends the filled _params with value 1 to FB.LogAppEvent and
 * AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class LevelClearedAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "LEVEL_CLEARED";
        public LevelClearedAppEvent() { }

        public void makeAndFlushEvent()
        {
            if (!FB.IsInitialized)
            {
                return;
            }

            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            _params["LEVEL_RANGE_50"] = AppEventUtil.GetLastPlayedLevel50Range();
            _params["LEVEL_NUMBER"] = GameConfig.LAST_PLAYED_LEVEL;
            _params["COIN_EARNED_TOTAL"] = GameState.Instance.CurrentRewardCoin;
            // Bonus coins are rewarded moves times the per-move coin option from spec data; e.g. 4
            // moves at 10 coins each report 40.
            _params["COIN_BONUS"] = GameState.Instance.RewardedMoveCnt * DataManager.Instance.GetSpecData().optionSpecData.coin_reward_per_extra_move;
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();
            _params["PREVIOUSLY_FAIL_COUNT"] = GameConfig.LEVEL_FAIL_COUNT_STREAK; //성공당시 이전 실패 횟수
            // Negates the gap returned for the level start time stored in GameConfig.
            _params["PLAYTIME_IN_SECONDS"] = -1*Utils.GetTimeSecondGapFromNow(GameConfig.LEVEL_START_TIME_FROM_EPOCH);
            _params["NUMBER_OF_MOVES_LEFT"] = GameState.Instance.CurrentMove;//성공당시 남아있던 이동
            // GameConfig counters read here must still hold the values of the level just played.
            _params["NUMBER_OF_ITEMS_USED"] = GameConfig.NUMBER_OF_INGAMEITEM_USE;//아이템 젬이용은 포함안함.
            _params["NUMBER_OF_BOOSTERS_USED"] = AppEventUtil.GetNumberOfBoosterUsedLevelStart();
            _params["NUMBER_OF_MOVE_PURCHASED"] = GameConfig.NUMBER_OF_MOVE_PURCHASED;
            _params["PLAYER_LIFE_REMAINS"] = AppEventUtil.GetUserPerceivedLifeBalance();

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
