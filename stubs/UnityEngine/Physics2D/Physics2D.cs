// Stand-in for the Unity engine (UnityEngine): the Physics2D queries, RaycastHit2D, ContactFilter2D, Collision2D and ContactPoint2D. Not Unity's code; written from the game's calls.
// Queries answer from the active colliders' world shapes (see Collider2D.cs); nothing is simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics2D
	{
		public const int AllLayers = -1;
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector2 gravity = new Vector2(0f, -9.81f);
		public static bool queriesHitTriggers = true;
		public static bool queriesStartInColliders = true;
		static readonly HashSet<long> ignoredPairs = new HashSet<long>();
		static readonly int[] ignoredLayers = new int[32];

		static long Pair(Collider2D a, Collider2D b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
		}

		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore = true)
		{
			if (ignore) ignoredPairs.Add(Pair(collider1, collider2)); else ignoredPairs.Remove(Pair(collider1, collider2));
		}
		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) { return ignoredPairs.Contains(Pair(collider1, collider2)); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			if (ignore) { ignoredLayers[layer1] |= 1 << layer2; ignoredLayers[layer2] |= 1 << layer1; }
			else { ignoredLayers[layer1] &= ~(1 << layer2); ignoredLayers[layer2] &= ~(1 << layer1); }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (ignoredLayers[layer1] & (1 << layer2)) != 0; }

		// two colliders make contact unless they share a body or their pair or layers are ignored
		internal static bool CanContact(Collider2D a, Collider2D b)
		{
			Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
			return (ra == null || ra != rb) && !GetIgnoreCollision(a, b) && !GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer);
		}

		internal static List<Collider2D> Colliders(int layerMask, bool triggers)
		{
			var list = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
				if (c.Live && (layerMask & (1 << c.gameObject.layer)) != 0 && (triggers || !c.isTrigger)) list.Add(c);
			return list;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			foreach (Collider2D c in Colliders(layerMask, queriesHitTriggers)) if (c.Gap(point, 0f) <= 0f) return c;
			return null;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			Collider2D[] all = OverlapCircleAll(point, radius, layerMask);
			return all.Length > 0 ? all[0] : null;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
		{
			return Colliders(layerMask, queriesHitTriggers).FindAll(c => c.Gap(point, radius) <= 0f).ToArray();
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			return Fill(OverlapCircleAll(point, radius, layerMask), results);
		}

		static int Fill<T>(T[] found, T[] results)
		{
			int n = Math.Min(found.Length, results.Length);
			Array.Copy(found, results, n);
			return n;
		}

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
			return all.Length > 0 ? all[0] : new RaycastHit2D();
		}

		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Fill(RaycastAll(origin, direction, distance, layerMask), results);
		}

		// hits sorted by distance; a circle is hit on its circle, other shapes on their box
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			var hits = new List<RaycastHit2D>();
			Vector2 d = direction.normalized;
			foreach (Collider2D c in Colliders(layerMask, queriesHitTriggers))
			{
				Vector2 a, b; float r, t; Vector2 n;
				c.Shape(out a, out b, out r);
				if (c.Gap(origin, 0f) <= 0f) { if (!queriesStartInColliders) continue; t = 0f; n = -d; }
				else if (!(r > 0f ? RayCircle(origin, d, a, r, out t, out n) : RayBox(origin, d, a, b, out t, out n)) || t > distance) continue;
				RaycastHit2D h = new RaycastHit2D();
				h.collider = c; h.distance = t; h.point = origin + d * t; h.normal = n;
				h.fraction = float.IsInfinity(distance) ? 0f : distance > 0f ? t / distance : 0f;
				hits.Add(h);
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t, out Vector2 n)
		{
			Vector2 m = o - c;
			float b = Vector2.Dot(m, d), q = b * b - (m.sqrMagnitude - r * r);
			t = q < 0f ? -1f : -b - (float)Math.Sqrt(q);
			n = (o + d * t - c).normalized;
			return t >= 0f;
		}

		static bool RayBox(Vector2 o, Vector2 d, Vector2 min, Vector2 max, out float t, out Vector2 n)
		{
			float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
			n = Vector2.zero;
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < min[i] || o[i] > max[i]) { t = -1f; return false; } continue; }
				float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
				if (Math.Min(a, b) > t0) { t0 = Math.Min(a, b); n = Vector2.zero; n[i] = d[i] > 0f ? -1f : 1f; }
				t1 = Math.Min(t1, Math.Max(a, b));
			}
			t = t0;
			return t0 <= t1 && t0 >= 0f;
		}
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
		public float distance, fraction;
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public struct ContactFilter2D
	{
		public bool useTriggers, useLayerMask;
		public LayerMask layerMask;
		public ContactFilter2D NoFilter() { useTriggers = true; useLayerMask = false; layerMask = Physics2D.AllLayers; return this; }
		public void SetLayerMask(LayerMask mask) { layerMask = mask; useLayerMask = true; }
	}

	public struct ContactPoint2D
	{
		public ContactPoint2D(Vector2 point, Vector2 normal, float separation, Collider2D collider, Collider2D otherCollider)
		{
			this.point = point; this.normal = normal; this.separation = separation; this.collider = collider; this.otherCollider = otherCollider;
		}
		public Vector2 point { get; }
		public Vector2 normal { get; }
		public float separation { get; }
		public Collider2D collider { get; }
		public Collider2D otherCollider { get; }
		public Rigidbody2D rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		public Rigidbody2D otherRigidbody { get { return otherCollider != null ? otherCollider.attachedRigidbody : null; } }
	}

	// Built by the start when it delivers OnCollision*2D to otherCollider's object: collider is the incoming one (Unity's naming).
	public class Collision2D
	{
		public Collision2D(Collider2D collider, Collider2D otherCollider, Vector2 relativeVelocity, ContactPoint2D[] contacts)
		{
			this.collider = collider; this.otherCollider = otherCollider; this.relativeVelocity = relativeVelocity; this.contacts = contacts ?? new ContactPoint2D[0];
		}

		// works the contact and relative velocity out from the two colliders as they stand
		public Collision2D(Collider2D collider, Collider2D otherCollider) : this(collider, otherCollider, Velocity(collider) - Velocity(otherCollider), null)
		{
			Vector2 self = otherCollider.Center, onIn = collider.ClosestPoint(self), onSelf = otherCollider.ClosestPoint(onIn);
			Vector2 n = (self - onIn).normalized;
			if (n == Vector2.zero) n = (self - collider.Center).normalized;
			if (n == Vector2.zero) n = Vector2.up;
			contacts = new[] { new ContactPoint2D((onIn + onSelf) * 0.5f, n, collider.Gap(otherCollider), collider, otherCollider) };
		}

		static Vector2 Velocity(Collider2D c) { Rigidbody2D r = c.attachedRigidbody; return r != null ? r.velocity : Vector2.zero; }

		public Collider2D collider { get; }
		public Collider2D otherCollider { get; }
		public Rigidbody2D rigidbody { get { return collider.attachedRigidbody; } }
		public Rigidbody2D otherRigidbody { get { return otherCollider.attachedRigidbody; } }
		public GameObject gameObject { get { return rigidbody != null ? rigidbody.gameObject : collider.gameObject; } }
		public Transform transform { get { return gameObject.transform; } }
		public Vector2 relativeVelocity { get; }
		public ContactPoint2D[] contacts { get; private set; }
		public int contactCount { get { return contacts.Length; } }
		public bool enabled { get { return true; } }
		public int GetContacts(ContactPoint2D[] contacts) { int n = Math.Min(contacts.Length, this.contacts.Length); Array.Copy(this.contacts, contacts, n); return n; }
	}
}
