/*
 * Logs an episode-completed event to the Facebook SDK and through the base class's second sender,
 * both with the value 1 and the same parameters. The parameters are the current episode, the coin
 * balance and the AppEventUtil figures. Nothing is sent to either while the SDK is not yet
 * initialized.
 */
using Facebook.Unity;

namespace DorteRia
{
	public class EpisodeCompletedAppEvent : AppEventBase
	{
		private string APPEVENT_NAME = "EPISODE_COMPLETED";

		public EpisodeCompletedAppEvent()
		{
		}

		public void makeAndFlushEvent()
		{
			if (!FB.IsInitialized)
			{
				return;
			}

			BasicUserData basicUserData = DataManager.Instance.GetUserData().basicUserData;
			_params["TRAILER_STAGE_NUMBER"] = basicUserData.episodeID;
			_params["PLAYER_COIN_BALANCE"] = basicUserData.coin;
			_params["PLAYER_DAYS_SINCE_INSTALL"] = AppEventUtil.GetDaysSinceInstall();
			_params["PLAYER_LEVEL_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel();
			_params["PLAYER_RANGE_50_HIGHEST_PLAYABLE"] = AppEventUtil.GetHighestPlayableLevel50Range();
			_params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

			FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
			AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
		}
	}
}
