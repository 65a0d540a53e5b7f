// Stand-in for Unity's ParticleSystem and ParticleSystemRenderer (UnityEngine): no particles are simulated; a system
// is a playback clock (advanced with the animation clocks on scaled time). Written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Draws its system (nothing here); AddComponent of a ParticleSystem adds one, as in Unity.</summary>
	public sealed class ParticleSystemRenderer : Renderer { }

	/// <summary>Plays for startDelay + duration (again and again when looping); a non-looping system is playing
	/// until its last particles (startLifetime) have died; Stop ends it at once.</summary>
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		private static readonly List<ParticleSystem> s_running = new List<ParticleSystem>();

		// Serialized: copied by Instantiate.
		private float m_duration = 5f;
		private bool m_loop = true;
		private bool m_playOnAwake = true;
		private float m_startDelay;
		private float m_startLifetime = 5f;
		private float m_startSize = 1f;

		// Runtime state.
		[NonSerialized] private bool m_playing;
		[NonSerialized] private bool m_paused;
		[NonSerialized] private float m_elapsed;    // since Play, delay included

		public float duration { get { return m_duration; } }
		public bool loop { get { return m_loop; } set { m_loop = value; } }
		public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }
		public float startDelay { get { return m_startDelay; } set { m_startDelay = value; } }
		public float startLifetime { get { return m_startLifetime; } set { m_startLifetime = value; } }
		public float startSize { get { return m_startSize; } set { m_startSize = value; } }

		/// <summary>Stand-in's own setter (not Unity API, where duration is read-only): for the host's placeholders.</summary>
		public void SetDuration(float seconds) { m_duration = Math.Max(0f, seconds); }

		public bool isPlaying { get { return m_playing && !m_paused; } }
		public bool isStopped { get { return !m_playing; } }

		/// <summary>Playback position within the duration.</summary>
		public float time
		{
			get
			{
				float t = Math.Max(0f, m_elapsed - m_startDelay);
				return m_loop && m_duration > 0f ? Mathf.Repeat(t, m_duration) : Math.Min(t, m_duration);
			}
		}

		public void Play() { Play(true); }

		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Systems(withChildren))
			{
				if (!p.m_playing) p.m_elapsed = 0f;
				p.m_playing = true;
				p.m_paused = false;
			}
		}

		/// <summary>Stops this system and those below it, as Unity's default does.</summary>
		public void Stop()
		{
			foreach (ParticleSystem p in Systems(true)) p.Halt();
		}

		public void Pause()
		{
			foreach (ParticleSystem p in Systems(true)) if (p.m_playing) p.m_paused = true;
		}

		/// <summary>Removes the particles alive: none are kept, so nothing changes.</summary>
		public void Clear() { }

		private void Halt()
		{
			m_playing = m_paused = false;
			m_elapsed = 0f;
		}

		private IEnumerable<ParticleSystem> Systems(bool withChildren)
		{
			if (!withChildren || m_gameObject == null) return new[] { this };
			return m_gameObject.GetComponentsInChildren<ParticleSystem>(true);
		}

		internal override void EngineEnable()
		{
			if (!s_running.Contains(this)) s_running.Add(this);
			if (m_playOnAwake) Play(false);
		}

		internal override void EngineDisable() { s_running.Remove(this); }

		internal override void EngineDestroy() { s_running.Remove(this); }

		// Called from Animation.Tick with the scaled delta time: a non-looping system ends after its delay,
		// its duration and the lifetime of its last particles.
		internal static void Tick(float dt)
		{
			foreach (ParticleSystem p in s_running.ToArray())
			{
				if (p.m_destroyed || !p.m_playing || p.m_paused) continue;
				p.m_elapsed += dt;
				if (!p.m_loop && p.m_elapsed >= p.m_startDelay + p.m_duration + p.m_startLifetime - 1e-5f) p.Halt();
			}
		}

		internal static void ResetState() { s_running.Clear(); }
	}
}
