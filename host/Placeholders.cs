// Blank placeholders for the missing scene and prefab files: every null serialized reference of a
// GameObject or component type gets a child GameObject named like the field, carrying that component.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Host
{
	public static class Placeholders
	{
		/// <summary>
		/// DeclaredOnly, because Fill walks the base types itself. Without it, a public field of a
		/// base class would be visited once for each level of the chain.
		/// </summary>
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>
		/// Fill visits only the types of this assembly and stops at the first base type outside it.
		/// </summary>
		public static readonly Assembly Game = typeof(DorteRia.Container).Assembly;

		/// <summary>
		/// Looks a type up by simple name, first in the game assembly, then among the Component
		/// types of the Spine runtime assembly. Returns null when neither has it.
		/// </summary>
		public static Type T(string name)
		{
			return Game.GetTypes().FirstOrDefault(t => t.Name == name)
				?? typeof(Spine.Unity.SkeletonAnimation).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(Component).IsAssignableFrom(t));
		}

		// Adds a component (unless the object has it) and fills its references.
		public static Component Add(GameObject go, Type type)
		{
			// An existing component is reused, so a second Add of the same type adds nothing. Fill
			// runs again but only sets fields that are still null.
			var c = go.GetComponent(type) ?? go.AddComponent(type);
			Fill(c, 0);
			return c;
		}

		public static T Add<T>(GameObject go) where T : Component
		{
			return (T)Add(go, typeof(T));
		}

		public static GameObject Child(GameObject parent, string name)
		{
			// Transform.Find with a plain name matches only a direct child, so building the same
			// path twice returns the same objects rather than duplicates.
			var t = parent.transform.Find(name);
			if (t != null) return t.gameObject;
			var go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			return go;
		}

		public static void Fill(GameObject go)
		{
			foreach (var c in go.GetComponents<Component>()) Fill(c, 0);
		}

		static bool Serialized(FieldInfo f)
		{
			// Follows Unity's serialization rule for fields: readonly, const and [NonSerialized]
			// fields are skipped. A field counts when it is public or marked [SerializeField].
			if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) return false;
			return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
		}

		static void Fill(Component c, int depth)
		{
			// Caps the chain of Placeholder objects that fill their own references. Past depth 8
			// references stay null, which stops types that point back at each other from recursing
			// without end.
			if (depth > 8) return;
			for (var type = c.GetType(); type != null && type.Assembly == Game; type = type.BaseType) {
				foreach (var f in type.GetFields(Fields).Where(Serialized)) {
					var value = f.GetValue(c);
					var ft = f.FieldType;
					// Null strings, arrays and List<> fields get an empty value, so code reading
					// Length, Count or string members finds them empty rather than null.
					if (ft == typeof(string)) { if (value == null) f.SetValue(c, ""); continue; }
					if (ft.IsArray && value == null) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
					if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && value == null) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
					// A plain serializable class with a parameterless constructor gets a fresh
					// instance. Its own fields are not filled.
					if (!ft.IsAbstract && !ft.IsValueType && ft.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && value == null && ft.GetConstructor(Type.EmptyTypes) != null) {
						f.SetValue(c, Activator.CreateInstance(ft));
						continue;
					}
					// The comparison uses Unity's overloaded operator, so a destroyed object
					// counts as absent and gets replaced.
					if (value is UnityEngine.Object o && o != null) continue;
					if (ft == typeof(GameObject)) {
						f.SetValue(c, Child(c.gameObject, f.Name));
					} else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract) {
						// A component field takes a singleton-like component from the same tree if
						// one exists, else a new one. Abstract component types and all other field
						// types stay as they are.
						f.SetValue(c, Existing(c, ft) ?? Placeholder(c, f.Name, ft, depth));
					}
				}
			}
		}

		// A component of a singleton-like type already in the same tree is referenced, not duplicated.
		static Component Existing(Component owner, Type type)
		{
			if (!IsSingleton(type)) return null;
			var root = owner.transform;
			while (root.parent != null) root = root.parent;
			// Searches from the topmost parent down, inactive objects included. The owner is
			// skipped, so a component never references itself.
			return root.GetComponentsInChildren(type, true).FirstOrDefault(x => x != owner);
		}

		static bool IsSingleton(Type type)
		{
			for (var t = type; t != null; t = t.BaseType)
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(DorteRia.SingletonForGameObject<>)) return true;
			return false;
		}

		// Prefabs are kept under an inactive holder, as assets outside the scenes: they do not run, their copies do.
		static GameObject holder;

		public static GameObject Prefab(string name)
		{
			// The holder is made once, inactive and kept across scene loads. Prefabs therefore
			// survive a Single load, and their components never get Awake or Start.
			if (holder == null) {
				holder = new GameObject("[Prefabs]");
				holder.SetActive(false);
				UnityEngine.Object.DontDestroyOnLoad(holder);
			}
			return Child(holder, name);
		}

		static Component Placeholder(Component owner, string name, Type type, int depth)
		{
			// Fields whose names start with "prefab" go under the shared holder by field name.
			// Every owner with, say, a field prefabIcon therefore gets the same prefab object.
			var go = name.StartsWith("prefab") ? Prefab(name) : Child(owner.gameObject, name);
			// A Transform cannot be added as a component, so a Transform field gets the object's
			// own transform.
			if (type == typeof(Transform)) return go.transform;
			var c = go.GetComponent(type) ?? go.AddComponent(type);
			Fill(c, depth + 1);
			return c;
		}
	}
}
