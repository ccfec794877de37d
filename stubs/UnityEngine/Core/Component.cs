// Stand-in for the Unity engine (UnityEngine): Component, Behaviour and MonoBehaviour (coroutines, Invoke). Not Unity's code; written from the game's calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go?.name; } set { if (go is object) go.name = value; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public bool CompareTag(string tag) { return go.tag == tag; }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
		public void GetComponentsInChildren<T>(List<T> results) { go.GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { go.GetComponentsInChildren(includeInactive, results); }
		public T GetComponentInParent<T>() { return go.GetComponentInParent<T>(); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.SendMessage(methodName, value, options); }
		public void SendMessage(string methodName, SendMessageOptions options) { go.SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { go.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component
	{
		internal bool on = true;

		public bool enabled
		{
			get { return on; }
			set { if (on == value) return; on = value; if (this is MonoBehaviour b && go is object && go.activeInHierarchy) EngineHost.Sync(b); }
		}
		public bool isActiveAndEnabled { get { return on && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		// awoken: Awake ran; live: OnEnable ran and OnDisable not since; started: Start ran
		internal bool awoken, live, started;
		internal List<Coroutine> routines;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.Run(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return EngineHost.Run(this, EngineHost.Call(this, methodName, null, 0) as IEnumerator, methodName); }
		public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
		public void StopCoroutine(IEnumerator routine) { Stop(c => c.root == routine); }
		public void StopCoroutine(string methodName) { Stop(c => c.method == methodName); }
		public void StopAllCoroutines() { Stop(c => true); }
		void Stop(Func<Coroutine, bool> which) { if (routines != null) foreach (Coroutine c in routines.ToArray()) if (which(c)) c.Stop(); }

		// timers run on scaled time, after the Update coroutines; a repeat rate of 0 means once
		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate) { EngineHost.timers.Add(new EngineHost.Timer { b = this, name = methodName, due = Time.now + time, rate = repeatRate }); }
		public void CancelInvoke() { CancelInvoke(null); }
		public void CancelInvoke(string methodName) { foreach (EngineHost.Timer t in Timers(methodName)) t.dead = true; }
		public bool IsInvoking() { return Timers(null).Any(); }
		public bool IsInvoking(string methodName) { return Timers(methodName).Any(); }
		IEnumerable<EngineHost.Timer> Timers(string n) { return EngineHost.timers.Where(t => !t.dead && ReferenceEquals(t.b, this) && (n == null || t.name == n)).ToList(); }

		public static void print(object message) { Debug.Log(message); }
	}
}
