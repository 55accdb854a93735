// Stand-in for Unity's player loop and message dispatch; RunFrame/Reset are the host's API.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		internal static readonly List<GameObject> gameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
		internal static int suspended;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		// One frame: scene loads, Start, FixedUpdate steps, Update, Invoke, coroutines, LateUpdate, destroys.
		public static void RunFrame() {
			gameObjects.RemoveAll(g => g.destroyed);
			behaviours.RemoveAll(b => b.destroyed);
			SceneManager.ProcessPending();

			MonoBehaviour[] snapshot = behaviours.ToArray();
			foreach (MonoBehaviour mb in snapshot) {
				if (mb.started || !mb.onEnabled || mb.destroyed) continue;
				mb.started = true;
				if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
			}
			while (Time.NextFixedStep()) {
				CallAll(snapshot, "FixedUpdate");
			}
			Time.EndFixedSteps();
			CallAll(snapshot, "Update");
			Invokes.Run();
			Coroutines.Run();
			CallAll(snapshot, "LateUpdate");
			Coroutines.Cleanup();
			RunDestroys();
			Input.EndFrame();
			Time.Advance();
		}

		// An application message (OnApplicationFocus, OnApplicationPause, ...) sent to every enabled behaviour.
		public static void SendApplicationMessage(string message, bool value) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.onEnabled && !mb.destroyed) CallMessage(mb, message, value, true);
			}
		}

		// Destroys every object and scene, drops coroutines, invokes and timers, and sets Time back to zero.
		public static void Reset() {
			foreach (GameObject go in gameObjects.ToArray()) {
				if (!go.destroyed && go.transform.parent == null) DestroyNow(go);
			}
			gameObjects.Clear();
			behaviours.Clear();
			pendingDestroys.Clear();
			Coroutines.Clear();
			Invokes.Clear();
			SceneManager.Clear();
			Input.Clear();
			suspended = 0;
			Time.Reset();
			Random.InitState(Random.DefaultSeed);
			PlayerPrefs.Reload();
		}

		static void CallAll(MonoBehaviour[] snapshot, string message) {
			foreach (MonoBehaviour mb in snapshot) {
				if (mb.started && mb.onEnabled && !mb.destroyed) Call(mb, message);
			}
		}

		// Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity.
		internal static void Refresh(MonoBehaviour mb) {
			if (mb.destroyed || suspended > 0) return;
			bool active = mb.gameObject.activeInHierarchy;
			if (active && !mb.awoken) {
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.destroyed) return;
				active = mb.gameObject.activeInHierarchy;
			}
			bool on = active && mb.enabled;
			if (on && !mb.onEnabled) {
				mb.onEnabled = true;
				Call(mb, "OnEnable");
			}
			else if (!on && mb.onEnabled) {
				mb.onEnabled = false;
				Call(mb, "OnDisable");
			}
			if (!active) Coroutines.StopAll(mb);
		}

		internal static void RefreshTree(GameObject root) {
			foreach (GameObject go in Subtree(root)) {
				foreach (Component c in go.components.ToArray()) {
					if (c is MonoBehaviour mb) Refresh(mb);
				}
			}
		}

		static List<GameObject> Subtree(GameObject root) {
			List<GameObject> list = new List<GameObject>();
			void Walk(Transform t) {
				list.Add(t.gameObject);
				foreach (Transform c in t.children) Walk(c);
			}
			Walk(root.transform);
			return list;
		}

		internal static void ScheduleDestroy(Object obj, float t) => pendingDestroys.Add((obj, Time.timeD + t));

		static void RunDestroys() {
			while (true) {
				int i = pendingDestroys.FindIndex(p => p.due <= Time.timeD + 1e-6);
				if (i < 0) return;
				Object obj = pendingDestroys[i].obj;
				pendingDestroys.RemoveAt(i);
				DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj.destroyed) return;
			if (obj is GameObject go) {
				List<GameObject> tree = Subtree(go);
				foreach (GameObject g in tree) {
					foreach (Component c in g.components.ToArray()) {
						if (c is MonoBehaviour mb && mb.onEnabled) {
							mb.onEnabled = false;
							Call(mb, "OnDisable");
						}
					}
				}
				foreach (GameObject g in tree) {
					if (!Subtree(go).Contains(g)) continue;	// moved out by an OnDestroy before: it lives on
					foreach (Component c in g.components.ToArray()) {
						if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
					}
				}
				if (go.transform.parent == null) SceneManager.RemoveRoot(go);
				else go.transform.parent.children.Remove(go.transform);
				foreach (GameObject g in Subtree(go)) {
					foreach (Component c in g.components) {
						if (c is MonoBehaviour mb) Forget(mb);
						c.destroyed = true;
					}
					g.destroyed = true;
				}
			}
			else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component comp) {
				if (comp is MonoBehaviour mb) {
					if (mb.onEnabled) {
						mb.onEnabled = false;
						Call(mb, "OnDisable");
					}
					if (mb.awoken) Call(mb, "OnDestroy");
					Forget(mb);
				}
				comp.gameObject.components.Remove(comp);
				comp.destroyed = true;
			}
			else {
				obj.destroyed = true;
			}
		}

		static void Forget(MonoBehaviour mb) {
			Coroutines.StopAll(mb);
			Invokes.Cancel(mb, null);
		}

		// Lifecycle messages: a parameterless method of that name, any visibility, also declared in base classes.
		internal static object Call(MonoBehaviour mb, string name) {
			MethodInfo m = FindMethod(mb.GetType(), name, 0);
			return m == null ? null : Invoke(m, mb, null);
		}

		internal static object CallByName(MonoBehaviour mb, string name, object value, bool hasValue) {
			MethodInfo m = hasValue ? FindMethod(mb.GetType(), name, 1) ?? FindMethod(mb.GetType(), name, 0) : FindMethod(mb.GetType(), name, 0) ?? FindMethod(mb.GetType(), name, 1);
			if (m == null) return null;
			return Invoke(m, mb, m.GetParameters().Length == 1 ? new[] { value } : null);
		}

		internal static bool CallMessage(MonoBehaviour mb, string name, object value, bool hasValue) {
			if (FindMethod(mb.GetType(), name, 0) == null && FindMethod(mb.GetType(), name, 1) == null) return false;
			CallByName(mb, name, value, hasValue);
			return true;
		}

		static object Invoke(MethodInfo m, object target, object[] args) {
			try {
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		static MethodInfo FindMethod(Type type, string name, int paramCount) {
			if (methods.TryGetValue((type, name, paramCount), out MethodInfo found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length == paramCount && !m.ContainsGenericParameters) {
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			methods[(type, name, paramCount)] = found;
			return found;
		}
	}

	static class Invokes
	{
		class Timer
		{
			public MonoBehaviour owner;
			public string name;
			public double due;
			public bool cancelled;
		}

		static readonly List<Timer> timers = new List<Timer>();

		internal static void Add(MonoBehaviour owner, string name, float time) =>
			timers.Add(new Timer { owner = owner, name = name, due = Time.timeD + time });

		internal static void Cancel(MonoBehaviour owner, string name) {
			foreach (Timer t in timers) {
				if (t.owner == (object)owner && (name == null || t.name == name)) t.cancelled = true;
			}
			timers.RemoveAll(t => t.cancelled);
		}

		internal static void Run() {
			foreach (Timer t in timers.ToArray()) {
				if (t.cancelled || t.due > Time.timeD + 1e-6) continue;
				t.cancelled = true;
				if (!t.owner.destroyed) EngineLoop.CallByName(t.owner, t.name, null, false);
			}
			timers.RemoveAll(t => t.cancelled);
		}

		internal static void Clear() => timers.Clear();
	}
}
