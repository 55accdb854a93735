// Stand-in for Unity's JsonUtility on Newtonsoft.Json: fields only (public or [SerializeField]), like Unity's serializer.
using System;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings {
			ContractResolver = new UnityContractResolver(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			Formatting = Formatting.None
		};

		public static string ToJson(object obj) => obj == null ? "" : JsonConvert.SerializeObject(obj, Settings);

		/// <summary>
		/// Newtonsoft also reads top-level arrays and primitives here, whereas Unity's FromJson
		/// accepts only a JSON object.
		/// </summary>
		public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);

		sealed class UnityContractResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType) {
				List<MemberInfo> members = new List<MemberInfo>();
				List<Type> chain = new List<Type>();
				for (Type t = objectType; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
				foreach (Type t in chain) {
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
						if (!Serializable(f.FieldType)) continue;
						members.Add(f);
					}
				}
				return members;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
				JsonProperty p = base.CreateProperty(member, memberSerialization);
				p.Readable = true;
				p.Writable = true;
				p.ValueProvider = new NoNullValueProvider(p.ValueProvider, ((FieldInfo)member).FieldType);
				return p;
			}

			// The types Unity's serializer writes: primitives, strings, enums, [Serializable] types, arrays and lists of them.
			static bool Serializable(Type t) {
				if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
				if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
				// Fields of Object types are left out here, whereas Unity's ToJson writes them as
				// instance IDs.
				if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
				if (t.Namespace == "UnityEngine" && t.IsValueType) return true;
				return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsGenericTypeDefinition && !(t.Namespace ?? "").StartsWith("System");
			}

			static bool Element(Type t) => !t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) && Serializable(t);
		}

		// Unity writes no nulls: a null string is "", a null list or array is empty, a null class is its default instance.
		sealed class NoNullValueProvider : IValueProvider
		{
			readonly IValueProvider _inner;
			readonly Type _type;

			public NoNullValueProvider(IValueProvider inner, Type type) {
				_inner = inner;
				_type = type;
			}

			public void SetValue(object target, object value) => _inner.SetValue(target, value);

			public object GetValue(object target) {
				object v = _inner.GetValue(target);
				if (v != null) return v;
				if (_type == typeof(string)) return "";
				if (_type.IsArray) return Array.CreateInstance(_type.GetElementType(), 0);
				if (_type.IsClass && _type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(_type);
				return null;
			}
		}
	}
}
