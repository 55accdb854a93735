// Stand-in for the game's server (https://star-trailer.example/v1): started from the command line.
// Port: first argument, else GAME_SERVER_PORT, else 8480. Token lifetime in seconds: GAME_SERVER_TOKEN_SECONDS (default one day).
// The app version /config answers: GAME_SERVER_VERSION (default 31), forced when GAME_SERVER_FORCE_UPDATE is 1 (default 0).
using System;
using System.Threading;

namespace GameServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
			string seconds = Environment.GetEnvironmentVariable("GAME_SERVER_TOKEN_SECONDS");
			Server server = new Server(string.IsNullOrEmpty(port) ? 8480 : int.Parse(port), string.IsNullOrEmpty(seconds) ? 86400 : int.Parse(seconds));
			server.Output = Console.Out;
			string version = Environment.GetEnvironmentVariable("GAME_SERVER_VERSION"), force = Environment.GetEnvironmentVariable("GAME_SERVER_FORCE_UPDATE");
			server.Version = string.IsNullOrEmpty(version) ? 31 : int.Parse(version);
			server.ForceUpdate = string.IsNullOrEmpty(force) ? 0 : int.Parse(force);
			server.Start();
			Console.WriteLine("listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
