/*
 * Reports a full-lives purchase paid in jewels. The caller sets PLAYER_JEWEL_BALANCE_BEFORE_EVENT,
 * then calls makeAndFlushEvent, which sends the filled _params with value 1 to FB.LogAppEvent and
 * AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class LifePurchasedAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "LIFE_PURCHASED";
        public int PLAYER_JEWEL_BALANCE_BEFORE_EVENT = 0;
        public LifePurchasedAppEvent() { }

        public void makeAndFlushEvent()
        {
            if (!FB.IsInitialized)
            {
                return;
            }
            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            _params["PLAYER_JEWEL_BALANCE_BEFORE_EVENT"] = PLAYER_JEWEL_BALANCE_BEFORE_EVENT; 
            // Always 0, whatever LifeManager currently holds.
            _params["PLAYER_LIFE_REMAINS"] = 0;
            // The purchase is reported as LifeManager.maxLife lives at the price_full_lives option
            // from spec data.
            _params["HOW_MANY_LIVES"] = LifeManager.Instance.maxLife;
            _params["PRICE_IN_JEWEL"] = DataManager.Instance.GetSpecData().optionSpecData.price_full_lives;
            _params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
            _params["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel();
            _params["PLAYER_RANGE_50_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = tBasicUserData.pay_total;
            _params["PLAYER_TOTAL_PURCHASE_COUNT"] = tBasicUserData.pay_cnt;
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
