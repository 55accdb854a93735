using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	// Starts the game as the host does, on a fresh save folder and no game server.
	public static class Boot
	{
		public static StringWriter Output;

		public static void Start()
		{
			var dir = Path.Combine(Path.GetTempPath(), "st-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:9/v1");
			EngineLoop.Reset();
			Host.Session.Start();
		}

		public static string Run(params string[] commands)
		{
			var output = new StringWriter();
			foreach (var c in commands) Host.Session.Execute(c, output);
			return output.ToString();
		}
	}

	public class StartTests
	{
		[Fact]
		public void StartReachesTheLoaderScreen()
		{
			Boot.Start();
			Boot.Run("run 2");
			Assert.True(SceneManager.GetSceneByName("Container").isLoaded);
			Assert.True(SceneManager.GetSceneByName("Loader").isLoaded);
			Assert.Equal("Loader", SceneManager.GetActiveScene().name);
			Assert.True(DorteRia.Loader.Instance.currentScale > 0f);
		}
	}
}
