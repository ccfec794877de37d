// Stand-in for the Unity engine (UnityEngine): Instantiate's deep copy of an object tree, following Unity's serialization rule. Not Unity's code; written from the game's calls.
// Scripts (MonoBehaviour, ScriptableObject, plain classes) copy their public and [SerializeField] fields of serializable types; other
// fields keep what the constructor gave them. Engine stand-ins (other UnityEngine types) copy all their fields but delegates.
// References into the copied tree go to the copies; arrays, List<T> and [Serializable] classes are copied; everything else is shared.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		const BindingFlags AnyField = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		static readonly Dictionary<Type, FieldInfo[]> copied = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> simple = new Dictionary<Type, bool>();

		internal static Object Clone(Object original, Transform parent, bool stays, bool place, Vector3 position, Quaternion rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src is null)
			{
				var o = (Object)New(original.GetType());
				map[original] = o;
				Copy(original, o, map, 0);
				o.name = original.name + "(Clone)";
				o.hideFlags = original.hideFlags;
				return Created(o);
			}
			var list = new List<Component>();
			GameObject root;
			quiet++;
			try
			{
				root = Build(src, map, list);
				foreach (Component c in list)
				{
					Copy(c, map[c], map, 0);
					if (c is Behaviour b) ((Behaviour)map[c]).on = b.on;
				}
				root.name = src.name + "(Clone)";
				Transform rt = root.transform, st = src.transform;
				if (!place && (parent is null || stays)) { rt.localPosition = st.position; rt.localRotation = st.rotation; rt.localScale = st.lossyScale; }
				if (parent is object) rt.SetParent(parent, stays);
				if (place) { rt.position = position; rt.rotation = rotation; }
			}
			finally { quiet--; }
			if (root.activeInHierarchy) SyncTree(root);
			return map[original];
		}

		static GameObject Build(GameObject s, Dictionary<Object, Object> map, List<Component> list)
		{
			var g = new GameObject(s.name) { layer = s.layer, tag = s.tag, hideFlags = s.hideFlags };
			g.self = s.self;
			Transform t = g.transform, st = s.transform;
			map[s] = g;
			map[st] = t;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			t.hideFlags = st.hideFlags;
			foreach (Component c in s.components)
				if (!(c is Transform))
				{
					var n = (Component)New(c.GetType());
					n.hideFlags = c.hideFlags;
					Attach(g, n);
					map[c] = n;
					list.Add(c);
				}
			foreach (Transform ch in st.children) Build(ch.gameObject, map, list).transform.SetParent(t, false);
			return g;
		}

		static object New(Type t)
		{
			return t.IsValueType || t.GetConstructor(AnyField, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
		}

		static void Copy(object s, object d, Dictionary<Object, Object> map, int depth)
		{
			foreach (FieldInfo f in Copied(s.GetType())) f.SetValue(d, Value(f.GetValue(s), map, depth));
		}

		static FieldInfo[] Copied(Type t)
		{
			FieldInfo[] r;
			if (copied.TryGetValue(t, out r)) return r;
			bool all = Unity(t) && !typeof(MonoBehaviour).IsAssignableFrom(t) && !typeof(ScriptableObject).IsAssignableFrom(t);
			var list = new List<FieldInfo>();
			for (Type k = t; !Core(k) && k != typeof(ValueType); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(AnyField | BindingFlags.DeclaredOnly))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType) && (all || (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsInitOnly && !f.IsNotSerialized && Serialized(f.FieldType)))
						list.Add(f);
			return copied[t] = list.ToArray();
		}

		static bool Unity(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

		static bool Serialized(Type t)
		{
			if (t.IsArray) return t.GetArrayRank() == 1 && Element(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Element(t.GetGenericArguments()[0]);
			return Element(t);
		}
		static bool Element(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || Plain(t); }

		// a class or struct copied field by field: [Serializable] ones outside System, and the engine's own (AnimationCurve, Vector3, ...)
		static bool Plain(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && !t.IsAbstract && !t.IsInterface && !t.IsArray && t != typeof(string)
				&& !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& (Unity(t) || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System"));
		}

		// a value that can be copied as it is
		static bool Simple(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (!t.IsValueType) return false;
			bool r;
			if (!simple.TryGetValue(t, out r)) simple[t] = r = t.GetFields(AnyField).All(f => Simple(f.FieldType));
			return r;
		}

		static object Value(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v is null || v is Delegate) return v;
			if (v is Object o) { Object c; return map.TryGetValue(o, out c) ? c : o; }
			Type t = v.GetType();
			if (Simple(t)) return v;
			if (v is Array a)
			{
				Type et = t.GetElementType();
				if (Simple(et) || a.Rank > 1) return a.Clone();
				Array r = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++) r.SetValue(Value(a.GetValue(i), map, depth), i);
				return r;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				if (Simple(t.GetGenericArguments()[0])) return Activator.CreateInstance(t, v);
				var r = (IList)Activator.CreateInstance(t);
				foreach (object e in (IList)v) r.Add(Value(e, map, depth));
				return r;
			}
			if (!Plain(t)) return v;
			if (depth > 7) return null;
			object n = New(t);
			Copy(v, n, map, depth + 1);
			return n;
		}
	}
}
