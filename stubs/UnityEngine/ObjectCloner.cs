// Stand-in for Unity's object copy behind Instantiate: the tree, then every component field by field.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class ObjectCloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly object Keep = new object();

		internal static GameObject CopyTree(GameObject src, Dictionary<object, object> map) {
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject copy = CopyObject(src, map, pairs);
			foreach ((Component from, Component to) in pairs) {
				CopyFields(from, to, from.GetType(), map);
			}
			return copy;
		}

		static GameObject CopyObject(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs) {
			GameObject dst = new GameObject(src.name);
			dst.SetActiveRaw(src.activeSelf);
			dst.layer = src.layer;
			dst.tag = src.tag;
			map[src] = dst;

			Transform st = src.transform;
			if (st is RectTransform srt) {
				RectTransform drt = dst.ReplaceTransform<RectTransform>();
				drt.sizeDelta = srt.sizeDelta;
			}
			Transform dt = dst.transform;
			dt.localPosition = st.localPosition;
			dt.localRotation = st.localRotation;
			dt.localScale = st.localScale;
			map[st] = dt;

			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component nc = dst.AttachRaw(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).SetEnabledRaw(b.enabled);
				map[c] = nc;
				pairs.Add((c, nc));
			}
			foreach (Transform child in st.children) {
				GameObject childCopy = CopyObject(child.gameObject, map, pairs);
				childCopy.transform.SetParent(dt, false);
			}
			return dst;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map) {
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				// All fields are copied whatever their visibility or attributes, unlike Unity,
				// which copies only public or [SerializeField] fields that are not [NonSerialized]
				// and leaves the rest at the new instance's values.
				foreach (FieldInfo f in t.GetFields(Fields)) {
					object v = CopyValue(f.GetValue(from), map);
					if (v != Keep) f.SetValue(to, v);
				}
			}
		}

		// Unity's rules: objects of the tree are replaced by their copies, collections and
		// [Serializable] classes are copied, events start empty, anything else keeps the new instance's value.
		static object CopyValue(object v, Dictionary<object, object> map) {
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			// Through the map, two fields that point to one plain object get one shared copy, and
			// cycles resolve; Unity serializes such [Serializable] classes inline, so each field
			// gets its own copy.
			if (map.TryGetValue(v, out object done)) return done;
			if (v is Array a) {
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = na;
				for (int i = 0; i < a.Length; i++) {
					object e = CopyValue(a.GetValue(i), map);
					na.SetValue(e == Keep ? null : e, i);
				}
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object item in (IList)v) {
					object e = CopyValue(item, map);
					nl.Add(e == Keep ? null : e);
				}
				return nl;
			}
			// Persistent listeners are dropped as well, unlike Unity, which keeps a UnityEvent's
			// persistent listeners and drops only those added at runtime.
			if (v is Events.UnityEventBase) return Activator.CreateInstance(t, true);
			if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System")) {
				object copy = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = copy;
				for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType) {
					foreach (FieldInfo f in bt.GetFields(Fields)) {
						object e = CopyValue(f.GetValue(v), map);
						f.SetValue(copy, e == Keep ? null : e);
					}
				}
				return copy;
			}
			return Keep;
		}
	}
}
