using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Runs the program as a player starts it: the host, a save folder of its own, no game server,
	// the typed commands on standard input; returns what it printed.
	public static class Boot
	{
		public static string NewSave()
		{
			// A fresh folder per call, so no run sees another run's save.
			var dir = Path.Combine(Path.GetTempPath(), "st-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		// No game server (nothing answers on port 9), frames five times faster than real time.
		public static readonly string[] Offline = { "GAME_SERVER_URL=http://127.0.0.1:9/v1", "HOST_SPEED=5" };

		public static string Play(string save, params string[] commands)
		{
			return Play(save, Offline, commands);
		}

		// With settings ("NAME=value"), later ones overriding earlier ones.
		public static string Play(string save, string[] settings, string[] commands)
		{
			var psi = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll")) {
				RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false,
			};
			psi.Environment["UNITY_PERSISTENT_DATA_PATH"] = save;
			// Split at the first '=' only, so values may contain '='; a later setting of the same
			// name overwrites the earlier one.
			foreach (var s in settings) psi.Environment[s.Split('=')[0]] = s.Substring(s.IndexOf('=') + 1);
			using var process = Process.Start(psi);
			foreach (var c in commands) process.StandardInput.WriteLine(c);
			// Without quit the host never exits, and ReadToEnd below would wait forever.
			process.StandardInput.WriteLine("quit");
			// Read to the end before WaitForExit, since a full output pipe would block the child
			// and both would wait.
			var output = process.StandardOutput.ReadToEnd();
			process.WaitForExit();
			// Any "[Error]" line fails the test, whatever the test checks.
			Assert.DoesNotContain("[Error]", output);
			return output;
		}

		// The text after the last `look`.
		public static string Screen(string output)
		{
			// Throws when no look was typed, since LastIndexOf then gives -1.
			return output.Substring(output.LastIndexOf("> look", StringComparison.Ordinal));
		}

		public static readonly string[] FirstRun = { "run 8", "click goPlay", "run 4", "type inputName Alice", "click btnOk", "run 6" };

		// A save past the first run (Alice, 5 lives, 200 jewels, 3 of each item), made once; tests play on copies.
		public static readonly Lazy<string> Lobby = new Lazy<string>(() => { var save = NewSave(); Play(save, FirstRun); return save; });

		public static string Copy(string save)
		{
			var copy = NewSave();
			foreach (var file in Directory.GetFiles(save, "*", SearchOption.AllDirectories)) {
				var to = Path.Combine(copy, Path.GetRelativePath(save, file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			return copy;
		}

		public static string[] Cmds(params string[][] parts) => parts.SelectMany(p => p).ToArray();

		// The screens printed by each `look`, each up to the next command.
		public static string[] Looks(string output) => output.Split("> look").Skip(1).Select(l => l.Split("\n> ")[0]).ToArray();
	}

	public class StartTests
	{
		[Fact]
		public void StartReachesTheTitleScreenWithPlay()
		{
			var screen = Boot.Screen(Boot.Play(Boot.NewSave(), "run 8", "look"));
			Assert.Contains("[scene Container]", screen);
			Assert.Contains("tfProgress \"100%\"", screen);
			Assert.Contains("goPlay @(0,-80) [button]", screen);
		}

		[Fact]
		public void FirstRunAsksTheNameThenOpensTheLobby_LaterRunsGoStraightThere()
		{
			var save = Boot.NewSave();
			var first = Boot.Play(save, "run 8", "click goPlay", "run 4", "look", "type inputName Alice", "click btnOk", "run 6", "look");
			Assert.Contains("[scene Prologue]", first);
			Assert.Contains("USER_NAME_INPUT", first);
			var lobby = Boot.Screen(first);
			Assert.Contains("[scene Lobby]", lobby);
			Assert.Contains("tfName \"Alice\"", lobby);

			var later = Boot.Screen(Boot.Play(save, "run 8", "click goPlay", "run 6", "look"));
			Assert.DoesNotContain("[scene Prologue]", later);
			Assert.Contains("[scene Lobby]", later);
			Assert.Contains("tfName \"Alice\"", later);
		}
	}
}
