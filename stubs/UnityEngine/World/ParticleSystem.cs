// Stand-in for Unity's ParticleSystem: keeps its settings and play/pause/stop flags; a non-looping system stops playing once
// main.duration has passed (Time.time, times simulationSpeed). No particles are simulated; particleCount counts Emit calls.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
	public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

	public class ParticleSystem : Component
	{
		[System.Serializable]
		public struct MinMaxCurve
		{
			public float constant, constantMin, constantMax;
			public MinMaxCurve(float constant) { this.constant = constantMin = constantMax = constant; }
			public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
		}

		[System.Serializable]
		public struct MinMaxGradient
		{
			public Color color;
			public MinMaxGradient(Color color) { this.color = color; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}

		public struct MainModule
		{
			readonly ParticleSystem s;
			internal MainModule(ParticleSystem s) { this.s = s; }
			public float duration { get => s.m_Duration; set => s.m_Duration = value; }
			public bool loop { get => s.m_Loop; set => s.m_Loop = value; }
			public bool playOnAwake { get => s.m_PlayOnAwake; set => s.m_PlayOnAwake = value; }
			public MinMaxCurve startLifetime { get => s.m_StartLifetime; set => s.m_StartLifetime = value; }
			public MinMaxCurve startSpeed { get => s.m_StartSpeed; set => s.m_StartSpeed = value; }
			public MinMaxCurve startSize { get => s.m_StartSize; set => s.m_StartSize = value; }
			public MinMaxGradient startColor { get => s.m_StartColor; set => s.m_StartColor = value; }
			public float simulationSpeed { get => s.m_SimulationSpeed; set => s.m_SimulationSpeed = value; }
			public int maxParticles { get => s.m_MaxParticles; set => s.m_MaxParticles = value; }
			/// <summary>
			/// Only stored; nothing here disables, destroys or calls back when the system stops as
			/// Unity does.
			/// </summary>
			public ParticleSystemStopAction stopAction { get => s.m_StopAction; set => s.m_StopAction = value; }
		}

		public struct EmissionModule
		{
			readonly ParticleSystem s;
			internal EmissionModule(ParticleSystem s) { this.s = s; }
			public bool enabled { get => s.m_Emission; set => s.m_Emission = value; }
			public MinMaxCurve rateOverTime { get => s.m_Rate; set => s.m_Rate = value; }
		}

		[SerializeField] float m_Duration = 5, m_SimulationSpeed = 1;
		[SerializeField] bool m_Loop = true, m_PlayOnAwake = true, m_Emission = true;
		[SerializeField] MinMaxCurve m_StartLifetime = 5, m_StartSpeed = 5, m_StartSize = 1, m_Rate = 10;
		[SerializeField] MinMaxGradient m_StartColor = Color.white;
		[SerializeField] int m_MaxParticles = 1000;
		[SerializeField] ParticleSystemStopAction m_StopAction;
		[System.NonSerialized] bool playing, paused;
		[System.NonSerialized] float start, pausedAt;
		[System.NonSerialized] int count;

		public MainModule main => new MainModule(this);
		public EmissionModule emission => new EmissionModule(this);
		public bool enableEmission { get => m_Emission; set => m_Emission = value; }

		void OnEnable() { if (m_PlayOnAwake) Play(false); }
		void OnDisable() => Stop(false);

		float Elapsed => ((paused ? pausedAt : Time.time) - start) * m_SimulationSpeed;
		public float time { get => playing ? (m_Loop && m_Duration > 0 ? Elapsed % m_Duration : Mathf.Min(Elapsed, m_Duration)) : 0; set => start = Time.time - value / m_SimulationSpeed; }
		/// <summary>
		/// A non-looping system stops at main.duration regardless of startLifetime, where Unity
		/// keeps playing until its last particle dies.
		/// </summary>
		public bool isPlaying => playing && !paused && (m_Loop || Elapsed < m_Duration);
		public bool isPaused => paused;
		public bool isStopped => !isPlaying && !paused;
		public bool isEmitting => isPlaying && m_Emission;
		public int particleCount => count;

		IEnumerable<ParticleSystem> All(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
		public void Play(bool withChildren = true)
		{
			foreach (var s in All(withChildren))
			{
				if (s.paused) { s.start += Time.time - s.pausedAt; s.paused = false; }
				else if (!s.isPlaying) s.start = Time.time;
				s.playing = true;
			}
		}
		public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
		{
			foreach (var s in All(withChildren)) { s.playing = s.paused = false; if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) s.count = 0; }
		}
		public void Pause(bool withChildren = true) { foreach (var s in All(withChildren)) if (s.playing && !s.paused) { s.paused = true; s.pausedAt = Time.time; } }
		public void Clear(bool withChildren = true) { foreach (var s in All(withChildren)) s.count = 0; }
		/// <summary>
		/// Only Emit raises particleCount here; rateOverTime never adds particles and nothing
		/// expires them.
		/// </summary>
		public void Emit(int count) => this.count = Mathf.Min(this.count + count, m_MaxParticles);
		/// <summary>
		/// restart keeps particleCount unchanged here, where Unity clears existing particles; the
		/// system is left paused at the simulated time either way.
		/// </summary>
		public void Simulate(float t, bool withChildren = true, bool restart = true)
		{
			foreach (var s in All(withChildren))
			{
				float e = restart || !s.playing ? 0 : s.Elapsed;
				s.start = Time.time - (e + t) / s.m_SimulationSpeed; s.playing = s.paused = true; s.pausedAt = Time.time;
			}
		}
	}
}
