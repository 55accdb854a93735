/*
 * Reports a level start with progress, boosters, fail streak, lives and coin balance.
 * makeAndFlushEvent fills _params from AppEventUtil, GameConfig and the stored user data, then
 * sends them with value 1 to FB.LogAppEvent and AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class LevelStartedAppEvent : AppEventBase
    {
        //레벨 시작 이벤트
        private string APPEVENT_NAME = "LEVEL_STARTED";
        public LevelStartedAppEvent() { }

        public void makeAndFlushEvent()
        {
            if (!FB.IsInitialized)
            {
                return;
            }

            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            _params["LEVEL_RANGE_50"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["LEVEL_NUMBER"] = AppEventUtil.GetHighestPlayableLevel();
            _params["TRAILER_STAGE_NUMBER"] = AppEventUtil.GetTrailerStageNum();
            _params["TRAILER_STAGE_PROGRESS"] = AppEventUtil.GetTrailerOpenedFurnitureNum(-1);
            // Booster count at level start, reported again by the cleared and failed events.
            _params["NUMBER_OF_BOOSTERS_USED"] = AppEventUtil.GetNumberOfBoosterUsedLevelStart();
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();
            _params["PREVIOUSLY_FAIL_COUNT"] = GameConfig.LEVEL_FAIL_COUNT_STREAK;
            _params["PLAYER_LIFE_REMAINS"] = AppEventUtil.GetUserPerceivedLifeBalance();
            _params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
            // Stored coin balance at call time; it is reported as the balance before the event, so
            // the call belongs before any coin change for this start.
            _params["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = tBasicUserData.coin;

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
