/*
 * Logs a first-time-level-failed event to the Facebook SDK and the base class's other sender with
 * the value 1. The parameters are the highest playable level and its range, days since install,
 * session time and platform. Nothing is sent while the SDK is uninitialized.
 */
using Facebook.Unity;

namespace DorteRia
{
	public class FirstTimeLevelFailedAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "FIRST_TIME_LEVEL_FAILED";

		public FirstTimeLevelFailedAppEvent()
		{
		}

		public void makeAndFlushEvent()
		{
			if (!FB.IsInitialized)
			{
				return;
			}

			_params["LEVEL_NUMBER"] = AppEventUtil.GetHighestPlayableLevel();
			_params["LEVEL_RANGE_50"] = AppEventUtil.GetHighestPlayableLevel50Range();
			_params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
			_params["SESSION_TIME_IN_SECONDS"] = AppEventUtil.GetSessionTimeinTenSeconds();
			_params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

			FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
			AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
		}
	}
}
