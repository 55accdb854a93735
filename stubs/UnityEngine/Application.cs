// Stand-in for Unity's Application and SystemInfo on a desktop without a store or advertising id.
using System;
using System.IO;

namespace UnityEngine
{
	public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

	public static class Application
	{
		public static bool isMobilePlatform => false;

		// UNITY_PERSISTENT_DATA_PATH, else "persistent" beside the program; created on demand.
		public static string persistentDataPath {
			get {
				string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(AppContext.BaseDirectory, "persistent");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// <summary>
		/// Unity's desktop player gives its _Data folder here; this stub gives the program's own
		/// folder.
		/// </summary>
		public static string dataPath => AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);

		public static int targetFrameRate { get; set; } = -1;

		// The device stand-in has no advertising id: not supported, so no callback, as in Unity.
		public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod) {
			return false;
		}
	}

	public static class SystemInfo
	{
		// UNITY_DEVICE_ID, else an id generated once and kept in the persistent folder.
		public static string deviceUniqueIdentifier {
			get {
				string id = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
				if (!string.IsNullOrEmpty(id)) return id;
				string file = Path.Combine(Application.persistentDataPath, "device_id");
				if (File.Exists(file)) return File.ReadAllText(file).Trim();
				id = Guid.NewGuid().ToString("N");
				File.WriteAllText(file, id);
				return id;
			}
		}
	}
}
