/*
 * Reports which notification a player responded to, turning the notification id into a readable
 * type before sending it with value 1 to FB.LogAppEvent and AppEventBase.SendAppEventToJandi.
 */
using UnityEngine;
using Facebook.Unity;

namespace DorteRia
{
    public class NotificationFeedbackAppEvent : AppEventBase
    {
        private string APPEVENT_NAME = "NOTIFICATION_FEEDBACK";
        public NotificationFeedbackAppEvent() { }

        public void makeAndFlushEvent(int notiID_)
        {
			if (!FB.IsInitialized)
			{
				return;
			}
            BasicUserData tBasicUserData = DataManager.Instance.GetUserData().basicUserData;
            _params["NOTIFICATION_TYPE"] = GetNotificationType(notiID_);

            FB.LogAppEvent(APPEVENT_NAME, (float)1, _params);
            AppEventBase.SendAppEventToJandi(APPEVENT_NAME, (float)1, _params);
        }
        
        /// <summary>
        /// Maps ids 3 to 10 to fixed labels and any other id to "None"; e.g. 5 gives "Daily 48".
        /// </summary>
        private string GetNotificationType(int notiID_)
        {
            switch(notiID_)
            {
                case 3: return "Full Heart";
                case 4: return "Daily 24";
                case 5: return "Daily 48";
                case 6: return "Daily 72";
                case 7: return "Daily 96";
                case 8: return "Daily 120";
                case 9: return "Daily 144";
                case 10: return "Daily 168";
                default: return "None";
            }
        }
    }
}
