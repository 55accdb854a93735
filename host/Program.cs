// The start: does what the Unity player and the scene files did (DESIGN.md "The start").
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
			while ((line = Console.In.ReadLine()) != null) {
				if (!Session.Execute(line, Console.Out)) break;
			}
			return 0;
		}
	}
}
