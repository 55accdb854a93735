/*
 * Reports the USER_NAME_INPUT event with the given name. When the Facebook SDK is initialized, it
 * puts the device id, the name and the platform into _params and logs the event with value 1 to
 * Facebook and through AppEventBase. Otherwise it returns without logging.
 */
using Facebook.Unity;

namespace DorteRia
{
	public class UserNameInputAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "USER_NAME_INPUT";

		public UserNameInputAppEvent()
		{
		}

		public void makeAndFlushEvent(string name_)
		{
			if (!FB.IsInitialized)
			{
				return;
			}

			_params["PLAYER_UID"] = AppEventUtil.deviceID;
			_params["USER_NAME"] = name_;
			_params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

			FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
			AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
		}
	}
}
