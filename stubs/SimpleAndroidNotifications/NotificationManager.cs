// Stand-in for Simple Android Notifications' Assets.SimpleAndroidNotifications.NotificationManager: the device's notifications, recorded and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Assets.SimpleAndroidNotifications
{
	public static class NotificationManager
	{
		// Pending notifications (a new one replaces the one with its id) and the ids cancelled, in order.
		public static readonly List<NotificationParams> Scheduled = new List<NotificationParams>();
		public static readonly List<int> Cancelled = new List<int>();

		public static int Send(int id, TimeSpan delay, string title, string message, Color smallIconColor) {
			Scheduled.RemoveAll(n => n.Id == id);
			Scheduled.Add(new NotificationParams { Id = id, Delay = delay, Title = title, Message = message, SmallIconColor = smallIconColor });
			Console.WriteLine("[Notification] send id=" + id + " delay=" + delay.TotalSeconds.ToString(CultureInfo.InvariantCulture) + "s title=" + title + " message=" + message);
			return id;
		}

		public static void Cancel(int id) {
			Scheduled.RemoveAll(n => n.Id == id);
			Cancelled.Add(id);
			Console.WriteLine("[Notification] cancel id=" + id);
		}

		// Clears the notifications already shown; the scheduled ones stay.
		public static void CancelAllDisplayed() {
			// Only printed here; the plugin itself clears the shown notifications from the device.
			Console.WriteLine("[Notification] cancel all displayed");
		}

		// The notification the app was launched from: its id in the setting NOTIFICATION_LAUNCH_ID; null for a normal launch.
		public static NotificationCallback GetNotificationCallback() {
			string id = Environment.GetEnvironmentVariable("NOTIFICATION_LAUNCH_ID");
			return string.IsNullOrEmpty(id) ? null : new NotificationCallback { Id = int.Parse(id) };
		}
	}
}
