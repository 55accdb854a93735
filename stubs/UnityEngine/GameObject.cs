// Stand-in for Unity's GameObject: components, activation, hierarchy queries, SendMessage.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal SceneData sceneData;
		bool _activeSelf = true;

		/// <summary>
		/// This is a plain field, so any number is kept, whereas Unity logs an error for a layer
		/// outside 0 to 31.
		/// </summary>
		public int layer;
		/// <summary>
		/// Any string is accepted here, unlike Unity, which throws when the tag is set to one that
		/// is not defined.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) {
			this.name = name;
			Attach(typeof(Transform));
			EngineLoop.gameObjects.Add(this);
			SceneManager.AddRoot(this);
		}

		public Transform transform => (Transform)components[0];
		public GameObject gameObject => this;
		public Scene scene => new Scene(transform.root.gameObject.sceneData);
		public bool activeSelf => _activeSelf;
		public bool activeInHierarchy => !destroyed && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		public void SetActive(bool value) {
			// A destroyed object is silently left as it is here, whereas Unity throws
			// MissingReferenceException on use of a destroyed GameObject.
			if (_activeSelf == value || destroyed) return;
			_activeSelf = value;
			EngineLoop.RefreshTree(this);
		}

		internal void SetActiveRaw(bool value) => _activeSelf = value;

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType) {
			if (typeof(Transform).IsAssignableFrom(componentType)) {
				return componentType == transform.GetType() ? null : ReplaceTransform(componentType);
			}
			Component c = AttachRaw(componentType);
			if (c is MonoBehaviour mb) EngineLoop.Refresh(mb);
			return c;
		}

		internal Component AttachRaw(Type type) {
			Component c = Attach(type);
			if (c is MonoBehaviour mb) EngineLoop.behaviours.Add(mb);
			return c;
		}

		Component Attach(Type type) {
			Component.constructing = this;
			try {
				Component c = (Component)Activator.CreateInstance(type, true);
				components.Add(c);
				return c;
			}
			finally {
				Component.constructing = null;
			}
		}

		internal T ReplaceTransform<T>() where T : Transform => (T)ReplaceTransform(typeof(T));

		Transform ReplaceTransform(Type type) {
			Transform old = transform;
			components.RemoveAt(0);
			Component.constructing = this;
			Transform t;
			try {
				t = (Transform)Activator.CreateInstance(type, true);
			}
			finally {
				Component.constructing = null;
			}
			components.Insert(0, t);
			t.TakeOver(old);
			old.destroyed = true;
			return t;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T t) return t;
			}
			return default;
		}

		public Component GetComponent(Type type) {
			foreach (Component c in components) {
				if (type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public Component GetComponent(string type) {
			foreach (Component c in components) {
				if (c.GetType().Name == type) return c;
			}
			return null;
		}

		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components) {
				if (c is T t) list.Add(t);
			}
			return list.ToArray();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false) {
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> list = new List<T>();
			foreach (Component c in ComponentsInChildren(typeof(T), includeInactive)) list.Add((T)(object)c);
			return list.ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) =>
			ComponentsInChildren(type, includeInactive).ToArray();

		List<Component> ComponentsInChildren(Type type, bool includeInactive) {
			List<Component> list = new List<Component>();
			void Collect(Transform t) {
				if (!includeInactive && !t.gameObject.activeInHierarchy) return;
				foreach (Component c in t.gameObject.components) {
					if (type.IsInstanceOfType(c)) list.Add(c);
				}
				foreach (Transform child in t.children) Collect(child);
			}
			Collect(transform);
			return list;
		}

		public void SendMessage(string methodName) => SendMessage(methodName, null, false);
		public void SendMessage(string methodName, object value) => SendMessage(methodName, value, true);

		void SendMessage(string methodName, object value, bool hasValue) {
			bool received = false;
			foreach (Component c in components.ToArray()) {
				if (c is MonoBehaviour mb && EngineLoop.CallMessage(mb, methodName, value, hasValue)) received = true;
			}
			if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
	}
}
