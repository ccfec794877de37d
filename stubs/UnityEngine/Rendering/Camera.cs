// Stand-in for the Unity engine (UnityEngine): Camera (keeps its settings; real projection maths), Ray, Plane and GeometryUtility. Not Unity's code; written from the game's calls.
using System;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		[SerializeField] bool m_Orthographic = true;
		[SerializeField] float m_OrthographicSize = 5f, m_FieldOfView = 60f, m_Depth, m_Near = 0.3f, m_Far = 1000f;
		[SerializeField] Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] CameraClearFlags m_ClearFlags = CameraClearFlags.SolidColor;
		[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);
		float m_Aspect = -1f;
		Matrix4x4? m_Projection;

		// the first enabled camera tagged MainCamera
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float fieldOfView { get { return m_FieldOfView; } set { m_FieldOfView = value; } }
		public float nearClipPlane { get { return m_Near; } set { m_Near = value; } }
		public float farClipPlane { get { return m_Far; } set { m_Far = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public Color backgroundColor { get { return m_BackgroundColor; } set { m_BackgroundColor = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public CameraClearFlags clearFlags { get { return m_ClearFlags; } set { m_ClearFlags = value; } }
		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		public Rect pixelRect { get { return new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height); } }
		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : pixelRect.height > 0f ? pixelRect.width / pixelRect.height : 1f; } set { m_Aspect = value; } }
		public void ResetAspect() { m_Aspect = -1f; }

		// camera space looks down -z, as in Unity
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				for (int c = 0; c < 4; c++) m[2, c] = -m[2, c];
				return m;
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_Projection.HasValue) return m_Projection.Value;
				Matrix4x4 p = new Matrix4x4();
				float n = m_Near, f = m_Far;
				if (m_Orthographic)
				{
					p.m00 = 1f / (m_OrthographicSize * aspect); p.m11 = 1f / m_OrthographicSize;
					p.m22 = -2f / (f - n); p.m23 = -(f + n) / (f - n); p.m33 = 1f;
				}
				else
				{
					float t = 1f / (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
					p.m00 = t / aspect; p.m11 = t;
					p.m22 = -(f + n) / (f - n); p.m23 = -2f * f * n / (f - n); p.m32 = -1f;
				}
				return p;
			}
			set { m_Projection = value; }
		}
		public void ResetProjectionMatrix() { m_Projection = null; }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint(position), ndc = projectionMatrix.MultiplyPoint(c);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 p = projectionMatrix;
			Vector3 ndc = new Vector3(position.x * 2f - 1f, position.y * 2f - 1f, p.MultiplyPoint(new Vector3(0f, 0f, -position.z)).z);
			return (p * worldToCameraMatrix).inverse.MultiplyPoint(ndc);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect r = pixelRect;
			return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return ViewportToWorldPoint(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 a = ScreenToWorldPoint(new Vector3(position.x, position.y, m_Near)), b = ScreenToWorldPoint(new Vector3(position.x, position.y, m_Far));
			return new Ray(a, b - a);
		}
	}

	public struct Ray
	{
		Vector3 m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return origin + m_Direction * distance; }
	}

	public struct Plane
	{
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal.normalized; distance = -Vector3.Dot(normal, inPoint); }
		public Plane(Vector3 inNormal, float d) { normal = inNormal.normalized; distance = d; }
		public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(normal, point) + distance; }

		public bool Raycast(Ray ray, out float enter)
		{
			float v = Vector3.Dot(ray.direction, normal), d = -Vector3.Dot(ray.origin, normal) - distance;
			if (Math.Abs(v) < 1e-6f) { enter = 0f; return false; }
			enter = d / v;
			return enter > 0f;
		}
	}

	public static class GeometryUtility
	{
		// left, right, bottom, top, near, far; normals point inwards
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Matrix4x4 m = camera.projectionMatrix * camera.worldToCameraMatrix;
			Plane[] planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				float s = i % 2 == 0 ? 1f : -1f;
				int r = i / 2;
				Vector3 n = new Vector3(m[3, 0] + s * m[r, 0], m[3, 1] + s * m[r, 1], m[3, 2] + s * m[r, 2]);
				float len = n.magnitude, d = (m[3, 3] + s * m[r, 3]) / len;
				planes[i] = new Plane(n, d);
			}
			return planes;
		}
	}
}
