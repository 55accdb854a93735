/*
 * Reports a furniture swap in the meta game; the class comment says a plain selection is logged
 * too. The caller sets stage, furniture id and order, then calls makeAndFlushEvent, which sends
 * the filled _params with value 1 to FB.LogAppEvent and AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class MetaChangeFurnitureAppEvent : AppEventBase
    {
        //가구교체 이벤트. 선택해도 로그에 Update함.
        private string APPEVENT_NAME = "META_CHANGE_FURNITURE";
        public int TRAILER_STAGE_NUMBER = 1;
        public int TRAILER_FURNITURE_ID = 1;
        public int TRAILER_FRUNITURE_ORDER = 1;
        public MetaChangeFurnitureAppEvent() { }

        public void makeAndFlushEvent()
        {
			if (!FB.IsInitialized)
			{
				return;
			}

            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            _params["TRAILER_STAGE_NUMBER"] = TRAILER_STAGE_NUMBER;
            _params["TRAILER_FURNITURE_ID"] = TRAILER_FURNITURE_ID;
            _params["TRAILER_FRUNITURE_ORDER"] = TRAILER_FRUNITURE_ORDER;

            // Unlike the buy event no price is added back, so the coin balance is reported as
            // stored at call time.
            _params["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = tBasicUserData.coin; 
            // Progress for the stage set on this instance.
            _params["TRAILER_STAGE_PROGRESS"] = AppEventUtil.GetTrailerOpenedFurnitureNum(TRAILER_STAGE_NUMBER);
            // Same underscore code as the buy event, e.g. "2_5_1" for stage 2, furniture 5, order
            // 1.
            _params["INTERNAL_CODE_OF_FRUNITURE"] = Utility.UseStringBuilder("{0}_{1}_{2}",TRAILER_STAGE_NUMBER,TRAILER_FURNITURE_ID,TRAILER_FRUNITURE_ORDER);
            _params["PLAYER_LIFE_REMAINS"] = LifeManager.Instance.currentLife;
            _params["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = tBasicUserData.pay_total;
            _params["DID_PLAYER_EVER_PAY"]  = (tBasicUserData.pay_cnt > 0 ? "YES" : "NO");
            _params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
            _params["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel();
            _params["PLAYER_RANGE_50_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
