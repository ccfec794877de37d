// Stand-in for the Unity engine (UnityEngine): AnimationCurve and Keyframe (Hermite segments from the keys' tangents, clamped ends). Not Unity's code; written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		[SerializeField] float inSlope;
		[SerializeField] float outSlope;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; inSlope = inTangent; outSlope = outTangent; }

		public float inTangent { get { return inSlope; } set { inSlope = value; } }
		public float outTangent { get { return outSlope; } set { outSlope = value; } }
	}

	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Curve = new Keyframe[0];

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return (Keyframe[])Curve.Clone(); }
			set { m_Curve = value == null ? new Keyframe[0] : (Keyframe[])value.Clone(); Array.Sort(m_Curve, (a, b) => a.time.CompareTo(b.time)); }
		}

		Keyframe[] Curve { get { return m_Curve ?? (m_Curve = new Keyframe[0]); } }
		public int length { get { return Curve.Length; } }
		public Keyframe this[int index] { get { return Curve[index]; } }

		public int AddKey(Keyframe key)
		{
			List<Keyframe> list = new List<Keyframe>(Curve);
			int i = 0;
			while (i < list.Count && list[i].time < key.time) i++;
			if (i < list.Count && list[i].time == key.time) return -1;
			list.Insert(i, key);
			m_Curve = list.ToArray();
			return i;
		}

		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i < 0 || m_Curve.Length < 2) return i;
			Keyframe p = m_Curve[Math.Max(i - 1, 0)], n = m_Curve[Math.Min(i + 1, m_Curve.Length - 1)];
			m_Curve[i].inTangent = m_Curve[i].outTangent = (n.value - p.value) / (n.time - p.time);
			return i;
		}

		public float Evaluate(float t)
		{
			Keyframe[] k = Curve;
			if (k.Length == 0) return 0f;
			if (t <= k[0].time) return k[0].value;
			if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
			int i = 1;
			while (k[i].time < t) i++;
			Keyframe a = k[i - 1], b = k[i];
			float dt = b.time - a.time;
			if (dt <= 0f || float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
			float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * a.outTangent * dt + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * b.inTangent * dt;
		}
	}
}
