// Stand-in for Unity's PlayerPrefs: the values live in playerprefs.json in the persistent folder.
using System.IO;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static JObject _values;

		static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

		static JObject Values {
			get {
				if (_values == null) {
					string path = FilePath;
					_values = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
				}
				return _values;
			}
		}

		public static bool HasKey(string key) => Values.ContainsKey(key);

		public static int GetInt(string key) => GetInt(key, 0);

		public static int GetInt(string key, int defaultValue) =>
			Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.Integer ? (int)v : defaultValue;

		public static string GetString(string key) => GetString(key, "");

		public static string GetString(string key, string defaultValue) =>
			Values.TryGetValue(key, out JToken v) && v.Type == JTokenType.String ? (string)v : defaultValue;

		public static void SetInt(string key, int value) => Set(key, new JValue(value));
		public static void SetString(string key, string value) => Set(key, new JValue(value ?? ""));

		public static void Save() => File.WriteAllText(FilePath, Values.ToString());

		// Stand-in only: forget the values in memory so the next use reads the file again.
		public static void Reload() => _values = null;

		static void Set(string key, JValue value) {
			Values[key] = value;
			Save();
		}
	}
}
