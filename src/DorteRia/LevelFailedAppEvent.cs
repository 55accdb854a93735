/*
 * Reports a level failure in the same shape as the clear event, with coin fields fixed at 0. The
 * level is taken from the highest playable level, and the filled _params go with value 1 to
 * FB.LogAppEvent and AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class LevelFailedAppEvent : AppEventBase
    {
        //레벨실패 이벤트
        private string APPEVENT_NAME = "LEVEL_FAILED";
        public LevelFailedAppEvent() { }

        public void makeAndFlushEvent()
        {
            if (!FB.IsInitialized)
            {
                return;
            }

            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            _params["LEVEL_RANGE_50"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["LEVEL_NUMBER"] = AppEventUtil.GetHighestPlayableLevel();
            // Both coin fields are always 0 for a failure, which keeps the parameter set aligned
            // with LEVEL_CLEARED.
            _params["COIN_EARNED_TOTAL"] = 0;
            _params["COIN_BONUS"] = 0;
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();
            _params["PREVIOUSLY_FAIL_COUNT"] = GameConfig.LEVEL_FAIL_COUNT_STREAK; //실패당시 이전 실패 횟수
            // Same playtime derivation as the clear event: the negated gap from the stored level
            // start time.
            _params["PLAYTIME_IN_SECONDS"] = -1*Utils.GetTimeSecondGapFromNow(GameConfig.LEVEL_START_TIME_FROM_EPOCH);
            _params["NUMBER_OF_MOVES_LEFT"] = GameState.Instance.CurrentMove;//실패당시 남아있던 이동
            _params["NUMBER_OF_ITEMS_USED"] = GameConfig.NUMBER_OF_INGAMEITEM_USE;//아이템 젬이용은 포함안함.
            _params["NUMBER_OF_BOOSTERS_USED"] = AppEventUtil.GetNumberOfBoosterUsedLevelStart();
            _params["NUMBER_OF_MOVE_PURCHASED"] = GameConfig.NUMBER_OF_MOVE_PURCHASED;
            // Reads LifeManager.currentLife directly, while the started and cleared events use
            // AppEventUtil.GetUserPerceivedLifeBalance.
            _params["PLAYER_LIFE_REMAINS"] = LifeManager.Instance.currentLife;

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
