// Stand-in for the Facebook SDK's Facebook.Unity.FB: init always succeeds, login signs in a stand-in user (id from FB_USER_ID), app events go to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn {
			get { return AccessToken.CurrentAccessToken != null; }
		}

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null) {
			IsInitialized = true;
			if (onInitComplete != null) onInitComplete();
		}

		// Marks an app launch for the SDK's install and session counts; nothing is counted here.
		public static void ActivateApp() {
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null) {
			AccessToken.CurrentAccessToken = new AccessToken(Environment.GetEnvironmentVariable("FB_USER_ID") ?? "10000000000001");
			if (callback != null) callback(new LoginResult(AccessToken.CurrentAccessToken));
		}

		public static void LogOut() {
			AccessToken.CurrentAccessToken = null;
		}

		public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) {
			string values = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
			Console.WriteLine("[FB.LogAppEvent] " + logEvent + " " + (valueToSum.HasValue ? valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "") + " {" + values + "}");
		}
	}
}
