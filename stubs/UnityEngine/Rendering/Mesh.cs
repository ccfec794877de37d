// Stand-in for the Unity engine (UnityEngine): Mesh, MeshFilter, Material, Shader, Texture and Texture2D. Not Unity's code; written from the game's calls. They keep their data; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		Vector2[] m_Uv = new Vector2[0];
		Color[] m_Colors = new Color[0];
		List<int[]> m_Triangles = new List<int[]> { new int[0] };

		static T[] Copy<T>(T[] a) { return a != null ? (T[])a.Clone() : new T[0]; }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }
		public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public Color32[] colors32
		{
			get { return Array.ConvertAll(m_Colors, c => (Color32)c); }
			set { m_Colors = Array.ConvertAll(Copy(value), c => (Color)c); }
		}
		public Bounds bounds { get; set; }

		public int subMeshCount
		{
			get { return m_Triangles.Count; }
			set { while (m_Triangles.Count > Math.Max(value, 1)) m_Triangles.RemoveAt(m_Triangles.Count - 1); while (m_Triangles.Count < value) m_Triangles.Add(new int[0]); }
		}
		public int[] triangles
		{
			get { var all = new List<int>(); foreach (int[] t in m_Triangles) all.AddRange(t); return all.ToArray(); }
			set { m_Triangles = new List<int[]> { Copy(value) }; }
		}
		public int[] GetTriangles(int submesh) { return Copy(m_Triangles[submesh]); }
		public void SetTriangles(int[] triangles, int submesh)
		{
			if (submesh >= m_Triangles.Count) subMeshCount = submesh + 1;
			m_Triangles[submesh] = Copy(triangles);
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0]; m_Uv = new Vector2[0]; m_Colors = new Color[0];
			m_Triangles = new List<int[]> { new int[0] };
			bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			bounds = b;
		}

		public void MarkDynamic() { }
	}

	public class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
	}

	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

		public int renderQueue { get; set; } = 2000;

		// any shader name exists
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s) || s == null) { s = new Shader(); s.name = name; shaders[name] = s; }
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!ids.TryGetValue(name, out id)) ids[name] = id = ids.Count + 1;
			return id;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> values = new Dictionary<string, object>();
		int m_RenderQueue = -1;

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; m_RenderQueue = source.m_RenderQueue; name = source.name;
			foreach (var kv in source.values) values[kv.Key] = kv.Value;
		}

		public Shader shader { get; set; }
		public int renderQueue { get { return m_RenderQueue >= 0 ? m_RenderQueue : shader != null ? shader.renderQueue : 2000; } set { m_RenderQueue = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string name, T fallback) { object v; return values.TryGetValue(name, out v) && v is T ? (T)v : fallback; }
		public bool HasProperty(string name) { return values.ContainsKey(name); }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return Get(name, Color.white); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return Get(name, 0f); }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name, null); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}
}
