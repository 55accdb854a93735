// Stand-in for Unity's UnityEngine.SceneManagement: scenes are built by builders the host registers by name.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}

	internal sealed class SceneData
	{
		public string name;
		public bool isLoaded;
		public readonly List<GameObject> roots = new List<GameObject>();
	}

	public struct Scene
	{
		internal readonly SceneData data;

		internal Scene(SceneData data) {
			this.data = data;
		}

		public string name => data?.name;
		public bool isLoaded => data != null && data.isLoaded;

		/// <summary>
		/// An unloaded scene still returns its stored roots and a default Scene returns an empty
		/// array; Unity throws an ArgumentException for a scene that is not loaded.
		/// </summary>
		public GameObject[] GetRootGameObjects() => data == null ? new GameObject[0] : data.roots.ToArray();

		public static bool operator ==(Scene a, Scene b) => a.data == b.data;
		public static bool operator !=(Scene a, Scene b) => a.data != b.data;
		public override bool Equals(object o) => o is Scene s && s.data == data;
		public override int GetHashCode() => data == null ? 0 : data.GetHashCode();
		public override string ToString() => name;
	}

	public static class SceneManager
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly List<SceneData> loaded = new List<SceneData>();
		static readonly List<Action> pending = new List<Action>();
		static SceneData _active;
		static SceneData _building;
		static SceneData _untitled;
		static SceneData _dontDestroyOnLoad = NewDontDestroyOnLoad();

		public static event UnityAction<Scene, Scene> activeSceneChanged;

		// Host API: the builder creates the objects of the scene so named.
		public static void RegisterSceneBuilder(string name, Action build) => builders[name] = build;

		// Like Unity, the load happens at the start of the next frame.
		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) =>
			pending.Add(() => Load(sceneName, mode, null));

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) {
			AsyncOperation op = new AsyncOperation();
			pending.Add(() => Load(sceneName, mode, op));
			return op;
		}

		public static AsyncOperation UnloadSceneAsync(Scene scene) {
			AsyncOperation op = new AsyncOperation();
			pending.Add(() => {
				// This stub unloads even the last loaded scene, whereas Unity refuses to unload
				// the last loaded scene and reports an error.
				if (scene.data != null && loaded.Contains(scene.data)) Unload(scene.data);
				op.isDone = true;
			});
			return op;
		}

		public static Scene GetSceneByName(string name) => new Scene(loaded.Find(s => s.name == name));

		public static Scene GetActiveScene() => new Scene(_active ?? Untitled());

		public static bool SetActiveScene(Scene scene) {
			if (!scene.isLoaded) throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
			SetActive(scene.data);
			return true;
		}

		static void SetActive(SceneData s) {
			if (s == _active) return;
			SceneData old = _active;
			_active = s;
			activeSceneChanged?.Invoke(new Scene(old), new Scene(s));
		}

		static void Load(string name, LoadSceneMode mode, AsyncOperation op) {
			if (!builders.TryGetValue(name, out Action build)) {
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			if (mode == LoadSceneMode.Single) {
				foreach (SceneData old in loaded.ToArray()) Unload(old);
			}
			SceneData s = new SceneData { name = name };
			loaded.Add(s);
			// Like a scene file: every object exists before the first Awake.
			SceneData outer = _building;
			_building = s;
			EngineLoop.suspended++;
			try {
				build();
			}
			finally {
				EngineLoop.suspended--;
				_building = outer;
			}
			s.isLoaded = true;
			foreach (GameObject root in s.roots.ToArray()) {
				if (!root.destroyed) EngineLoop.RefreshTree(root);
			}
			if (op != null) op.isDone = true;
			if (mode == LoadSceneMode.Single || _active == null || _active == _untitled) SetActive(s);
		}

		static void Unload(SceneData s) {
			foreach (GameObject root in s.roots.ToArray()) EngineLoop.DestroyNow(root);
			s.isLoaded = false;
			loaded.Remove(s);
			if (s == _untitled) _untitled = null;
			// With the active scene gone, GetActiveScene falls back to a new untitled scene and
			// activeSceneChanged is not raised; Unity makes one of the scenes still loaded the
			// active one.
			if (_active == s) _active = null;
		}

		static SceneData Untitled() {
			if (_untitled == null) {
				_untitled = new SceneData { name = "", isLoaded = true };
				loaded.Add(_untitled);
			}
			return _untitled;
		}

		static SceneData NewDontDestroyOnLoad() => new SceneData { name = "DontDestroyOnLoad", isLoaded = true };

		internal static void ProcessPending() {
			Action[] ops = pending.ToArray();
			pending.Clear();
			foreach (Action op in ops) op();
		}

		internal static void AddRoot(GameObject go) => AddRoot(go, null);

		internal static void AddRoot(GameObject go, SceneData scene) {
			scene = scene ?? _building ?? _active ?? Untitled();
			go.sceneData = scene;
			scene.roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go) => go.sceneData?.roots.Remove(go);

		internal static int RootIndex(GameObject go) => go.sceneData == null ? 0 : go.sceneData.roots.IndexOf(go);

		internal static void SetRootIndex(GameObject go, int index) {
			List<GameObject> roots = go.sceneData.roots;
			roots.Remove(go);
			roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root) {
			if (root.sceneData == _dontDestroyOnLoad) return;
			RemoveRoot(root);
			AddRoot(root, _dontDestroyOnLoad);
		}

		internal static void Clear() {
			loaded.Clear();
			pending.Clear();
			_active = null;
			_building = null;
			_untitled = null;
			_dontDestroyOnLoad = NewDontDestroyOnLoad();
			activeSceneChanged = null;
		}
	}
}
