/*
 * Reports each level outcome under one event name so the clear rate can be computed from the event
 * values.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class LevelClearRatePercentageAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "LEVEL_CLEAR_RATE_PERCENTAGE";
        public LevelClearRatePercentageAppEvent() { }

        public void makeAndFlushEvent(bool isClear_)
        {
            if (!FB.IsInitialized)
            {
                return;
            }

            _params["LEVEL_RANGE_50"] = AppEventUtil.GetLastPlayedLevel50Range();
            _params["LEVEL_NUMBER"] = GameConfig.LAST_PLAYED_LEVEL;
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();

            // The event value carries the outcome, 1 for a clear and 0 for a failure, so the mean
            // of the values over events is the clear rate.
            FB.LogAppEvent(APPEVENT_NAME, (isClear_ ? 1f : 0f), _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (isClear_ ? 1f : 0f), _params);
        }
    }
}
