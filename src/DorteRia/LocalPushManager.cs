/*
 * Schedules and cancels device-local notifications through NotificationManager, each kind under a
 * fixed integer id. The life-full push takes its delay from LifeManager charge timing, and the
 * seven visit reminders are spaced one day apart with localized text from TableManager. Both
 * scheduling methods cancel their ids before checking the permission flag stored in PlayerPrefs,
 * so rescheduling with permission off clears pending pushes.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using Assets.SimpleAndroidNotifications;

namespace DorteRia
{
	public class LocalPushManager : Singleton<LocalPushManager>
	{
		public const int SAMPLE1 = 1;
		public const int SAMPLE2 = 2;
		public const int LIFE_FULL = 3; //로컬에서 쓰는 라이프 풀 푸시 
		public const int VISIT_REMIND_PUSH_24 = 4;        //방문 유도용 경로 알림 24시간
		public const int VISIT_REMIND_PUSH_48 = 5;        //방문 유도용 경로 알림 48시간
		public const int VISIT_REMIND_PUSH_72 = 6;        //방문 유도용 경로 알림 72시간
		public const int VISIT_REMIND_PUSH_96 = 7;        //방문 유도용 경로 알림 96시간
		public const int VISIT_REMIND_PUSH_120 = 8;		//방문 유도용 경로 알림 120시간
		public const int VISIT_REMIND_PUSH_144 = 9;		//방문 유도용 경로 알림 144시간
		public const int VISIT_REMIND_PUSH_168 = 10;      //방문 유도용 경로 알림 168시간

		public const int REMINDER_GAP_SECOND = 60 * 60 * 24; // 알림간의 간격 하루

		/// <summary>
		/// Every id constant is listed here so that CancelAllLocalPushNotification cancels each
		/// one; a new id constant must be added here too.
		/// </summary>
		List<int> idList = new List<int>() {SAMPLE1, SAMPLE2, LIFE_FULL, VISIT_REMIND_PUSH_24, VISIT_REMIND_PUSH_48
		, VISIT_REMIND_PUSH_72, VISIT_REMIND_PUSH_96, VISIT_REMIND_PUSH_120, VISIT_REMIND_PUSH_144, VISIT_REMIND_PUSH_168 };
		#region 로컬 푸시
		public void SendLocalPushNotification(string strTitle_, string strLabel_, int nNotiID_, int nSecondTime_)
		{
			// 색상을 전달하지 않으면 반드시 Unity Notification manifest 파일에 색을 지정하는 코드가 필요 합니다. 배치
			SendLocalPushNotification(strTitle_, strLabel_, nNotiID_, nSecondTime_, (Color)new Color32(0x93, 0x31, 0xAB, 0xff));
		}

		public void SendLocalPushNotification(string strTitle_, string strLabel_, int nNotiID_, int nSecondTime_, Color nColor_)
		{
			NotificationManager.Send(nNotiID_, TimeSpan.FromSeconds(nSecondTime_), strTitle_, strLabel_, nColor_);
		}
		public void CancelLocalPushNotification(int nNotiID_)
		{
			NotificationManager.Cancel(nNotiID_);
		}

		public void CancelAllLocalPushNotification()
		{
			for (int i = 0, j = idList.Count; i < j; i++)
			{
				CancelLocalPushNotification(idList[i]);
			}
		}

		public void ClearIconBadgeNumber()
		{
        }

		public bool hasLaunchedFromPush
		{
			get
			{
				// A non-null callback from NotificationManager counts as a launch from a push;
				// pushID reads its Id, or -1 when there is none.
				return NotificationManager.GetNotificationCallback() != null;
			}
		}

		public int pushID
		{
			get
			{
				if (NotificationManager.GetNotificationCallback() == null)
				{
					return -1;
				}
				else
				{
					return NotificationManager.GetNotificationCallback().Id;
				}
			}
		}

		public bool hasPermission
		{
			// Stored under the key "lpe" as 1 or 0; with no saved value, the default of 1 means
			// permission is on.
			get { return PlayerPrefsManager.GetInt("lpe", 1) == 1 ? true : false; }
			set { PlayerPrefsManager.SetInt("lpe", value ? 1 : 0); }
		}
		#endregion

		#region 라이프풀 로컬푸시
		public void SetLifeFullLocalPush()
		{
			Singleton<LocalPushManager>.instance.CancelLocalPushNotification(LIFE_FULL);

			if (hasPermission == false)
			{
				return;
			}

			var nRequiredLifeCount = (SingletonForGameObject<LifeManager>.Instance.maxLife - SingletonForGameObject<LifeManager>.Instance.currentLife);

			// With life already full nothing is scheduled, but the cancel above still removes any
			// stale push.
			if (nRequiredLifeCount == 0)
			{
				return;
			}

			var nNotificationTime = (int)SingletonForGameObject<LifeManager>.Instance.GetNextChargeSeconds();
			if (nRequiredLifeCount > 1)
			{
				// Example: max 5 and current 2 leave 3 lives missing; with 100 seconds to the next
				// charge and 1800 seconds per life, the delay is 100 + 2 * 1800 = 3700, which
				// becomes 3715 after the 15 added below.
				nNotificationTime += (nRequiredLifeCount - 1) * SingletonForGameObject<LifeManager>.Instance.chargeSecondsPerLife;
			}

			nNotificationTime += (int)15;

			var strLifeFullTitle = SingletonForGameObject<TableManager>.Instance.GetstringtableRow(140000).GetLocalString(); 
			var strLifeFullContext = SingletonForGameObject<TableManager>.Instance.GetstringtableRow(140001).GetLocalString();

			Singleton<LocalPushManager>.Instance.SendLocalPushNotification(strLifeFullTitle, strLifeFullContext, LIFE_FULL, nNotificationTime);
		}
		#endregion

        #region 방문유도 알림
		// 24, 48, 72,96, 120
		public void SetVisitRemindPush() // 모두 업데이트하고, 로컬시 다시 들어오면 ,unity_Pause에서 컨트롤해서 보내줌
		{
			// Loop index i maps to id VISIT_REMIND_PUSH_24 + i and to reminder type i + 1: i = 0
			// gives id 4 at 86400 seconds, and i = 6 gives id 10 at 604800 seconds.
			for (int i = 0; i < 7; i++) 
			{
				Singleton<LocalPushManager>.instance.CancelLocalPushNotification(LocalPushManager.VISIT_REMIND_PUSH_24 + i);
				if(hasPermission == false)
				{
					continue;
				}
				Singleton<LocalPushManager>.instance.SendLocalPushNotification(GetVisitReminderTitle(i + 1)
				, GetVisitReminderContent(i + 1)
				, LocalPushManager.VISIT_REMIND_PUSH_24 + i
				, GetVisitReminderTime(i + 1));
			}
		}
		/// <summary>
		/// Maps reminder types 1 to 7 to string table rows, swaps a fixed placeholder name in the
		/// text for the user's name, and turns literal backslash-n sequences into real line breaks.
		/// </summary>
		public string GetVisitReminderTitle(int ntype_)
		{
			int id;
			switch (ntype_)
			{
				case 1: id = 140002; break;
				case 2: id = 140004; break;
				case 3: id = 140006; break;
				case 4: id = 140008; break;
				case 5: id = 140010; break;
				case 6: id = 140012; break;
				case 7: id = 140014; break;
				default: id = 140003; break;
			}

			var temp = SingletonForGameObject<TableManager>.Instance.GetstringtableRow(id).GetLocalString();
			temp = temp.Replace("Jennifer",  SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.name);
		return temp.Replace("\\n", "\n");
		} 
	 

		/// <summary>
		/// Same lookup and substitutions as GetVisitReminderTitle, using the content row for each
		/// type.
		/// </summary>
		public string GetVisitReminderContent(int ntype_)
		{
			int id;
			switch (ntype_)
			{
				case 1: id = 140003; break;
				case 2: id = 140005; break;
				case 3: id = 140007; break;
				case 4: id = 140009; break;
				case 5: id = 140011; break;
				case 6: id = 140013; break;
				case 7: id = 140015; break;
				default: id = 140003; break;
			}
			
			var temp = SingletonForGameObject<TableManager>.Instance.GetstringtableRow(id).GetLocalString();
			temp = temp.Replace("Jennifer",  SingletonForGameObject<DataManager>.Instance.GetUserData().basicUserData.name);
		return temp.Replace("\\n", "\n");
		} 

		public int GetVisitReminderTime(int ntype_)
		{
			// Type n fires n days after scheduling; type 3 gives 3 * 86400 = 259200 seconds.
			return REMINDER_GAP_SECOND * ntype_;
		}
		#endregion

		public string GetEmojiByUnicode(int unicode)
		{
			// Code points above 0xFFFF come back as a two-char surrogate pair; values in the
			// surrogate range or above 0x10FFFF make ConvertFromUtf32 throw.
			string emoji = char.ConvertFromUtf32(unicode);
			return emoji;
		}

 

		public void ClearPushedNotifications()
		{
			NotificationManager.CancelAllDisplayed();
		}
	}
}
