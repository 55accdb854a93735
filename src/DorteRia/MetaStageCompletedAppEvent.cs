/*
 * Reports a fully completed stage, including the last furniture bought and its price. The caller
 * sets TRAILER_STAGE_NUMBER and LAST_BOUGHT_FURNITURE_ID, then calls makeAndFlushEvent, which
 * sends the filled _params with value 1 to FB.LogAppEvent and AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;
using DorteRia;

namespace DorteRia
{
    // 트레일러 하나가 다 완성되었을 때.
    public class MetaStageCompletedAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "META_STAGE_COMPLETED"; 
        public int TRAILER_STAGE_NUMBER = 1;
        public int LAST_BOUGHT_FURNITURE_ID = 1;
        public MetaStageCompletedAppEvent() { }

        public void makeAndFlushEvent()
        {
			if (!FB.IsInitialized)
			{
				return;
			}

            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            // Price of the last furniture from spec data, looked up by stage and furniture id as
            // in the buy event.
            int iFurniturePrice = DataManager.Instance.GetSpecData().furnitureSpecData.GetEpisodeFurniture(TRAILER_STAGE_NUMBER).GetFurniturePrice(LAST_BOUGHT_FURNITURE_ID);
			_params["TRAILER_STAGE_NUMBER"] = TRAILER_STAGE_NUMBER;
            _params["LAST_BOUGHT_FURNITURE_ID"] = LAST_BOUGHT_FURNITURE_ID;
            _params["LAST_BOUGHT_FURNITURE_PRICE"] = iFurniturePrice;
            // Price added back to stored coins, giving the balance before the last purchase once
            // it is deducted; e.g. 200 left after a 500 price reports 700.
            _params["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = tBasicUserData.coin + iFurniturePrice; 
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
