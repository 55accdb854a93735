// Stand-in for Unity's Input: the host sets the mouse and keys; down/up/key flags last one frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static Vector3 _mousePosition;
		static bool _down, _up;
		static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

		public static Vector3 mousePosition => _mousePosition;
		public static int touchCount => 0;

		public static bool GetMouseButtonDown(int button) => button == 0 && _down;
		public static bool GetMouseButtonUp(int button) => button == 0 && _up;
		public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");

		// Host API: the mouse for the next frame.
		public static void SetMouse(Vector3 position, bool down, bool up) {
			_mousePosition = position;
			_down = down;
			_up = up;
		}

		// Host API: a key pressed in the next frame.
		public static void SetKeyDown(KeyCode key) => _keysDown.Add(key);

		internal static void EndFrame() {
			_down = false;
			_up = false;
			_keysDown.Clear();
		}

		internal static void Clear() {
			EndFrame();
			_mousePosition = Vector3.zero;
		}
	}

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276
	}
}
