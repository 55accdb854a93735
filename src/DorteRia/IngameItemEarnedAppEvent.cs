/*
 * Reports an in-game item grant as an analytics event. The caller sets HOW_MANY_ITEMS and
 * EARNED_BY on an instance, then calls makeAndFlushEvent with the item index. The method fills the
 * inherited _params dictionary and sends the same name, value 1 and parameters to FB.LogAppEvent
 * and to AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;
using DorteRia;

namespace DorteRia
{
    /// <summary>
    ///  인게임 특화 아이템 지급 이벤트
    /// </summary>
    public class IngameItemEarnedAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "INGAME_ITEM_EARNED"; 
        public int HOW_MANY_ITEMS = 0;
        public string EARNED_BY = "Unknown";

        public IngameItemEarnedAppEvent() {}

        public void makeAndFlushEvent(int itemIdx_)
        {
            // When the Facebook SDK is not initialized the method returns before touching _params,
            // so neither destination receives the event.
            if (!FB.IsInitialized)
            {
                return;
            }
            _params["HOW_MANY_ITEMS"] = HOW_MANY_ITEMS;
            _params["EARNED_BY"] = EARNED_BY;
            _params["ITEM_TYPE"] = AppEventUtil.GetItemNameByIDX(itemIdx_);
            _params["ITEM_PRICE_IN_JEWEL"] = AppEventUtil.GetItemPriceByIDX(itemIdx_, 1);
            // Subtracts the granted amount from the stored item count; e.g. a stored count of 5
            // with HOW_MANY_ITEMS of 2 reports 3.
            _params["NUMBER_OF_THIS_ITEM_IN_STOCK"] = (DataManager.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(itemIdx_).item_cnt - HOW_MANY_ITEMS);

            _params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
            _params["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel();
            _params["PLAYER_RANGE_50_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["TRAILER_STAGE_NUMBER"] = AppEventUtil.GetTrailerStageNum();
            _params["TRAILER_STAGE_PROGRESS"] = AppEventUtil.GetTrailerOpenedFurnitureNum(-1);
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
