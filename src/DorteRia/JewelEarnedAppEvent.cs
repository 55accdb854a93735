/*
 * Reports a jewel gain with balances and player profile data. The caller sets
 * PLAYER_JEWEL_BALANCE_BEFORE_EVENT, HOW_MANY_JEWELS and EARNED_BY, then calls makeAndFlushEvent,
 * which sends the filled _params with value 1 to both FB.LogAppEvent and
 * AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class JewelEarnedAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "JEWEL_EARNED";
        /// <summary>
        /// Only meaningful if the caller captured it before the credit changed; the method itself
        /// never reads a previous balance.
        /// </summary>
        public int PLAYER_JEWEL_BALANCE_BEFORE_EVENT = 0;
        public int HOW_MANY_JEWELS = 0;
        public string EARNED_BY = "Unknown";
        public JewelEarnedAppEvent() { }

        /// <summary>
        /// 외부에서 시작하는 파라매터는 이벤트마다 다름.
        /// </summary>
        public void makeAndFlushEvent()
        {
            if (!FB.IsInitialized)
            {
                return;
            }
            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            _params["PLAYER_JEWEL_BALANCE_BEFORE_EVENT"] = PLAYER_JEWEL_BALANCE_BEFORE_EVENT;
            _params["HOW_MANY_JEWELS"] = HOW_MANY_JEWELS;
            _params["EARNED_BY"] = EARNED_BY;
            // The after balance is the stored credit at call time, so the call belongs after the
            // jewels are added.
            _params["PLAYER_JEWEL_BALANCE_AFTER_EVENT"] = tBasicUserData.credit;
            _params["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = tBasicUserData.pay_total;
            // Sent as a boolean here, while the spent and furniture events send "YES"/"NO" strings
            // under the same key.
            _params["DID_PLAYER_EVER_PAY"] = tBasicUserData.pay_cnt > 0;
            _params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
            _params["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel();
            _params["PLAYER_RANGE_50_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["TRAILER_STAGE_NUMBER"] = AppEventUtil.GetTrailerStageNum();
            _params["TRAILER_STAGE_PROGRESS"] = AppEventUtil.GetTrailerOpenedFurnitureNum(-1);
            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
