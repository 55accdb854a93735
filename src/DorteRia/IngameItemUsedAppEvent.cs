/*
 * Reports an in-game item use, jewel-paid ones included according to the class comment, with the
 * current level state attached. makeAndFlushEvent takes the item index, fills the inherited
 * _params and sends the same payload with value 1 to FB.LogAppEvent and
 * AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    // 인게임특화. 아이템(젬 포함) 사용 완료 기준.
    public class IngameItemUsedAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "INGAME_ITEM_USED";
        public IngameItemUsedAppEvent() { }
        public void makeAndFlushEvent(int itemIdx_)
        {
            if (!FB.IsInitialized)
            {
                return;
            }
            _params["ITEM_TYPE"] = AppEventUtil.GetItemNameByIDX(itemIdx_);
            _params["ITEM_PRICE_IN_JEWEL"] = AppEventUtil.GetItemPriceByIDX(itemIdx_, 1);
            _params["LEVEL_NUMBER"] = AppEventUtil.GetHighestPlayableLevel();
            _params["LEVEL_RANGE_50"] = AppEventUtil.GetHighestPlayableLevel50Range();
            // Sum of the two GameConfig counters minus one; e.g. 2 item uses and 1 move purchase
            // report 2.
            _params["NUMBER_OF_ITEMS_ALREADY_USED"] = GameConfig.NUMBER_OF_INGAMEITEM_USE + GameConfig.NUMBER_OF_MOVE_PURCHASED - 1;
            _params["LEVEL_OBJECTIVE_LEFT"] = AppEventUtil.GetLevelObjectiveLeftCount();
            _params["NUMBER_OF_MOVES_LEFT"] = GameState.Instance.CurrentMove;
            _params["PLAYER_LIFE_REMAINS"] = AppEventUtil.GetUserPerceivedLifeBalance();
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();
            // For item index 41 the stock is reported as 0 instead of being read from the user's
            // item data.
            if( itemIdx_ == 41 )
            {
                _params["NUMBER_OF_THIS_ITEM_IN_STOCK"] = 0;
            }
            else
            {
                _params["NUMBER_OF_THIS_ITEM_IN_STOCK"] = DataManager.Instance.GetUserData().itemUserData.GetItemUserDatatSpecByIDX(itemIdx_).item_cnt;
            }

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
