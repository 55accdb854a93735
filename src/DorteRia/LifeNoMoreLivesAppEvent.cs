/*
 * Reports the player running out of lives, with spending, progress and session play and fail
 * counts. makeAndFlushEvent sends the filled _params with value 1 to FB.LogAppEvent and
 * AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class LifeNoMoreLivesAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "LIFE_NO_MORE_LIVES"; 
        public LifeNoMoreLivesAppEvent() {}

        public void makeAndFlushEvent()
        {
            if (!FB.IsInitialized)
            {
                return;
            }
            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            _params["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = tBasicUserData.pay_total;
            _params["PLAYER_TOTAL_PURCHASE_COUNT"] = tBasicUserData.pay_cnt;
            _params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
            _params["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel();
            _params["PLAYER_RANGE_50_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["TRAILER_STAGE_NUMBER"] = AppEventUtil.GetTrailerStageNum();
            _params["TRAILER_STAGE_PROGRESS"] = AppEventUtil.GetTrailerOpenedFurnitureNum(-1);
            // Current consecutive fail count, next to the session totals below.
            _params["COUNT_FAIL_STREAK"] = GameConfig.LEVEL_FAIL_COUNT_STREAK;
            _params["SESSION_TIME_IN_SECONDS"] = AppEventUtil.GetSessionTimeinTenSeconds();
            // Session-wide play and fail counts from GameConfig.
            _params["SESSION_COUNT_PLAY"] = GameConfig.SESSION_LEVEL_PLAY_COUNT;
            _params["SESSION_COUNT_FAIL"] = GameConfig.SESSION_LEVEL_FAIL_COUNT;

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
