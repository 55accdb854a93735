/*
 * Builds one snapshot of the player's spending, install age, progress, balances and item counts
 * into the shared _params dictionary and logs it as a single Facebook app event, then passes the
 * same name, value and params to AppEventBase's static sender. Nothing is sent while the Facebook
 * SDK is not initialized.
 */
using Facebook.Unity;

namespace DorteRia
{
	public class DailyPlayerStatusAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "DAILY_PLAYER_STATUS";

		public DailyPlayerStatusAppEvent ()
		{
		}

		public void makeAndFlushEvent()
		{
			if (FB.IsInitialized == false)
				return;

			BasicUserData basicUserData = DataManager.Instance.GetUserData().basicUserData;

			_params ["PLAYER_ACCOUNT_CONNECTED_TO"] = AppEventUtil.UserAccountPlatform();
			_params ["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform ();

			_params ["PLAYER_TOTAL_SPENT_IN_DOLLAR"] = basicUserData.pay_total;
			_params ["PLAYER_TOTAL_PURCHASE_COUNT"] = basicUserData.pay_cnt;
			_params ["PLAYER_AVERAGE_PRICE_PER_PURCHASE"] = AppEventUtil.GetUserAveragePurchase ();

			_params ["DID_PLAYER_EVER_WATCH_REWARD_AD"] = "NO";
			// The payer flag comes from the purchase count: a pay_cnt of 0 gives NO, and any
			// positive count gives YES.
			_params ["DID_PLAYER_EVER_PAY"] = basicUserData.pay_cnt > 0 ? "YES" : "NO";

			_params ["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall ();
			_params ["PLAYER_DATE_OF_INSTALL"] = AppEventUtil.GetDateOfInstall ();
			_params ["PLAYER_DAYS_SINCE_LAST_PURCHASE"] = AppEventUtil.GetDaysSinceLastPurchase ();
			_params ["PLAYER_DAYS_SINCE_LAST_SESSION_END"] = AppEventUtil.GetDaysSinceLastSessionEnd ();

			_params ["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel ();
			_params ["PLAYER_RANGE_50_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel50Range ();

			_params ["TRAILER_STAGE_NUMBER"] = AppEventUtil.GetTrailerStageNum ();
			_params ["TRAILER_STAGE_PROGRESS"] = AppEventUtil.GetTrailerOpenedFurnitureNum (-1);

			// The jewel balance is read from credit and the coin balance from coin, as they stand
			// when the event is built.
			_params ["PLAYER_JEWEL_BALANCE_BEFORE_EVENT"] = basicUserData.credit;
			_params ["PLAYER_COIN_BALANCE_BEFORE_EVENT"] = basicUserData.coin;

			_params ["PLAYER_ITEM_REMAINS_ERASER"] = AppEventUtil.GetItemErasePossNum ();
			_params ["PLAYER_ITEM_REMAINS_SCISSORS"] = AppEventUtil.GetItemScissorsPossNum ();

			// The value argument is a fixed count of 1.0 for this event.
			FB.LogAppEvent (APPEVENT_NAME, 1.0f, _params);
			AppEventBase.SendAppEventToJandi (APPEVENT_NAME, 1.0f, _params);
		}
	}
}
