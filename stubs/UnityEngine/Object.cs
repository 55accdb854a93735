// Stand-in for Unity's UnityEngine.Object: names, ids, fake null, Destroy, DontDestroyOnLoad, Instantiate.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Object
	{
		static int _nextId;

		readonly int _id = --_nextId;
		string _name = "";
		internal bool destroyed;

		public virtual string name { get => _name; set => _name = value; }

		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static bool operator ==(Object a, Object b) {
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public override bool Equals(object o) => o is Object other ? this == other : (o == null && destroyed);
		public override int GetHashCode() => _id;
		public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void Destroy(Object obj, float t) {
			if (IsNull(obj)) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void DontDestroyOnLoad(Object target) {
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
		}

		public static T[] FindObjectsOfType<T>() where T : Object {
			List<T> found = new List<T>();
			foreach (GameObject go in EngineLoop.gameObjects) {
				if (!go.activeInHierarchy) continue;
				if (go is T t) found.Add(t);
				foreach (Component c in go.components) {
					if (c is T tc) found.Add(tc);
				}
			}
			return found.ToArray();
		}

		public static T Instantiate<T>(T original) where T : Object => Clone(original, null, null);

		// Under a parent the copy keeps its local placement.
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, null);

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
			Clone(original, null, (position, rotation));

		static T Clone<T>(T original, Transform parent, (Vector3 pos, Quaternion rot)? place) where T : Object {
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (srcGo == null) return (T)CloneAsset(original);

			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			Transform src = srcGo.transform;
			GameObject copy;
			// No Awake until the whole copy is made and placed.
			EngineLoop.suspended++;
			try {
				copy = ObjectCloner.CopyTree(srcGo, map);
				copy.name = srcGo.name + "(Clone)";
				Transform dst = copy.transform;
				if (place.HasValue) {
					dst.position = place.Value.pos;
					dst.rotation = place.Value.rot;
				}
				else if (parent != null) {
					dst.SetParent(parent, false);
				}
				else {
					dst.localPosition = src.position;
					dst.localRotation = src.rotation;
				}
			}
			finally {
				EngineLoop.suspended--;
			}
			if (EngineLoop.suspended == 0) EngineLoop.RefreshTree(copy);
			return (T)map[original];
		}

		// Assets (sprites, clips, ...) are copied field by field.
		static Object CloneAsset(Object original) {
			Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
			for (Type t = original.GetType(); t != typeof(Object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					// Every instance field, private and non-serialized ones included, is copied as
					// a plain reference, so the copy shares any lists or objects with the
					// original; Unity's Instantiate of an asset copies only its serialized data.
					f.SetValue(copy, f.GetValue(original));
				}
			}
			copy.name = original.name + "(Clone)";
			return copy;
		}
	}
}
