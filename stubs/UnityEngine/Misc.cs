// Stand-in for Unity's Screen, SleepTimeout, LayerMask, Resources and SystemLanguage.
using System;

namespace UnityEngine
{
	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public struct LayerMask
	{
		static readonly string[] Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

		// Unity's built-in layers; any other name is -1.
		public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(Names, layerName);
	}

	public static class Resources
	{
		// Placeholder assets hold no memory to give back.
		public static void UnloadAsset(Object assetToUnload) {
		}
	}

	public enum SystemLanguage
	{
		Korean = 23,
		English = 10
	}
}
