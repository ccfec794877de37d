// Stand-in for the Unity engine (UnityEngine): ParticleSystem with its main and emission modules. Not Unity's code; written from the game's calls.
// No particles exist (particleCount is 0). Play/Pause/Stop/Simulate keep the play state; playback time follows scaled game time;
// a system that does not loop stops by itself after startDelay + duration. playOnAwake starts it when first used in an active object.
using System;

namespace UnityEngine
{
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
	public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

	[RequireComponent(typeof(ParticleSystemRenderer))]
	public class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public float constantMin, constantMax;
			public MinMaxCurve(float constant) { constantMin = constantMax = constant; }
			public float constant { get { return constantMax; } set { constantMin = constantMax = value; } }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
			internal MinMaxCurve Times(float multiplier)
			{
				MinMaxCurve c = this;
				c.constantMin = constantMax != 0f ? constantMin * multiplier / constantMax : multiplier;
				c.constantMax = multiplier;
				return c;
			}
		}

		[Serializable]
		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
		}

		public struct MainModule
		{
			readonly ParticleSystem s;
			internal MainModule(ParticleSystem system) { s = system; }
			public float duration { get { return s.m_Duration; } set { s.m_Duration = value; } }
			public bool loop { get { return s.m_Loop; } set { s.m_Loop = value; } }
			public bool playOnAwake { get { return s.m_PlayOnAwake; } set { s.m_PlayOnAwake = value; } }
			public MinMaxCurve startDelay { get { return s.m_StartDelay; } set { s.m_StartDelay = value; } }
			public float startDelayMultiplier { get { return s.m_StartDelay.constantMax; } set { s.m_StartDelay = s.m_StartDelay.Times(value); } }
			public MinMaxCurve startLifetime { get { return s.m_StartLifetime; } set { s.m_StartLifetime = value; } }
			public float startLifetimeMultiplier { get { return s.m_StartLifetime.constantMax; } set { s.m_StartLifetime = s.m_StartLifetime.Times(value); } }
			public MinMaxCurve startSpeed { get { return s.m_StartSpeed; } set { s.m_StartSpeed = value; } }
			public float startSpeedMultiplier { get { return s.m_StartSpeed.constantMax; } set { s.m_StartSpeed = s.m_StartSpeed.Times(value); } }
			public MinMaxCurve startSize { get { return s.m_StartSize; } set { s.m_StartSize = value; } }
			public float startSizeMultiplier { get { return s.m_StartSize.constantMax; } set { s.m_StartSize = s.m_StartSize.Times(value); } }
			public MinMaxGradient startColor { get { return s.m_StartColor; } set { s.m_StartColor = value; } }
			public MinMaxCurve gravityModifier { get { return s.m_GravityModifier; } set { s.m_GravityModifier = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return s.m_SimulationSpace; } set { s.m_SimulationSpace = value; } }
			public Transform customSimulationSpace { get { return s.m_CustomSimulationSpace; } set { s.m_CustomSimulationSpace = value; } }
			public float simulationSpeed { get { return s.m_SimulationSpeed; } set { s.m_SimulationSpeed = value; } }
			public ParticleSystemScalingMode scalingMode { get { return s.m_ScalingMode; } set { s.m_ScalingMode = value; } }
			public int maxParticles { get { return s.m_MaxParticles; } set { s.m_MaxParticles = value; } }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem s;
			internal EmissionModule(ParticleSystem system) { s = system; }
			public bool enabled { get { return s.m_EmissionEnabled; } set { s.m_EmissionEnabled = value; } }
			public MinMaxCurve rateOverTime { get { return s.m_RateOverTime; } set { s.m_RateOverTime = value; } }
			public float rateOverTimeMultiplier { get { return s.m_RateOverTime.constantMax; } set { s.m_RateOverTime = s.m_RateOverTime.Times(value); } }
		}

		[SerializeField] float m_Duration = 5f, m_SimulationSpeed = 1f;
		[SerializeField] bool m_Loop = true, m_PlayOnAwake = true, m_EmissionEnabled = true;
		[SerializeField] MinMaxCurve m_StartDelay, m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_GravityModifier, m_RateOverTime = 10f;
		[SerializeField] MinMaxGradient m_StartColor = Color.white;
		[SerializeField] ParticleSystemSimulationSpace m_SimulationSpace;
		[SerializeField] Transform m_CustomSimulationSpace;
		[SerializeField] ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
		[SerializeField] int m_MaxParticles = 1000;

		const int Stopped = 0, Playing = 1, Paused = 2;
		int m_State;
		float m_Elapsed, m_Stamp;
		bool m_Awoken;

		public MainModule main { get { return new MainModule(this); } }
		public EmissionModule emission { get { return new EmissionModule(this); } }
		public float startDelay { get { return m_StartDelay.constant; } set { m_StartDelay = value; } }
		public int particleCount { get { return 0; } }

		int State
		{
			get
			{
				if (!m_Awoken && gameObject.activeInHierarchy)
				{
					m_Awoken = true;
					if (m_PlayOnAwake && m_State == Stopped) { m_State = Playing; m_Elapsed = 0f; m_Stamp = Time.time; }
				}
				if (m_State == Playing) m_Elapsed += (Time.time - m_Stamp) * m_SimulationSpeed;
				m_Stamp = Time.time;
				if (m_State != Stopped && !m_Loop && m_Elapsed >= m_StartDelay.constant + m_Duration) { m_State = Stopped; m_Elapsed = 0f; }
				return m_State;
			}
		}

		public bool isPlaying { get { return State == Playing; } }
		public bool isPaused { get { return State == Paused; } }
		public bool isStopped { get { return State == Stopped; } }
		public bool isEmitting { get { return State == Playing && m_EmissionEnabled; } }

		public float time
		{
			get
			{
				float t = Math.Max(State == Stopped ? 0f : m_Elapsed - m_StartDelay.constant, 0f);
				return m_Loop && m_Duration > 0f ? t % m_Duration : Math.Min(t, m_Duration);
			}
			set { if (State != Stopped) m_Elapsed = value + m_StartDelay.constant; }
		}

		ParticleSystem[] Family(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this }; }

		public void Play(bool withChildren = true)
		{
			foreach (ParticleSystem p in Family(withChildren))
				if (p.State != Playing) { if (p.m_State == Stopped) p.m_Elapsed = 0f; p.m_State = Playing; }
		}

		public void Stop(bool withChildren = true)
		{
			foreach (ParticleSystem p in Family(withChildren)) if (p.State != Stopped) { p.m_State = Stopped; p.m_Elapsed = 0f; }
		}

		public void Pause(bool withChildren = true)
		{
			foreach (ParticleSystem p in Family(withChildren)) if (p.State == Playing) p.m_State = Paused;
		}

		public void Clear(bool withChildren = true) { }
		public void Emit(int count) { }

		// fast-forwards by t, then pauses, as in Unity
		public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
		{
			foreach (ParticleSystem p in Family(withChildren))
			{
				if (p.State == Stopped || restart) p.m_Elapsed = 0f;
				p.m_State = Paused;
				p.m_Elapsed += t * p.m_SimulationSpeed;
				_ = p.State;
			}
		}

		public bool IsAlive(bool withChildren = true)
		{
			foreach (ParticleSystem p in Family(withChildren)) if (p.State != Stopped) return true;
			return false;
		}
	}
}
