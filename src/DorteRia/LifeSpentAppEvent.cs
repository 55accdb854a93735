/*
 * Reports a spent life, tagged with the player action and the highest playable level, sent with
 * value 1 to FB.LogAppEvent and AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    // 라이프를 소모했을 때 (일반 실패 또는 인게임 중 나가기)
    public class LifeSpentAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "LIFE_SPENT"; 
        /// <summary>
        /// Default action sent unless the caller overwrites it before makeAndFlushEvent.
        /// </summary>
        public string PLAYER_ACTION = "Terminated Unfinished";
        public LifeSpentAppEvent() {}
        public void makeAndFlushEvent()
        {
            if (!FB.IsInitialized)
            {
                return;
            }
            _params["PLAYER_ACTION"] = PLAYER_ACTION; 
            _params["LEVEL_NUMBER"] = AppEventUtil.GetHighestPlayableLevel();
            _params["LEVEL_RANGE_50"] = AppEventUtil.GetHighestPlayableLevel50Range();
            _params["DEVICE_PLATFORM"] = AppEventUtil.GetDevicePlatform();
            
            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
    }
}
