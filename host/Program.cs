// The start: does what the Unity player and the scene files did.
using System;
using System.IO;

namespace Host
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Session.Start();
			string line;
			// One command per input line; the session ends at end of input or when Execute returns
			// false.
			while ((line = Console.In.ReadLine()) != null) {
				if (!Session.Execute(line, Console.Out)) break;
			}
			// the player leaves the app: it loses the focus and is paused before it ends
			UnityEngine.EngineLoop.SendApplicationMessage("OnApplicationFocus", false);
			UnityEngine.EngineLoop.SendApplicationMessage("OnApplicationPause", true);
			return 0;
		}
	}
}
