// Stand-in for the Unity engine (UnityEngine, UnityEngine.Rendering): Renderer and its kinds, SortingLayer and SortingGroup. Not Unity's code; written from the game's calls. Nothing is drawn; the values are kept.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		[SerializeField] int m_SortingLayerID, m_SortingOrder;
		bool m_Instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set { sharedMaterials = new[] { value }; }
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
		}

		// as in Unity, reading material(s) gives this renderer its own copies of the shared ones (a new one when there is none)
		public Material[] materials
		{
			get
			{
				if (!m_Instanced)
				{
					if (m_Materials.Length == 0) m_Materials = new Material[1];
					for (int i = 0; i < m_Materials.Length; i++)
					{
						Material m = m_Materials[i] != null ? new Material(m_Materials[i]) : new Material((Shader)null);
						m.name = (m_Materials[i] != null ? m_Materials[i].name : "Default-Material") + " (Instance)";
						m_Materials[i] = m;
					}
					m_Instanced = true;
				}
				return (Material[])m_Materials.Clone();
			}
			set { sharedMaterials = value; m_Instanced = true; }
		}
		public Material material { get { return materials[0]; } set { materials = new[] { value }; } }

		public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
		public string sortingLayerName { get { return SortingLayer.IDToName(m_SortingLayerID); } set { m_SortingLayerID = SortingLayer.NameToID(value); } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
	}

	public class MeshRenderer : Renderer { }
	public class ParticleSystemRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		[SerializeField] float m_Time = 5f, m_StartWidth = 1f, m_EndWidth = 1f, m_WidthMultiplier = 1f;
		[SerializeField] bool m_Emitting = true;
		public float time { get { return m_Time; } set { m_Time = value; } }
		public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
		public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
		public float widthMultiplier { get { return m_WidthMultiplier; } set { m_WidthMultiplier = value; } }
		public bool emitting { get { return m_Emitting; } set { m_Emitting = value; } }
		public void Clear() { }
	}

	// the project's sorting layers, back to front; a layer's id is its value here
	public struct SortingLayer
	{
		static readonly string[] names = { "Default", "GUI_FX_Under", "GUI_Elements", "GUI_Popup_Elements", "Overlayer" };

		public int id { get; private set; }
		public string name { get { return IDToName(id); } }
		public int value { get { return id; } }
		public static SortingLayer[] layers
		{
			get { SortingLayer[] l = new SortingLayer[names.Length]; for (int i = 0; i < l.Length; i++) l[i].id = i; return l; }
		}

		public static int NameToID(string name) { return Math.Max(Array.IndexOf(names, name), 0); }
		public static string IDToName(int id) { return id >= 0 && id < names.Length ? names[id] : "<unknown layer>"; }
		public static int GetLayerValueFromName(string name) { return NameToID(name); }
		public static int GetLayerValueFromID(int id) { return id >= 0 && id < names.Length ? id : 0; }
	}
}

namespace UnityEngine.Rendering
{
	public class SortingGroup : Behaviour
	{
		[SerializeField] int m_SortingLayerID, m_SortingOrder;
		public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
		public string sortingLayerName { get { return SortingLayer.IDToName(m_SortingLayerID); } set { m_SortingLayerID = SortingLayer.NameToID(value); } }
		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
	}
}
