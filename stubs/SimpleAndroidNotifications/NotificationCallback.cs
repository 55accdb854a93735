// Stand-in for Simple Android Notifications' Assets.SimpleAndroidNotifications.NotificationCallback: the notification the app was launched from.
namespace Assets.SimpleAndroidNotifications
{
	public class NotificationCallback
	{
		public int Id;
	}
}
