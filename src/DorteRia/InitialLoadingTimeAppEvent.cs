/*
 * Logs the time since GameConfig.appStartTime twice: as the event value in fractional seconds and
 * as a truncated whole-seconds parameter. For example, 12.7 s sends the value 12.7 and the
 * parameter 12.
 */
using System;
using Facebook.Unity;

namespace DorteRia
{
	public class InitialLoadingTimeAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "INITIAL_LOADING_TIME";

		public InitialLoadingTimeAppEvent()
		{
		}

		public void makeAndFlushEvent()
		{
			if (!FB.IsInitialized)
			{
				return;
			}

			float loadingSeconds = (float)(DateTime.Now - GameConfig.appStartTime).TotalSeconds;
			_params["LOADING_TIME_IN_SECONDS"] = (int)loadingSeconds;
			_params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

			FB.LogAppEvent(APPEVENT_NAME, loadingSeconds, _params);
			AppEventBase.SendAppEventToJandi(APPEVENT_NAME, loadingSeconds, _params);
		}
	}
}
