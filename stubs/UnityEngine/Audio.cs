// Stand-in for Unity's AudioSource, AudioClip and AudioListener (UnityEngine): nothing is heard; each source is
// a playback clock that the Host's frame loop advances. Written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		private int m_samples;
		private int m_channels = 1;
		private int m_frequency = 44100;

		private AudioClip() { }

		public float length { get { return m_frequency > 0 ? (float)m_samples / m_frequency : 0f; } }
		public int samples { get { return m_samples; } }
		public int channels { get { return m_channels; } }
		public int frequency { get { return m_frequency; } }

		/// <summary>A silent clip of lengthSamples samples per channel: its length is lengthSamples / frequency.</summary>
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.m_samples = Math.Max(0, lengthSamples);
			clip.m_channels = channels;
			clip.m_frequency = frequency;
			return clip;
		}
	}

	/// <summary>The component that hears (on a camera); its static volume and pause act on every source.</summary>
	public sealed class AudioListener : Behaviour
	{
		private static float s_volume = 1f;

		/// <summary>Master volume (0..1).</summary>
		public static float volume { get { return s_volume; } set { s_volume = value; } }

		/// <summary>While true every source's clock stands still.</summary>
		public static bool pause { get; set; }

		internal static void ResetState()
		{
			s_volume = 1f;
			pause = false;
		}
	}

	public sealed class AudioSource : Behaviour
	{
		private static readonly List<AudioSource> s_running = new List<AudioSource>();

		// Serialized: copied by Instantiate.
		private AudioClip m_clip;
		private float m_volume = 1f;
		private float m_pitch = 1f;
		private bool m_loop;
		private bool m_mute;
		private bool m_playOnAwake = true;

		// Runtime state.
		[NonSerialized] private bool m_playing;
		[NonSerialized] private bool m_paused;
		[NonSerialized] private float m_time;
		[NonSerialized] private float m_delay;        // seconds left before a PlayDelayed start
		[NonSerialized] private List<float> m_oneShots;   // seconds left of each PlayOneShot

		/// <summary>Setting another clip stops the source.</summary>
		public AudioClip clip
		{
			get { return m_clip; }
			set
			{
				if (ReferenceEquals(m_clip, value)) return;
				m_playing = m_paused = false;
				m_time = 0f;
				m_clip = value;
			}
		}

		public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_pitch; } set { m_pitch = value; } }
		public bool loop { get { return m_loop; } set { m_loop = value; } }
		public bool mute { get { return m_mute; } set { m_mute = value; } }
		public bool playOnAwake { get { return m_playOnAwake; } set { m_playOnAwake = value; } }

		/// <summary>True while the clip or a one-shot plays; a paused source is not playing.</summary>
		public bool isPlaying
		{
			get { return (m_playing && !m_paused) || (m_oneShots != null && m_oneShots.Count > 0); }
		}

		/// <summary>Playback position in seconds; set before Play to start there.</summary>
		public float time
		{
			get { return m_time; }
			set { m_time = m_clip != null ? Mathf.Clamp(value, 0f, m_clip.length) : Math.Max(0f, value); }
		}

		/// <summary>Starts the clip from time (0 after a Stop or an end), resumes a paused one, restarts a playing one.</summary>
		public void Play()
		{
			if (m_clip == null) return;
			if (m_playing && !m_paused) m_time = 0f;
			m_playing = true;
			m_paused = false;
			m_delay = 0f;
		}

		/// <summary>Plays after delay seconds; the source counts as playing while it waits.</summary>
		public void PlayDelayed(float delay)
		{
			Play();
			if (m_playing) m_delay = Math.Max(0f, delay);
		}

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			if (clip == null) return;
			if (m_oneShots == null) m_oneShots = new List<float>();
			m_oneShots.Add(clip.length);
		}

		public void Stop()
		{
			m_playing = m_paused = false;
			m_time = m_delay = 0f;
			if (m_oneShots != null) m_oneShots.Clear();
		}

		public void Pause()
		{
			if (m_playing) m_paused = true;
		}

		internal override void EngineEnable()
		{
			if (!s_running.Contains(this)) s_running.Add(this);
			if (m_playOnAwake && m_clip != null) Play();
		}

		internal override void EngineDisable()
		{
			Stop();
			s_running.Remove(this);
		}

		internal override void EngineDestroy() { s_running.Remove(this); }

		// Called by the Host each frame. Sound runs on real time as in Unity, so the unscaled delta is used
		// (Time.timeScale does not slow it); AudioListener.pause freezes every source.
		internal static void Tick(float dt)
		{
			if (AudioListener.pause) return;
			float real = Time.unscaledDeltaTime;
			foreach (AudioSource a in s_running.ToArray())
			{
				if (a.m_destroyed) continue;
				if (a.m_oneShots != null)
					for (int i = a.m_oneShots.Count - 1; i >= 0; i--)
					{
						a.m_oneShots[i] -= real * a.m_pitch;
						if (a.m_oneShots[i] <= 1e-5f) a.m_oneShots.RemoveAt(i);
					}
				if (!a.m_playing || a.m_paused) continue;
				if (a.m_clip == null) { a.Stop(); continue; }
				float step = real;
				if (a.m_delay > 0f)
				{
					float wait = Math.Min(a.m_delay, step);
					a.m_delay -= wait;
					step -= wait;
				}
				float len = a.m_clip.length;
				a.m_time += step * a.m_pitch;
				if (a.m_time < len - 1e-5f) continue;
				if (a.m_loop && len > 0f) a.m_time = Mathf.Repeat(a.m_time, len);
				else
				{
					a.m_playing = false;
					a.m_time = 0f;
				}
			}
		}

		internal static void ResetState()
		{
			s_running.Clear();
			AudioListener.ResetState();
		}
	}
}
