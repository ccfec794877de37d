// Stand-in for the Unity engine (UnityEngine): the 2D joints the game uses and their settings. Not Unity's code; written from the game's calls.
// Joints hold their values. A joint whose breakForce or breakTorque is set to 0 or less breaks at the next fixed step, as under load in Unity:
// OnJointBreak2D(joint) is sent to its GameObject, then the joint is destroyed.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable] public struct JointAngleLimits2D { public float min, max; }
	[Serializable] public struct JointTranslationLimits2D { public float min, max; }
	[Serializable] public struct JointMotor2D { public float motorSpeed, maxMotorTorque; }

	public class Joint2D : Behaviour
	{
		[SerializeField] Rigidbody2D m_ConnectedBody;
		[SerializeField] bool m_EnableCollision;
		[SerializeField] float m_BreakForce = float.PositiveInfinity, m_BreakTorque = float.PositiveInfinity;

		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
		public Rigidbody2D connectedBody { get { return m_ConnectedBody; } set { m_ConnectedBody = value; } }
		public bool enableCollision { get { return m_EnableCollision; } set { m_EnableCollision = value; } }
		public float breakForce { get { return m_BreakForce; } set { m_BreakForce = value; JointBreaker.Check(this); } }
		public float breakTorque { get { return m_BreakTorque; } set { m_BreakTorque = value; JointBreaker.Check(this); } }
		public Vector2 reactionForce { get { return Vector2.zero; } }
		public float reactionTorque { get { return 0f; } }
		internal bool Breaks { get { return m_BreakForce <= 0f || m_BreakTorque <= 0f; } }

		protected float Rotation(Rigidbody2D body) { return body != null ? body.rotation : 0f; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		[SerializeField] Vector2 m_Anchor, m_ConnectedAnchor;
		[SerializeField] bool m_AutoConfigureConnectedAnchor = true;

		public Vector2 anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public bool autoConfigureConnectedAnchor { get { return m_AutoConfigureConnectedAnchor; } set { m_AutoConfigureConnectedAnchor = value; } }

		// auto: the anchor's world point, in the connected body's space (or the world's)
		public Vector2 connectedAnchor
		{
			get
			{
				if (!m_AutoConfigureConnectedAnchor) return m_ConnectedAnchor;
				Vector3 w = transform.TransformPoint(m_Anchor);
				return connectedBody != null ? connectedBody.transform.InverseTransformPoint(w) : w;
			}
			set { m_ConnectedAnchor = value; }
		}
	}

	public class HingeJoint2D : AnchoredJoint2D
	{
		[SerializeField] bool m_UseMotor, m_UseLimits;
		[SerializeField] JointMotor2D m_Motor = new JointMotor2D { maxMotorTorque = 10000f };
		[SerializeField] JointAngleLimits2D m_Limits = new JointAngleLimits2D { max = 359f };

		public bool useMotor { get { return m_UseMotor; } set { m_UseMotor = value; } }
		public bool useLimits { get { return m_UseLimits; } set { m_UseLimits = value; } }
		public JointMotor2D motor { get { return m_Motor; } set { m_Motor = value; } }
		public JointAngleLimits2D limits { get { return m_Limits; } set { m_Limits = value; } }
		// this body's rotation relative to the connected body, in degrees
		public float jointAngle { get { return Mathf.DeltaAngle(Rotation(connectedBody), Rotation(attachedRigidbody)); } }
		public float jointSpeed
		{
			get
			{
				Rigidbody2D a = attachedRigidbody, b = connectedBody;
				return (a != null ? a.angularVelocity : 0f) - (b != null ? b.angularVelocity : 0f);
			}
		}
	}

	public class DistanceJoint2D : AnchoredJoint2D
	{
		[SerializeField] float m_Distance = 1f;
		[SerializeField] bool m_MaxDistanceOnly;
		public float distance { get { return m_Distance; } set { m_Distance = Math.Max(value, 0.005f); } }
		public bool maxDistanceOnly { get { return m_MaxDistanceOnly; } set { m_MaxDistanceOnly = value; } }
	}

	public class SliderJoint2D : AnchoredJoint2D
	{
		[SerializeField] bool m_AutoConfigureAngle = true, m_UseLimits;
		[SerializeField] float m_Angle;
		[SerializeField] JointTranslationLimits2D m_Limits;

		public bool autoConfigureAngle { get { return m_AutoConfigureAngle; } set { m_AutoConfigureAngle = value; } }
		public float angle { get { return m_Angle; } set { m_Angle = value; } }
		public bool useLimits { get { return m_UseLimits; } set { m_UseLimits = value; } }
		public JointTranslationLimits2D limits { get { return m_Limits; } set { m_Limits = value; } }
	}

	// breaks the joints set to break, once a fixed step; lives on a hidden scene object made when first needed
	class JointBreaker : MonoBehaviour
	{
		static readonly List<Joint2D> pending = new List<Joint2D>();
		static JointBreaker instance;

		internal static void Check(Joint2D joint)
		{
			if (!joint.Breaks || pending.Contains(joint)) return;
			pending.Add(joint);
			if (instance == null)
			{
				GameObject go = new GameObject("Physics2D joint breaker");
				go.hideFlags = HideFlags.HideAndDontSave;
				DontDestroyOnLoad(go);
				instance = go.AddComponent<JointBreaker>();
			}
		}

		void FixedUpdate()
		{
			Joint2D[] due = pending.ToArray();
			pending.Clear();
			foreach (Joint2D j in due)
			{
				if (j == null || !j.Breaks) continue;
				if (!j.isActiveAndEnabled) { pending.Add(j); continue; }
				j.gameObject.SendMessage("OnJointBreak2D", j, SendMessageOptions.DontRequireReceiver);
				Destroy(j);
			}
		}
	}
}
