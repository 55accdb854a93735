/*
 * Reports the USER_NAME_ASKED event. When the Facebook SDK is initialized, it puts the device id
 * and platform into _params and logs the event with value 1 to Facebook and through AppEventBase.
 * Before the SDK is initialized, it does nothing.
 */
using Facebook.Unity;

namespace DorteRia
{
	public class UserNameAskedAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "USER_NAME_ASKED";

		public UserNameAskedAppEvent()
		{
		}

		public void makeAndFlushEvent()
		{
			if (!FB.IsInitialized)
			{
				return;
			}

			_params["PLAYER_UID"] = AppEventUtil.deviceID;
			_params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

			FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
			AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
		}
	}
}
