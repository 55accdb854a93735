/*
 * Logs a no-more-lives event with the same level, install and session figures plus the fail
 * streak; nothing is sent before the SDK initializes.
 */
using Facebook.Unity;

namespace DorteRia
{
	public class FirstTimeNoMoreLivesAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "FIRST_TIME_NO_MORE_LIVES";

		public FirstTimeNoMoreLivesAppEvent()
		{
		}

		public void makeAndFlushEvent()
		{
			if (!FB.IsInitialized)
			{
				return;
			}

			_params["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel();
			_params["PLAYER_RANGE_50_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel50Range();
			_params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
			// GameRetryBoard.OnShow increments this streak only after calling the manager's
			// FirstTimeNoMoreLives, and GameConfig.InitGameStateOnLevelClear resets it to zero.
			_params["COUNT_FAIL_STREAK"] = GameConfig.LEVEL_FAIL_COUNT_STREAK;
			_params["SESSION_TIME_IN_SECONDS"] = AppEventUtil.GetSessionTimeinTenSeconds();
			_params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

			FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
			AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
		}
	}
}
