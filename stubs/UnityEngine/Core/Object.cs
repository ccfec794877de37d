// Stand-in for the Unity engine (UnityEngine): Object (name, id, Instantiate, Destroy, Find*, the "destroyed == null" rule), ScriptableObject, HideFlags, SendMessageOptions. Not Unity's code; written from the game's calls.
using System;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	[Flags]
	public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int lastId;
		int id;
		internal bool dead, dying;

		public virtual string name { get; set; } = "";
		public HideFlags hideFlags { get; set; }

		public int GetInstanceID() { if (id == 0) id = Interlocked.Increment(ref lastId); return id; }
		public override int GetHashCode() { return GetInstanceID(); }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && dead; }
		public override string ToString() { return dead ? "null" : name + " (" + GetType().FullName + ")"; }

		static bool Null(Object o) { return o is null || o.dead; }
		public static implicit operator bool(Object exists) { return !Null(exists); }
		public static bool operator ==(Object x, Object y) { return Null(x) || Null(y) ? Null(x) && Null(y) : ReferenceEquals(x, y); }
		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static T Instantiate<T>(T original) where T : Object { return (T)EngineHost.Clone(original, null, true, false, default(Vector3), default(Quaternion)); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Instantiate(original, parent, false); }
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)EngineHost.Clone(original, parent, worldPositionStays, false, default(Vector3), default(Quaternion)); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Instantiate(original, position, rotation, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)EngineHost.Clone(original, parent, false, true, position, rotation); }

		// Destroy happens at the end of the frame (or t seconds of scaled time later); DestroyImmediate at once
		public static void Destroy(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }
		public static void DestroyObject(Object obj, float t = 0f) { EngineHost.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }
		// there is one scene and no scene loading: nothing to keep
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return EngineHost.Live(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return EngineHost.Live(typeof(T)).Cast<T>().ToArray(); }
		public static Object[] FindObjectsOfType(Type type) { return EngineHost.Live(type).ToArray(); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)EngineHost.Created((Object)Activator.CreateInstance(type, true)); }
	}
}
