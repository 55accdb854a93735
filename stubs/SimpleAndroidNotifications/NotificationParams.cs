// Stand-in for Simple Android Notifications' Assets.SimpleAndroidNotifications.NotificationParams: one scheduled notification.
using System;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public class NotificationParams
	{
		public int Id;
		public TimeSpan Delay;
		public string Title;
		public string Message;
		public Color SmallIconColor;
	}
}
