/*
 * Logs a user-input event naming the given object, with the platform and the whole seconds since
 * GameConfig.appStartTime (truncated, so 4.9 s gives 4). Nothing is sent before the SDK
 * initializes.
 */
using System;
using Facebook.Unity;

namespace DorteRia
{
	public class InitUserInputAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "INIT_USER_INPUT";

		public InitUserInputAppEvent()
		{
		}

		public void makeAndFlushEvent(string objectName_)
		{
			if (!FB.IsInitialized)
			{
				return;
			}

			_params["OBJECT_NAME"] = objectName_;
			_params["SECONDS_SINCE_APP_START"] = (int)(DateTime.Now - GameConfig.appStartTime).TotalSeconds;
			_params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

			FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
			AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
		}
	}
}
