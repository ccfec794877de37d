// Stand-in for the Unity engine (UnityEngine): EngineHost, the player loop that the start and the tests drive (messages, activation, coroutines, Invoke, the destroy queue). Not Unity's code; written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class EngineHost
	{
		internal sealed class Timer { internal MonoBehaviour b; internal string name; internal double due; internal float rate; internal bool dead; }

		const int FixedPhase = 0, UpdatePhase = 1, EndPhase = 2;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Timer> timers = new List<Timer>();
		static readonly List<Coroutine> running = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
		static readonly Dictionary<Type, Type[]> required = new Dictionary<Type, Type[]>();
		// while > 0 (an Instantiate is building its copy) nothing gets messages
		internal static int quiet;
		static double fixedLag;
		static int fixedSteps;

		public static int FrameRate { get; set; } = 60;

		// the root objects of the scene (prefabs are not in it)
		public static IEnumerable<GameObject> SceneObjects { get { return objects.Where(g => !g.dead && !g.asset && g.transform.parentT is null).ToArray(); } }

		// an asset: it and everything under it get no messages, are not found and take no part in the loop until instantiated
		// (so the Find queries don't walk it: it leaves the scene's list it was added to last)
		public static GameObject CreatePrefab(string name) { var g = new GameObject(name); g.asset = true; objects.RemoveAt(objects.Count - 1); return g; }

		public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

		public static void Frame()
		{
			Time.frameCount++;
			Time.unscaledDelta = 1f / FrameRate;
			Time.delta = Time.unscaledDelta * Time.timeScale;
			Starts();
			for (fixedLag += Time.delta; Time.fixedDeltaTime > 0f && fixedLag >= Time.fixedDeltaTime; fixedLag -= Time.fixedDeltaTime)
			{
				Time.inFixed = true;
				Each("FixedUpdate");
				Time.fixedNow += Time.fixedDeltaTime;
				fixedSteps++;
				Resume(FixedPhase);
				Time.inFixed = false;
			}
			Starts();
			Each("Update");
			Resume(UpdatePhase);
			for (int i = 0; i < timers.Count; i++)
			{
				Timer t = timers[i];
				if (t.dead || Time.now < t.due) continue;
				if (t.rate > 0f) t.due += t.rate; else t.dead = true;
				if (t.b.dead) t.dead = true; else Call(t.b, t.name, null, 0);
			}
			Each("LateUpdate");
			Resume(EndPhase);
			for (int i = 0; i < doomed.Count; i++) if (doomed[i].Value <= Time.now) DestroyNow(doomed[i].Key);
			doomed.RemoveAll(d => d.Value <= Time.now || d.Key.dead);
			objects.RemoveAll(g => g.dead);
			behaviours.RemoveAll(b => b.dead);
			running.RemoveAll(c => c.done);
			timers.RemoveAll(t => t.dead);
			Time.now += Time.delta;
			Time.unscaled += Time.unscaledDelta;
		}

		public static void ApplicationPause(bool paused) { Notify("OnApplicationPause", paused); }
		public static void ApplicationQuit() { Notify("OnApplicationQuit", null); }
		static void Notify(string message, object arg)
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (!b.dead && b.awoken && b.gameObject.activeInHierarchy) Call(b, message, arg, 1);
			}
		}

		// for tests: the scene is unloaded as Unity unloads one (OnDisable, OnDestroy), and Time starts again; prefabs made so far
		// stay usable (their copies join the loop) but are no longer walked by the Find queries or the loop
		public static void Reset()
		{
			foreach (GameObject g in SceneObjects) DestroyNow(g);
			foreach (GameObject g in objects)
				if (!g.transform.root.gameObject.asset) { g.dead = true; foreach (Component c in g.components) c.dead = true; }
			objects.Clear();
			behaviours.Clear();
			running.Clear(); timers.Clear(); doomed.Clear();
			Time.now = Time.unscaled = Time.fixedNow = fixedLag = 0;
			fixedSteps = Time.frameCount = 0;
			Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f; Time.maximumDeltaTime = 1f / 3f;
			Time.delta = Time.unscaledDelta = 1f / FrameRate;
			Time.inFixed = false;
		}

		static void Starts()
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started || !b.live || b.dead) continue;
				b.started = true;
				if (Call(b, "Start", null, 0) is IEnumerator e) Run(b, e, null);
			}
		}

		static void Each(string message)
		{
			for (int i = 0; i < behaviours.Count; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (b.started && b.live && !b.dead) Call(b, message, null, 0);
			}
		}

		// messages: found by name on the class or its bases (the most derived wins), any visibility, at most n parameters
		internal static MethodInfo Find(Type type, string name, int n)
		{
			var key = (type, name, n);
			MethodInfo m;
			if (methods.TryGetValue(key, out m)) return m;
			for (Type k = type; m == null && !Core(k); k = k.BaseType)
				m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.Where(x => x.Name == name && !x.IsGenericMethodDefinition && x.GetParameters().Length <= n)
					.OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
			return methods[key] = m;
		}
		static bool Core(Type k) { return k == null || k == typeof(object) || k == typeof(Object) || k == typeof(Component) || k == typeof(Behaviour) || k == typeof(MonoBehaviour) || k == typeof(ScriptableObject); }

		// an exception thrown by a message is logged and the loop goes on
		internal static object Call(object target, string name, object arg, int n)
		{
			MethodInfo m = Find(target.GetType(), name, n);
			return m == null ? null : Invoke(target, m, arg, n);
		}
		static object Invoke(object target, MethodInfo m, object arg, int n)
		{
			try { return m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, n == 0 || m.GetParameters().Length == 0 ? null : new[] { arg }, null); }
			catch (Exception e) { Debug.LogException(e); return null; }
		}

		internal static void Send(GameObject g, string name, object value, SendMessageOptions options, bool down)
		{
			var list = new List<MonoBehaviour>();
			if (g.activeInHierarchy) { if (down) g.Collect(false, list); else list.AddRange(g.components.OfType<MonoBehaviour>()); }
			bool any = false;
			foreach (MonoBehaviour b in list)
			{
				MethodInfo m = Find(b.GetType(), name, 1);
				if (m != null) { any = true; Invoke(b, m, value, 1); }
			}
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static IEnumerable<Type> Required(Type type)
		{
			Type[] r;
			if (!required.TryGetValue(type, out r))
			{
				var list = new List<Type>();
				for (Type k = type; !Core(k); k = k.BaseType)
					foreach (CustomAttributeData a in k.GetCustomAttributesData())
						if (a.AttributeType == typeof(RequireComponent)) list.AddRange(a.ConstructorArguments.Select(x => x.Value as Type).Where(x => x != null));
				required[type] = r = list.ToArray();
			}
			return r;
		}

		internal static void Attach(GameObject g, Component c)
		{
			c.go = g;
			g.components.Add(c);
			if (c is MonoBehaviour b) behaviours.Add(b);
		}

		internal static void Changed(GameObject g, bool was) { if (quiet == 0 && g.activeInHierarchy != was) SyncTree(g); }

		// brings the messages of a tree up to date with its state, parents first
		internal static void SyncTree(GameObject g)
		{
			foreach (Component c in g.components.ToArray()) if (c is MonoBehaviour b) Sync(b);
			foreach (Transform t in g.transform.children.ToArray()) if (t.gameObject.self) SyncTree(t.gameObject);
		}

		// Awake once the object is active in the hierarchy (enabled or not), then OnEnable/OnDisable as enabled and active change;
		// leaving the hierarchy stops the coroutines
		internal static void Sync(MonoBehaviour b)
		{
			if (b.dead || b.dying) return;
			GameObject g = b.gameObject;
			if (!g.activeInHierarchy)
			{
				b.StopAllCoroutines();
				if (b.live) { b.live = false; Call(b, "OnDisable", null, 0); }
				return;
			}
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, "Awake", null, 0);
				if (b.dead || b.dying || !g.activeInHierarchy) return;
			}
			if (b.on != b.live) { b.live = b.on; Call(b, b.live ? "OnEnable" : "OnDisable", null, 0); }
		}

		internal static Object Created(Object o)
		{
			if (o is ScriptableObject) { Call(o, "Awake", null, 0); Call(o, "OnEnable", null, 0); }
			return o;
		}

		internal static IEnumerable<Object> Live(Type type)
		{
			foreach (GameObject g in objects.ToArray())
			{
				if (g.dead || !g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (Component c in g.components) if (type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static void Destroy(Object o, float t) { if (o is object) doomed.Add(new KeyValuePair<Object, double>(o, Time.now + t)); }

		// OnDisable on the whole tree, then OnDestroy on what had Awake, then everything is gone (== null)
		internal static void DestroyNow(Object o)
		{
			if (o is null || o.dead || o.dying) return;
			if (o is Transform) { Debug.LogError("Can't destroy Transform component of '" + o.name + "'. Destroy the GameObject instead."); return; }
			var gos = new List<GameObject>();
			(o as GameObject)?.Tree(gos);
			var all = new List<Object>(gos);
			foreach (GameObject g in gos) all.AddRange(g.components);
			if (gos.Count == 0) all.Add(o);
			foreach (Object x in all) x.dying = true;
			foreach (Object x in all)
			{
				if (x is MonoBehaviour b) { b.StopAllCoroutines(); if (b.live) { b.live = false; Call(b, "OnDisable", null, 0); } }
				else if (x is ScriptableObject) Call(x, "OnDisable", null, 0);
			}
			foreach (Object x in all) if (x is MonoBehaviour b ? b.awoken : x is ScriptableObject) Call(x, "OnDestroy", null, 0);
			if (o is Component c) c.go.components.Remove(c);
			if (gos.Count > 0) { Transform t = gos[0].transform; t.parentT?.children.Remove(t); t.parentT = null; }
			foreach (Object x in all) x.dead = true;
		}

		// coroutines: the first step runs at once; then each resumes in its phase of the frame
		internal static Coroutine Run(MonoBehaviour b, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (b.dead || !b.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + b.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = b, root = routine, method = method };
			c.stack.Push(routine);
			(b.routines ?? (b.routines = new List<Coroutine>())).Add(c);
			running.Add(c);
			Step(c);
			return c;
		}

		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				IEnumerator e = c.stack.Peek();
				bool more;
				try { more = e.MoveNext(); }
				catch (Exception x) { Debug.LogException(x); c.Stop(); return; }
				if (c.done) return;
				if (!more)
				{
					c.stack.Pop();
					if (c.stack.Count > 0) continue;
					// finished: whoever waits on it goes on at once
					c.Stop();
					foreach (Coroutine waiter in running.ToArray()) if (!waiter.done && waiter.wait == c) Step(waiter);
					return;
				}
				object y = e.Current;
				if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
				if (y is Coroutine k && k.done) continue;
				c.wait = y;
				c.frame = Time.frameCount;
				c.fixedStep = fixedSteps;
				if (y is WaitForSeconds w) c.until = Time.now + w.seconds;
				return;
			}
		}

		static void Resume(int phase)
		{
			for (int i = 0; i < running.Count; i++)
			{
				Coroutine c = running[i];
				if (!c.done && Ready(c, phase)) Step(c);
			}
		}

		static bool Ready(Coroutine c, int phase)
		{
			if (c.wait is WaitForEndOfFrame) return phase == EndPhase;
			if (c.wait is WaitForFixedUpdate) return phase == FixedPhase && fixedSteps > c.fixedStep;
			if (phase != UpdatePhase) return false;
			if (c.wait is Coroutine k) return k.done;
			return c.frame < Time.frameCount && (!(c.wait is WaitForSeconds) || Time.now >= c.until);
		}
	}
}
