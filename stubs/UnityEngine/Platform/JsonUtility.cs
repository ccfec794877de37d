// Stand-in for the Unity engine (UnityEngine): JsonUtility, handing on to Newtonsoft.Json with Unity's rules (public and [SerializeField] fields of serializable types, no properties, enums as numbers, no nulls). Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
		{
			ContractResolver = new Rules(),
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static string ToJson(object obj, bool prettyPrint = false)
		{
			return obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			try { return JsonConvert.DeserializeObject(json, type, Settings); }
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		// the fields Unity serializes, base class first
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			var chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				chain.Insert(0, t);
			return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && Serializable(f.FieldType, false));
		}

		static bool Serializable(Type t, bool element)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string))
				return true;
			if (t.IsArray)
				return !element && t.GetArrayRank() == 1 && Serializable(t.GetElementType(), true);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return !element && Serializable(t.GetGenericArguments()[0], true);
			if (t.IsGenericType || typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
				return false;
			if (t.Namespace == "UnityEngine")
				return t.IsValueType || t == typeof(AnimationCurve);
			return t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		// Unity keeps no nulls: it writes a null string as "" and a null array, list or class as an empty one, and reads absent ones as empty
		static object Blank(Type t, int depth)
		{
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (depth > 7)
				return null;
			object o = Activator.CreateInstance(t, true);
			return t.Namespace == "UnityEngine" ? o : Fill(o, depth + 1);
		}

		static object Fill(object o, int depth)
		{
			foreach (var f in Fields(o.GetType()))
				if (!f.FieldType.IsValueType && f.GetValue(o) == null && f.FieldType != typeof(string))
					f.SetValue(o, Blank(f.FieldType, depth));
			return o;
		}

		sealed class Rules : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(Type objectType)
			{
				return Fields(objectType).Cast<MemberInfo>().ToList();
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var p = base.CreateProperty(member, memberSerialization);
				var f = (FieldInfo)member;
				p.PropertyName = f.Name;
				p.Readable = p.Writable = true;
				p.Ignored = false;
				p.ValueProvider = new NoNull(new ReflectionValueProvider(f), f.FieldType);
				return p;
			}

			protected override JsonObjectContract CreateObjectContract(Type objectType)
			{
				var c = base.CreateObjectContract(objectType);
				if (objectType.Namespace != "UnityEngine")
					c.OnDeserializedCallbacks.Add((o, context) => Fill(o, 0));
				return c;
			}
		}

		sealed class NoNull : IValueProvider
		{
			readonly IValueProvider inner;
			readonly Type type;
			public NoNull(IValueProvider inner, Type type) { this.inner = inner; this.type = type; }
			public object GetValue(object target) { return inner.GetValue(target) ?? Blank(type, 0); }
			public void SetValue(object target, object value) { inner.SetValue(target, value); }
		}
	}
}
