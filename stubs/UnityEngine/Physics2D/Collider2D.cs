// Stand-in for the Unity engine (UnityEngine): Collider2D and the Box, Circle and Polygon colliders. Not Unity's code; written from the game's calls.
// Each shape is seen in world space as an axis-aligned box (min..max) grown by a radius: a circle is a point with a radius,
// a box or a polygon is the box around its transformed corners. Contacts and overlaps are answered from these shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct ColliderDistance2D
	{
		public float distance;
		public bool isOverlapped { get { return distance < 0f; } }
		public bool isValid;
	}

	public class Collider2D : Behaviour
	{
		internal const float ContactGap = 0.01f;
		[SerializeField] bool m_IsTrigger;
		[SerializeField] Vector2 m_Offset;
		[SerializeField] float m_Density = 1f;

		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
		public float density { get { return m_Density; } set { m_Density = value; } }
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		public Bounds bounds
		{
			get
			{
				Vector2 a, b; float r;
				Shape(out a, out b, out r);
				Vector2 c = (a + b) * 0.5f;
				return new Bounds(new Vector3(c.x, c.y, transform.position.z), new Vector3(b.x - a.x + 2f * r, b.y - a.y + 2f * r, 0f));
			}
		}

		// world shape; the base class is the box around the given local points
		internal virtual void Shape(out Vector2 min, out Vector2 max, out float radius)
		{
			min = max = transform.TransformPoint(m_Offset);
			radius = 0f;
		}
		internal virtual float Area { get { return 0f; } }
		internal float ScaleXY { get { Vector3 s = transform.lossyScale; return Math.Abs(s.x * s.y); } }

		protected void BoxAround(IEnumerable<Vector2> local, out Vector2 min, out Vector2 max)
		{
			min = new Vector2(float.MaxValue, float.MaxValue); max = -min;
			foreach (Vector2 p in local)
			{
				Vector2 w = transform.TransformPoint(p + m_Offset);
				min = new Vector2(Math.Min(min.x, w.x), Math.Min(min.y, w.y));
				max = new Vector2(Math.Max(max.x, w.x), Math.Max(max.y, w.y));
			}
			if (min.x > max.x) min = max = transform.TransformPoint(m_Offset);
		}

		internal Vector2 Center { get { Vector2 a, b; float r; Shape(out a, out b, out r); return (a + b) * 0.5f; } }

		// signed distance between two shapes (negative when they overlap)
		internal static float Gap(Vector2 a0, Vector2 a1, float ar, Vector2 b0, Vector2 b1, float br)
		{
			float dx = Math.Max(a0.x - b1.x, b0.x - a1.x), dy = Math.Max(a0.y - b1.y, b0.y - a1.y);
			float d = dx > 0f || dy > 0f ? (float)Math.Sqrt(Math.Max(dx, 0f) * Math.Max(dx, 0f) + Math.Max(dy, 0f) * Math.Max(dy, 0f)) : Math.Max(dx, dy);
			return d - ar - br;
		}

		internal float Gap(Collider2D o)
		{
			Vector2 a0, a1, b0, b1; float ar, br;
			Shape(out a0, out a1, out ar); o.Shape(out b0, out b1, out br);
			return Gap(a0, a1, ar, b0, b1, br);
		}

		internal float Gap(Vector2 p, float radius)
		{
			Vector2 a0, a1; float ar;
			Shape(out a0, out a1, out ar);
			return Gap(a0, a1, ar, p, p, radius);
		}

		internal Vector2 ClosestPoint(Vector2 p)
		{
			Vector2 a, b; float r;
			Shape(out a, out b, out r);
			Vector2 q = new Vector2(Mathf.Clamp(p.x, a.x, b.x), Mathf.Clamp(p.y, a.y, b.y));
			return q + (p - q).normalized * r;
		}

		internal bool Live { get { return this != null && isActiveAndEnabled; } }

		public bool OverlapPoint(Vector2 point) { return Live && Gap(point, 0f) <= 0f; }

		public bool IsTouching(Collider2D other)
		{
			return other != null && other != this && Live && other.Live && Physics2D.CanContact(this, other) && Gap(other) <= ContactGap;
		}

		public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
		{
			foreach (Collider2D c in Physics2D.Colliders(layerMask, true)) if (IsTouching(c)) return true;
			return false;
		}

		public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
		{
			int n = 0;
			if (!Live) return 0;
			foreach (Collider2D c in Physics2D.Colliders(contactFilter.useLayerMask ? (int)contactFilter.layerMask : Physics2D.AllLayers, contactFilter.useTriggers))
				if (n < results.Length && c != this && Gap(c) <= 0f) results[n++] = c;
			return n;
		}

		public ColliderDistance2D Distance(Collider2D collider)
		{
			ColliderDistance2D d = new ColliderDistance2D();
			d.isValid = collider != null && Live && collider.Live;
			d.distance = d.isValid ? Gap(collider) : 0f;
			return d;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override void Shape(out Vector2 min, out Vector2 max, out float radius)
		{
			Vector2 h = m_Size * 0.5f;
			BoxAround(new[] { -h, h, new Vector2(h.x, -h.y), new Vector2(-h.x, h.y) }, out min, out max);
			radius = 0f;
		}
		internal override float Area { get { return Math.Abs(m_Size.x * m_Size.y) * ScaleXY; } }
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		float WorldRadius { get { Vector3 s = transform.lossyScale; return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

		internal override void Shape(out Vector2 min, out Vector2 max, out float radius)
		{
			min = max = transform.TransformPoint(offset);
			radius = WorldRadius;
		}
		internal override float Area { get { return Mathf.PI * WorldRadius * WorldRadius; } }
	}

	public class PolygonCollider2D : Collider2D
	{
		[SerializeField] Vector2[][] m_Paths = { Pentagon() };

		static Vector2[] Pentagon()
		{
			Vector2[] p = new Vector2[5];
			for (int i = 0; i < 5; i++) p[i] = new Vector2(Mathf.Cos((90f + 72f * i) * Mathf.Deg2Rad), Mathf.Sin((90f + 72f * i) * Mathf.Deg2Rad)) * 0.5f;
			return p;
		}

		public int pathCount
		{
			get { return m_Paths.Length; }
			set { Vector2[][] p = new Vector2[Math.Max(value, 0)][]; for (int i = 0; i < p.Length; i++) p[i] = i < m_Paths.Length ? m_Paths[i] : new Vector2[0]; m_Paths = p; }
		}
		public Vector2[] points { get { return pathCount > 0 ? GetPath(0) : new Vector2[0]; } set { m_Paths = new[] { (Vector2[])value.Clone() }; } }
		public Vector2[] GetPath(int index) { return (Vector2[])m_Paths[index].Clone(); }
		public void SetPath(int index, Vector2[] points)
		{
			if (index >= pathCount) pathCount = index + 1;
			m_Paths[index] = (Vector2[])points.Clone();
		}

		IEnumerable<Vector2> All() { foreach (Vector2[] p in m_Paths) foreach (Vector2 v in p) yield return v; }

		internal override void Shape(out Vector2 min, out Vector2 max, out float radius)
		{
			BoxAround(All(), out min, out max);
			radius = 0f;
		}

		internal override float Area
		{
			get
			{
				float a = 0f;
				foreach (Vector2[] p in m_Paths)
					for (int i = 0; i < p.Length; i++) { Vector2 u = p[i], v = p[(i + 1) % p.Length]; a += u.x * v.y - v.x * u.y; }
				return Math.Abs(a) * 0.5f * ScaleXY;
			}
		}
	}
}
