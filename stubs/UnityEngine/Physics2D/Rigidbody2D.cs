// Stand-in for the Unity engine (UnityEngine): Rigidbody2D. Not Unity's code; written from the game's calls. Nothing is simulated: the body keeps its values, forces change its velocity at once.
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }

	public class Rigidbody2D : Component
	{
		[SerializeField] RigidbodyType2D m_BodyType;
		[SerializeField] bool m_Simulated = true, m_UseAutoMass;
		[SerializeField] float m_Mass = 1f, m_Inertia, m_GravityScale = 1f, m_Drag, m_AngularDrag = 0.05f;
		[SerializeField] Vector2 m_CenterOfMass;
		Vector2 m_Velocity;
		float m_AngularVelocity;
		bool m_Sleeping;

		bool Moves { get { return m_BodyType != RigidbodyType2D.Static; } }
		public Vector2 velocity { get { return m_Velocity; } set { if (Moves) { m_Velocity = value; m_Sleeping = false; } } }
		public float angularVelocity { get { return m_AngularVelocity; } set { if (Moves) { m_AngularVelocity = value; m_Sleeping = false; } } }
		public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; if (!Moves) { m_Velocity = Vector2.zero; m_AngularVelocity = 0f; } } }
		public bool isKinematic { get { return m_BodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }
		public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }
		public float drag { get { return m_Drag; } set { m_Drag = value; } }
		public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
		public float mass { get { return m_Mass; } set { if (!m_UseAutoMass) m_Mass = Math.Max(value, 0.0001f); } }
		public Vector2 centerOfMass { get { return m_CenterOfMass; } set { m_CenterOfMass = value; } }
		public Vector2 worldCenterOfMass { get { return transform.TransformPoint(m_CenterOfMass); } }

		// auto mass: the attached colliders' area times their density
		public bool useAutoMass
		{
			get { return m_UseAutoMass; }
			set
			{
				m_UseAutoMass = value;
				float m = 0f;
				if (value) foreach (Collider2D c in Colliders()) m += c.Area * c.density;
				if (m > 0f) m_Mass = m;
			}
		}

		// unless set, the inertia of a disc with the attached colliders' area
		public float inertia
		{
			get
			{
				if (m_Inertia > 0f) return m_Inertia;
				float a = 0f;
				foreach (Collider2D c in Colliders()) a += c.Area;
				return m_Mass * (a > 0f ? a : 1f) / (2f * Mathf.PI);
			}
			set { m_Inertia = value; }
		}

		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
		public float rotation { get { return transform.eulerAngles.z; } set { transform.rotation = Quaternion.Euler(0f, 0f, value); } }
		public void MovePosition(Vector2 p) { position = p; }
		public void MoveRotation(float angle) { rotation = angle; }

		bool Dynamic { get { return m_BodyType == RigidbodyType2D.Dynamic && m_Simulated; } }
		static float Step(ForceMode2D mode) { return mode == ForceMode2D.Force ? Time.fixedDeltaTime : 1f; }

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
		{
			if (Dynamic) velocity = m_Velocity + force * (Step(mode) / m_Mass);
		}

		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
		{
			if (Dynamic) angularVelocity = m_AngularVelocity + torque * Step(mode) / inertia * Mathf.Rad2Deg;
		}

		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force)
		{
			Vector2 r = position - worldCenterOfMass;
			AddForce(force, mode);
			AddTorque(r.x * force.y - r.y * force.x, mode);
		}

		public void Sleep() { m_Sleeping = true; }
		public void WakeUp() { m_Sleeping = false; }
		public bool IsSleeping() { return m_Sleeping; }
		public bool IsAwake() { return !m_Sleeping; }

		public bool IsTouchingLayers(int layerMask = Physics2D.AllLayers)
		{
			foreach (Collider2D c in Colliders()) if (c.IsTouchingLayers(layerMask)) return true;
			return false;
		}

		internal System.Collections.Generic.List<Collider2D> Colliders()
		{
			var list = new System.Collections.Generic.List<Collider2D>();
			foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
				if (c.enabled && c.attachedRigidbody == this) list.Add(c);
			return list;
		}
	}
}
