/*
 * Reports elapsed first-session time in steps of five seconds: each call sends five times the
 * counter and then increments it, so successive calls report 0, 5, 10 and so on.
 */
using Facebook.Unity;

namespace DorteRia
{
	public class FirstSessionTimeAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "FIRST_SESSION_TIME";

		private const int EVERY_CERTAIN_SECONDS = 5;
		public int multiplyer = 0; // 곱하기

		public FirstSessionTimeAppEvent()
		{
		}

		public void makeAndFlushEvent()
		{
			if (FB.IsInitialized == false)
				return;
			
			_params ["PLAYER_UID"] = AppEventUtil.deviceID;
			_params ["SESSION_TIME_SO_FAR"] = (EVERY_CERTAIN_SECONDS*multiplyer);

			FB.LogAppEvent (APPEVENT_NAME, (EVERY_CERTAIN_SECONDS*multiplyer), _params);
			AppEventBase.SendAppEventToJandi (APPEVENT_NAME, (EVERY_CERTAIN_SECONDS*multiplyer), _params);

			multiplyer++;
		}
	}
}
