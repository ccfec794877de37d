// Stand-in for the Unity engine (UnityEngine): GameObject (components, activation, tags and layers, messages, Find). Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool self = true, asset;

		public Transform transform { get; }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			EngineHost.objects.Add(this);
			EngineHost.Attach(this, transform = new Transform());
			foreach (Type t in components) AddComponent(t);
		}

		public bool activeSelf { get { return self; } }
		// a prefab (asset) tree is never active in the hierarchy: it gets no messages and is not found
		public bool activeInHierarchy { get { return self && (transform.parentT is null ? !asset : transform.parentT.gameObject.activeInHierarchy); } }
		// active as far as GetComponent*(includeInactive: false) is concerned: prefab trees count too
		internal bool Chain() { return self && (transform.parentT is null || transform.parentT.gameObject.Chain()); }

		public void SetActive(bool value)
		{
			if (self == value) return;
			bool was = activeInHierarchy;
			self = value;
			EngineHost.Changed(this, was);
		}

		public bool CompareTag(string tag) { return this.tag == tag; }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			foreach (Type need in EngineHost.Required(componentType))
				if (GetComponent(need) == null) AddComponent(need);
			var c = (Component)Activator.CreateInstance(componentType, true);
			EngineHost.Attach(this, c);
			if (EngineHost.quiet == 0 && c is MonoBehaviour b && activeInHierarchy) EngineHost.Sync(b);
			return c;
		}

		public T GetComponent<T>() { foreach (Component c in components) if (c is T r) return r; return default(T); }
		public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>(bool includeInactive = false) { return Children<T>(includeInactive).FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return Children<T>(includeInactive).ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(Children<T>(includeInactive)); }
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t is object; t = t.parentT)
				if (t.gameObject.Chain())
					foreach (Component c in t.gameObject.components) if (c is T r) return r;
			return default(T);
		}

		List<T> Children<T>(bool all) { var list = new List<T>(); if (all || Chain()) Collect(all, list); return list; }
		internal void Collect<T>(bool all, List<T> list)
		{
			foreach (Component c in components) if (c is T r) list.Add(r);
			foreach (Transform t in transform.children) if (all || t.gameObject.self) t.gameObject.Collect(all, list);
		}
		internal void Tree(List<GameObject> list) { list.Add(this); foreach (Transform t in transform.children) t.gameObject.Tree(list); }

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(this, methodName, value, options, false); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { EngineHost.Send(this, methodName, parameter, options, true); }

		public static GameObject Find(string name) { return EngineHost.objects.FirstOrDefault(g => !g.dead && g.name == name && g.activeInHierarchy); }
	}
}
