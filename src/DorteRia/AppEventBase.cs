/*
 * Sends an analytics event as a JSON message to the webhook URL read from the environment. The
 * event's name and value form the body, and each parameter becomes a title and description pair.
 * When the variable is unset or empty the call does nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;
using BestHTTP;

namespace DorteRia
{
	public class AppEventBase
	{
		protected Dictionary<string, object> _params = new Dictionary<string, object>();

		// posts the event to the team's Jandi chat through its incoming webhook
		public static void SendAppEventToJandi(string eventName_, float value_, Dictionary<string, object> params_)
		{
			string url = Environment.GetEnvironmentVariable("JANDI_WEBHOOK_URL");
			if (string.IsNullOrEmpty(url))
			{
				return;
			}

			List<Dictionary<string, string>> connectInfo = new List<Dictionary<string, string>>();
			foreach (KeyValuePair<string, object> pair in params_)
			{
				// Invariant culture keeps a number like 1.5 from printing as "1,5".
				// Convert.ToString turns a null value into an empty string. params_ itself must
				// not be null.
				connectInfo.Add(new Dictionary<string, string> { { "title", pair.Key }, { "description", Convert.ToString(pair.Value, CultureInfo.InvariantCulture) } });
			}

			Dictionary<string, object> message = new Dictionary<string, object>();
			// For example, event "LevelClear" with value 3 gives the body "[LevelClear] 3".
			message["body"] = string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", eventName_, value_);
			message["connectInfo"] = connectInfo;

			HTTPRequest request = new HTTPRequest(new Uri(url));
			request.MethodType = HTTPMethods.Post;
			request.SetHeader("Accept", "application/vnd.tosslab.jandi-v2+json");
			request.SetHeader("Content-Type", "application/json");
			request.RawData = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(message));
			// Send is given no callback, so the response is never read.
			request.Send();
		}
	}
}
