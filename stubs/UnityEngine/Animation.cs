// Stand-in for Unity's legacy Animation, AnimationState, AnimationClip, WrapMode, PlayMode and AnimatorStateInfo
// (UnityEngine): nothing is posed; each state is a clock that the Host's frame loop advances. Written from the
// game's callers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	/// <summary>Declared by the scripts only as a field (Mecanim is not used): a plain value.</summary>
	public struct AnimatorStateInfo { }

	public sealed class AnimationClip : Object
	{
		private float m_length;
		private float m_frameRate = 30f;
		private WrapMode m_wrapMode = WrapMode.Default;

		public float length { get { return m_length; } }
		public float frameRate { get { return m_frameRate; } set { m_frameRate = value; } }
		public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

		/// <summary>Stand-in's own factory (not Unity API): a clip with a name and a length in seconds and no curves,
		/// for the host's placeholder art.</summary>
		public static AnimationClip Blank(string name, float length)
		{
			AnimationClip clip = new AnimationClip();
			clip.name = name;
			clip.m_length = Math.Max(0f, length);
			return clip;
		}
	}

	public sealed class AnimationState
	{
		internal readonly Animation m_owner;
		internal readonly AnimationClip m_clip;
		private readonly string m_name;
		internal float m_time;
		internal bool m_enabled;
		internal bool m_backwards;      // PingPong: on the way back
		private float m_speed = 1f;
		private float m_weight;
		private int m_layer;
		private WrapMode m_wrapMode;

		internal AnimationState(Animation owner, AnimationClip clip, string name)
		{
			m_owner = owner;
			m_clip = clip;
			m_name = name;
			m_wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : owner.wrapMode;
		}

		public string name { get { return m_name; } }
		public AnimationClip clip { get { return m_clip; } }
		public float length { get { return m_clip.length; } }
		public float time { get { return m_time; } set { m_time = value; } }
		public float speed { get { return m_speed; } set { m_speed = value; } }
		public float weight { get { return m_weight; } set { m_weight = value; } }
		public int layer { get { return m_layer; } set { m_layer = value; } }
		public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

		public float normalizedTime
		{
			get { return length > 0f ? m_time / length : 0f; }
			set { m_time = value * length; }
		}

		/// <summary>An enabled state is a playing one.</summary>
		public bool enabled
		{
			get { return m_enabled; }
			set { if (value) m_owner.Begin(this); else m_enabled = false; }
		}

		internal void Halt()
		{
			m_enabled = false;
			m_weight = 0f;
			m_time = 0f;
			m_backwards = false;
		}

		// One frame of the clock: Loop wraps, PingPong bounces, ClampForever holds at the end, the others stop there.
		internal void Advance(float dt)
		{
			float len = length;
			switch (m_wrapMode)
			{
				case WrapMode.Loop:
					m_time += dt * m_speed;
					if (len > 0f && (m_time >= len || m_time < 0f)) m_time = Mathf.Repeat(m_time, len);
					break;
				case WrapMode.PingPong:
					m_time += dt * m_speed * (m_backwards ? -1f : 1f);
					if (len <= 0f) { m_time = 0f; break; }
					for (int i = 0; i < 8 && (m_time > len || m_time < 0f); i++)
					{
						m_time = m_time > len ? 2f * len - m_time : -m_time;
						m_backwards = !m_backwards;
					}
					m_time = Mathf.Clamp(m_time, 0f, len);
					break;
				case WrapMode.ClampForever:
					m_time = Mathf.Clamp(m_time + dt * m_speed, 0f, len);
					break;
				default:
					m_time += dt * m_speed;
					if ((m_speed > 0f && m_time >= len - 1e-5f) || (m_speed < 0f && m_time <= 1e-5f)) Halt();
					break;
			}
		}
	}

	public sealed class Animation : Behaviour, IEnumerable
	{
		[Serializable]
		private struct ClipEntry
		{
			public string m_name;
			public AnimationClip m_clip;
		}

		private static readonly List<Animation> s_running = new List<Animation>();

		// Serialized: copied by Instantiate. The clips are assets, shared.
		private AnimationClip m_defaultClip;
		private bool m_playAutomatically = true;
		private WrapMode m_wrapMode = WrapMode.Default;
		private List<ClipEntry> m_clips = new List<ClipEntry>();

		// Runtime: each instance builds its own states from the clips.
		[NonSerialized] private List<AnimationState> m_states;

		public AnimationClip clip
		{
			get { return m_defaultClip; }
			set
			{
				m_defaultClip = value;
				if (value != null && m_states != null && Find(value.name) == null) m_states.Add(new AnimationState(this, value, value.name));
			}
		}

		public bool playAutomatically { get { return m_playAutomatically; } set { m_playAutomatically = value; } }

		/// <summary>Sets the wrap mode of every state, and of those made later from clips without their own.</summary>
		public WrapMode wrapMode
		{
			get { return m_wrapMode; }
			set
			{
				m_wrapMode = value;
				foreach (AnimationState s in States) s.wrapMode = value;
			}
		}

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState s in States) if (s.m_enabled) return true;
				return false;
			}
		}

		public AnimationState this[string name] { get { return Find(name); } }

		private List<AnimationState> States
		{
			get
			{
				if (m_states == null)
				{
					m_states = new List<AnimationState>();
					foreach (ClipEntry e in m_clips)
						if (e.m_clip != null && Find(e.m_name) == null) m_states.Add(new AnimationState(this, e.m_clip, e.m_name));
					if (m_defaultClip != null && Find(m_defaultClip.name) == null) m_states.Add(new AnimationState(this, m_defaultClip, m_defaultClip.name));
				}
				return m_states;
			}
		}

		private AnimationState Find(string name)
		{
			foreach (AnimationState s in States) if (s.name == name) return s;
			return null;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) return;
			RemoveClip(newName);
			m_clips.Add(new ClipEntry { m_name = newName, m_clip = clip });
			States.Add(new AnimationState(this, clip, newName));
		}

		public void RemoveClip(string clipName)
		{
			m_clips.RemoveAll(e => e.m_name == clipName);
			States.RemoveAll(s => s.name == clipName);
		}

		public void RemoveClip(AnimationClip clip)
		{
			m_clips.RemoveAll(e => e.m_clip == clip);
			States.RemoveAll(s => s.clip == clip);
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = Find(name);
			return s != null ? s.clip : null;
		}

		public int GetClipCount() { return States.Count; }

		public IEnumerator GetEnumerator() { return States.ToArray().GetEnumerator(); }

		public bool IsPlaying(string name)
		{
			AnimationState s = Find(name);
			return s != null && s.m_enabled;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }

		public bool Play(PlayMode mode)
		{
			if (m_defaultClip == null) return false;
			return Play(m_defaultClip.name, mode);
		}

		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }

		/// <summary>Plays from the state's current time (a stopped or ended state is at 0); the others stop.</summary>
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null)
			{
				Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
				return false;
			}
			foreach (AnimationState s in States)
				if (s != state && s.m_enabled && (mode == PlayMode.StopAll || s.layer == state.layer)) s.Halt();
			Begin(state);
			return true;
		}

		/// <summary>Switches like Play: there are no poses to blend.</summary>
		public void CrossFade(string animation) { CrossFade(animation, 0.3f, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }

		internal void Begin(AnimationState state)
		{
			state.m_enabled = true;
			state.weight = 1f;
		}

		public void Stop() { foreach (AnimationState s in States) s.Halt(); }

		public void Stop(string name)
		{
			AnimationState s = Find(name);
			if (s != null) s.Halt();
		}

		public void Rewind() { foreach (AnimationState s in States) { s.m_time = 0f; s.m_backwards = false; } }

		public void Rewind(string name)
		{
			AnimationState s = Find(name);
			if (s != null) { s.m_time = 0f; s.m_backwards = false; }
		}

		/// <summary>Nothing is posed, so there is nothing to sample.</summary>
		public void Sample() { }

		internal override void EngineEnable()
		{
			if (!s_running.Contains(this)) s_running.Add(this);
			if (m_playAutomatically && m_defaultClip != null) Play();
		}

		internal override void EngineDisable() { s_running.Remove(this); }

		internal override void EngineDestroy() { s_running.Remove(this); }

		// Called by the Host each frame after Update with the scaled delta time; also runs the particle clocks.
		internal static void Tick(float dt)
		{
			foreach (Animation a in s_running.ToArray())
			{
				if (a.m_destroyed || a.m_states == null) continue;
				foreach (AnimationState s in a.m_states.ToArray()) if (s.m_enabled) s.Advance(dt);
			}
			ParticleSystem.Tick(dt);
		}

		internal static void ResetState()
		{
			s_running.Clear();
			ParticleSystem.ResetState();
		}
	}
}
