/*
 * Reports a jewel spend, tagging it with category, specific type and current scene. The caller
 * sets HOW_MANY_JEWELS and PLAYER_JEWEL_BALANCE_BEFORE_EVENT, then passes the item index, which
 * drives the CATEGORY and SPECIFIC_TYPE lookups. The filled _params go with value 1 to
 * FB.LogAppEvent and AppEventBase.SendAppEventToJandi.
 */
using System;
using UnityEngine;
using Facebook.Unity;
using DorteRia;

namespace DorteRia
{
    public class JewelSpentAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "JEWEL_SPENT";
        public int HOW_MANY_JEWELS = 0;
        public int PLAYER_JEWEL_BALANCE_BEFORE_EVENT = 0;
        public JewelSpentAppEvent() { }
        public void makeAndFlushEvent(int itemIdx_)
        {
            if (!FB.IsInitialized)
            {
                return;
            }

            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;

            DateTime tTime = DateTime.Now;
            _params["HOW_MANY_JEWELS"] = HOW_MANY_JEWELS;
            _params["PLAYER_JEWEL_BALANCE_BEFORE_EVENT"] = PLAYER_JEWEL_BALANCE_BEFORE_EVENT;
            // Day of week and time of day come from AppEventUtil.
            _params["TIME_STAMP_DAY"] = AppEventUtil.GetTimeStampDayOfWeek();
            _params["TIME_STAMP_TIME_IN_A_DAY"] = AppEventUtil.GetTimeStampTimeInADay();
            _params["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = tBasicUserData.pay_total;
            // Sent as the strings "YES"/"NO", true when pay_cnt is above 0.
            _params["DID_PLAYER_EVER_PAY"] = tBasicUserData.pay_cnt > 0 ? "YES" : "NO" ;
            _params["LEVEL_RANGE_50"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["LEVEL_NUMBER"] = AppEventUtil.GetHighestPlayableLevel();
            // Stored credit at call time, so the call belongs after the deduction for before and
            // after to differ.
            _params["PLAYER_JEWEL_BALANCE_AFTER_EVENT"] = tBasicUserData.credit;
            _params["PLAYER_LIFE_REMAINS"] = AppEventUtil.GetUserPerceivedLifeBalance();
            _params["CATEGORY"] = AppEventUtil.GetJewelSpentCategory(itemIdx_);
            _params["SPECIFIC_TYPE"] = AppEventUtil.GetJewelSpentSpecificType(itemIdx_); //세부 아이템 내역
            _params["WHERE"] = AppEventUtil.GetCurrentSceneName(); //화면 정보
            // Session-wide fail count from GameConfig, not the current streak.
            _params["SESSION_COUNT_FAIL"] = GameConfig.SESSION_LEVEL_FAIL_COUNT;

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
