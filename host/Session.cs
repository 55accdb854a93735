// Loads the first scene, runs frames and carries out the typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	public static class Session
	{
		public static void Start()
		{
			Scenes.Register();
			SceneManager.LoadScene("Container", LoadSceneMode.Single);
			EngineLoop.RunFrame();
		}

		// Frames are paced like a player's (60 a second, HOST_SPEED times faster), so that
		// answers from outside (the network check, the server) arrive in the game time they would.
		static readonly double Speed = double.TryParse(Environment.GetEnvironmentVariable("HOST_SPEED"), NumberStyles.Float, CultureInfo.InvariantCulture, out var s) && s > 0 ? s : 1;

		public static void RunSeconds(float seconds)
		{
			int frames = Mathf.CeilToInt(seconds * 60f);
			var clock = System.Diagnostics.Stopwatch.StartNew();
			for (int i = 0; i < frames; i++) {
				EngineLoop.RunFrame();
				var ahead = (i + 1) / 60.0 / Speed - clock.Elapsed.TotalSeconds;
				if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
			}
		}

		// Returns false on quit.
		public static bool Execute(string line, TextWriter output)
		{
			var parts = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0 || parts[0].StartsWith("#")) return true;
			output.WriteLine("> " + line.Trim());
			switch (parts[0]) {
				case "run": RunSeconds(float.Parse(parts[1], CultureInfo.InvariantCulture)); break;
				case "click": Click(string.Join(" ", parts.Skip(1)), output); break;
				case "press": Mouse(parts, true, false); break;
				case "move": Mouse(parts, false, false); break;
				case "release": Mouse(parts, false, true); break;
				case "key": Input.SetKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), parts[1], true)); EngineLoop.RunFrame(); break;
				case "type": Type(parts[1], parts.Length > 2 ? parts[2] : "", output); break;
				case "look": Look.Print(output); break;
				case "quit": return false;
				default: output.WriteLine("unknown command: " + parts[0]); break;
			}
			return true;
		}

		static void Mouse(string[] parts, bool down, bool up)
		{
			var args = string.Join(" ", parts.Skip(1)).Split(' ', StringSplitOptions.RemoveEmptyEntries);
			var pos = new Vector3(float.Parse(args[0], CultureInfo.InvariantCulture), float.Parse(args[1], CultureInfo.InvariantCulture), 0f);
			Input.SetMouse(pos, down, up);
			Pointer(pos, down, up);
			EngineLoop.RunFrame();
		}

		// Unity's EventSystem, for the UI's pointer handlers: a press goes to the topmost enabled handler whose
		// RectTransforms hold the point, the release to the same one.
		static MonoBehaviour pressed;

		static void Pointer(Vector3 pos, bool down, bool up)
		{
			var data = new UnityEngine.EventSystems.PointerEventData { position = pos };
			if (down) {
				pressed = Look.Active<MonoBehaviour>().LastOrDefault(b => b is UnityEngine.EventSystems.IPointerDownHandler && b.enabled
					&& b.GetComponentsInChildren<RectTransform>(false).Any(r => Mathf.Abs(pos.x - r.position.x) <= r.sizeDelta.x * Mathf.Abs(r.lossyScale.x) / 2
						&& Mathf.Abs(pos.y - r.position.y) <= r.sizeDelta.y * Mathf.Abs(r.lossyScale.y) / 2));
				(pressed as UnityEngine.EventSystems.IPointerDownHandler)?.OnPointerDown(data);
			}
			if (up && pressed != null) {
				(pressed as UnityEngine.EventSystems.IPointerUpHandler)?.OnPointerUp(data);
				pressed = null;
			}
		}

		// The topmost (last found) active object so named, or whose path ends with the name.
		public static T Find<T>(string name) where T : Component
		{
			T found = null;
			foreach (var c in Look.Active<T>()) {
				if (c.gameObject.name == name || Look.PathOf(c.transform).EndsWith("/" + name)) found = c;
			}
			return found;
		}

		static void Click(string name, TextWriter output)
		{
			var button = Find<Button>(name);
			if (button == null) { output.WriteLine("no active button " + name); return; }
			if (!button.interactable || !button.enabled) { output.WriteLine("button " + name + " is not interactable"); return; }
			button.onClick.Invoke();
			EngineLoop.RunFrame();
		}

		static void Type(string name, string text, TextWriter output)
		{
			var field = Find<InputField>(name);
			if (field == null) { output.WriteLine("no active input field " + name); return; }
			field.text = text;
			EngineLoop.RunFrame();
		}
	}
}
