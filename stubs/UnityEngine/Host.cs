// The engine stand-in's own host API (not part of Unity): the program that stands in for Unity's player
// builds the scene, then drives the frame loop with Host.Step and feeds Input. Order within a frame is
// Unity's: Start, FixedUpdate + physics, mouse messages, Update, coroutines and Invoke, animation and
// audio clocks, LateUpdate, end-of-frame coroutines, then the destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal sealed class Invocation
		{
			public string m_method;
			public float m_time;
			public float m_repeat;
		}

		private struct PendingDestroy
		{
			public Object m_object;
			public float m_time;
		}

		internal static int s_assetDepth;
		private static readonly List<GameObject> s_objects = new List<GameObject>();
		private static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
		private static readonly List<PendingDestroy> s_destroyQueue = new List<PendingDestroy>();
		private static readonly Dictionary<string, MethodInfo> s_methods = new Dictionary<string, MethodInfo>();
		private static float s_fixedAccumulator;

		/// <summary>Every line the game logged (Debug.Log and friends), in order.</summary>
		public static readonly List<string> Logs = new List<string>();

		/// <summary>Exceptions thrown by scripts; Unity logs them and goes on, so does the loop.</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>When false, Debug.Log lines are only kept in Logs, not written to standard output.</summary>
		public static bool EchoLogs = true;

		/// <summary>Builds a prefab (an asset): the objects made inside build are not in the scene and run nothing.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			s_assetDepth++;
			try { return build(); }
			finally { s_assetDepth--; }
		}

		/// <summary>Runs one frame of deltaTime seconds (scaled by Time.timeScale).</summary>
		public static void Step(float deltaTime)
		{
			Time.Advance(deltaTime);
			Input.BeginFrame();
			RunPendingStarts();

			s_fixedAccumulator += Time.deltaTime;
			// Nothing caps the catch-up here as Unity's Time.maximumDeltaTime does, so each whole
			// fixedDeltaTime held in the accumulator gets its own FixedUpdate and physics step;
			// for example a scaled frame time of 0.05 with fixedDeltaTime 0.02 runs two steps and
			// carries 0.01 into the next frame.
			while (Time.fixedDeltaTime > 0f && s_fixedAccumulator >= Time.fixedDeltaTime)
			{
				s_fixedAccumulator -= Time.fixedDeltaTime;
				foreach (MonoBehaviour b in s_behaviours.ToArray())
					if (Runs(b) && b.m_started) Call(b, "FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
			}

			Input.SendMouseEvents();

			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (Runs(b) && b.m_started) Call(b, "Update");

			RunCoroutines(false);
			RunInvokes();
			Animation.Tick(Time.deltaTime);
			AudioSource.Tick(Time.deltaTime);

			foreach (MonoBehaviour b in s_behaviours.ToArray())
				if (Runs(b) && b.m_started) Call(b, "LateUpdate");

			RunCoroutines(true);
			RunDestroys();
		}

		/// <summary>Runs frames of the given step until seconds of scaled time have passed (at least one).</summary>
		public static void Run(float seconds, float step = 1f / 30f)
		{
			// For example, one second at the default step gives ceil(30 - 0.0001) = 30 frames, and
			// the small offset keeps float error from adding a 31st; zero seconds still runs one
			// frame.
			int frames = Math.Max(1, (int)Math.Ceiling(seconds / step - 1e-4));
			for (int i = 0; i < frames; i++) Step(step);
		}

		/// <summary>Clears the scene, time, input and the other engine state (for tests).</summary>
		public static void Reset()
		{
			// The scene unloads as Unity's does: OnDisable and OnDestroy run, so scripts drop their static hooks.
			foreach (GameObject go in s_objects.ToArray())
				if (!go.m_destroyed && go.transform.m_parent == null) DestroyNow(go);
			foreach (GameObject go in s_objects) go.m_destroyed = true;
			foreach (MonoBehaviour b in s_behaviours) b.m_destroyed = true;
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_destroyQueue.Clear();
			s_fixedAccumulator = 0f;
			s_assetDepth = 0;
			Logs.Clear();
			Exceptions.Clear();
			Time.ResetState();
			Input.ResetState();
			Physics.ResetState();
			Screen.ResetState();
			Application.ResetState();
			Camera.ResetState();
			Animation.ResetState();
			AudioSource.ResetState();
			RenderSettings.ResetState();
		}

		internal static void Register(GameObject go)
		{
			if (!go.m_isAsset) s_objects.Add(go);
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject go in s_objects.ToArray()) if (!go.m_destroyed) yield return go;
		}

		internal static IEnumerable<Component> ActiveComponents(Type type)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				foreach (Component c in go.m_components.ToArray())
					if (!c.m_destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		private static bool Runs(MonoBehaviour b)
		{
			return !b.m_destroyed && b.m_enabled && b.m_gameObject.activeInHierarchy;
		}

		// ---- lifecycle ----

		internal static void ComponentAdded(Component c)
		{
			if (c.m_gameObject.m_isAsset || !c.m_gameObject.activeInHierarchy) return;
			Wake(c);
		}

		private static void Wake(Component c)
		{
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) s_behaviours.Add(mb);
				c.EngineAwake();
				if (mb != null) Call(mb, "Awake");
				if (c.m_destroyed || !c.m_gameObject.activeInHierarchy) return;
			}
			if (c.IsEnabledForMessages) RunEnable(c);
		}

		internal static void RunEnable(Component c)
		{
			c.EngineEnable();
			if (c is MonoBehaviour) Call(c, "OnEnable");
		}

		internal static void RunDisable(Component c)
		{
			c.EngineDisable();
			if (c is MonoBehaviour) Call(c, "OnDisable");
		}

		internal static void ActivationChanged(GameObject go, bool before)
		{
			if (go.m_isAsset || go.m_destroyed) return;
			bool after = go.activeInHierarchy;
			if (before == after) return;
			Propagate(go.transform, after);
		}

		private static void Propagate(Transform t, bool nowActive)
		{
			// The object whose active state was set is always passed on (deactivated, its own components are disabled
			// too); below it, a child inactive itself does not change.
			GameObject go = t.m_gameObject;
			foreach (Component c in go.m_components.ToArray())
			{
				if (c.m_destroyed) continue;
				if (nowActive) Wake(c);
				else if (c.m_awoken)
				{
					if (c.IsEnabledForMessages) RunDisable(c);
					MonoBehaviour mb = c as MonoBehaviour;
					if (mb != null) mb.StopAllCoroutines();
				}
				if (nowActive && !go.activeInHierarchy) return;
			}
			foreach (Transform child in t.m_children.ToArray()) if (child.m_gameObject.m_activeSelf) Propagate(child, nowActive);
		}

		private static void RunPendingStarts()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_started || !Runs(b)) continue;
				b.m_started = true;
				Call(b, "Start");
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float t)
		{
			s_destroyQueue.Add(new PendingDestroy { m_object = obj, m_time = Time.time + t });
		}

		private static void RunDestroys()
		{
			PendingDestroy[] due = s_destroyQueue.FindAll(d => d.m_time <= Time.time + 1e-6f).ToArray();
			s_destroyQueue.RemoveAll(d => d.m_time <= Time.time + 1e-6f);
			foreach (PendingDestroy d in due) if (d.m_object) DestroyNow(d.m_object);
		}

		internal static void DestroyNow(Object obj)
		{
			GameObject go = obj as GameObject;
			if (go != null)
			{
				if (go.activeInHierarchy) Propagate(go.transform, false);
				DestroyTree(go.transform);
				if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
				return;
			}
			Component c = obj as Component;
			if (c != null)
			{
				// A Transform stands for its whole object here, so the GameObject and its children
				// are destroyed; Unity refuses to destroy a Transform and logs an error instead.
				if (c is Transform) { DestroyNow(c.m_gameObject); return; }
				if (c.m_awoken && c.m_gameObject.activeInHierarchy && c.IsEnabledForMessages) RunDisable(c);
				DestroyComponent(c);
				c.m_gameObject.m_components.Remove(c);
				return;
			}
			obj.m_destroyed = true;
		}

		private static void DestroyTree(Transform t)
		{
			foreach (Transform child in t.m_children.ToArray()) DestroyTree(child);
			foreach (Component c in t.m_gameObject.m_components.ToArray()) DestroyComponent(c);
			t.m_gameObject.m_destroyed = true;
			s_objects.Remove(t.m_gameObject);
		}

		private static void DestroyComponent(Component c)
		{
			if (c.m_destroyed) return;
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				mb.StopAllCoroutines();
				mb.m_invokes.Clear();
				if (mb.m_awoken) Call(mb, "OnDestroy");
				s_behaviours.Remove(mb);
			}
			if (c.m_awoken) c.EngineDestroy();
			c.m_destroyed = true;
		}

		// ---- messages ----

		internal static MethodInfo FindMethod(Type type, string name)
		{
			string key = type.FullName + "::" + name;
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != name || m.GetParameters().Length > 1) continue;
					if (found == null || m.GetParameters().Length == 1) found = m;
				}
				if (found != null) break;
			}
			s_methods[key] = found;
			return found;
		}

		private static readonly object NoArgument = new object();

		internal static bool Call(Component c, string name) { return Call(c, name, NoArgument); }

		internal static bool Call(Component c, string name, object arg)
		{
			MethodInfo m = FindMethod(c.GetType(), name);
			if (m == null) return false;
			object[] args = null;
			if (m.GetParameters().Length == 1)
			{
				Type p = m.GetParameters()[0].ParameterType;
				object value = arg == NoArgument ? null : arg;
				if (value == null && p.IsValueType) value = Activator.CreateInstance(p);
				args = new[] { value };
			}
			try
			{
				object result = m.Invoke(c, args);
				IEnumerator routine = result as IEnumerator;
				MonoBehaviour mb = c as MonoBehaviour;
				if (routine != null && mb != null && name != "OnDestroy") mb.StartCoroutine(routine);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException ?? e); }
			return true;
		}

		internal static bool Deliver(GameObject go, string name, object value)
		{
			if (go.m_destroyed || go.m_isAsset || !go.activeInHierarchy) return false;
			bool received = false;
			foreach (Component c in go.m_components.ToArray())
				if (c is MonoBehaviour && !c.m_destroyed) received |= Call(c, name, value);
			return received;
		}

		internal static void LogException(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- coroutines and Invoke ----

		internal static void StartCoroutineNow(Coroutine co)
		{
			s_coroutines.Add(co);
			Advance(co);
		}

		private static void Advance(Coroutine co)
		{
			while (!co.m_done)
			{
				IEnumerator top = co.m_stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e)
				{
					LogException(e);
					co.Stop();
					break;
				}
				if (co.m_done) break;
				if (!moved)
				{
					co.m_stack.Pop();
					if (co.m_stack.Count == 0) co.Stop();
					continue;
				}
				object current = top.Current;
				IEnumerator nested = current as IEnumerator;
				if (nested != null) { co.m_stack.Push(nested); continue; }
				co.m_wait = current;
				co.m_waitFrame = Time.frameCount;
				WaitForSeconds w = current as WaitForSeconds;
				if (w != null) co.m_resumeTime = Time.time + w.m_seconds;
				return;
			}
			s_coroutines.Remove(co);
		}

		private static bool Ready(Coroutine co, bool endOfFrame)
		{
			object w = co.m_wait;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w is WaitForSeconds) return Time.frameCount > co.m_waitFrame && Time.time >= co.m_resumeTime - 1e-5f;
			Coroutine other = w as Coroutine;
			if (other != null) return other.m_done;
			IDoneOnce request = w as IDoneOnce;
			if (request != null) return request.IsDone;
			// Any other yielded value, null included, resumes in the pass after Update on a later
			// frame; WaitForFixedUpdate also lands here, so it resumes after Update rather than
			// after the next fixed step as in Unity.
			return Time.frameCount > co.m_waitFrame;
		}

		private static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.m_done) { s_coroutines.Remove(co); continue; }
				if (co.m_owner.m_destroyed) { co.Stop(); s_coroutines.Remove(co); continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
		}

		private static void RunInvokes()
		{
			foreach (MonoBehaviour b in s_behaviours.ToArray())
			{
				if (b.m_invokes.Count == 0) continue;
				foreach (Invocation inv in b.m_invokes.ToArray())
				{
					if (b.m_destroyed || Time.time < inv.m_time - 1e-5f || !b.m_invokes.Contains(inv)) continue;
					if (inv.m_repeat > 0f) inv.m_time += inv.m_repeat;
					else b.m_invokes.Remove(inv);
					// A method name that is not found makes Call return false with nothing logged,
					// whereas Unity logs an error that the invoked method couldn't be called.
					Call(b, inv.m_method);
				}
			}
		}
	}

	/// <summary>A request a coroutine can wait on until it is done (WWW).</summary>
	internal interface IDoneOnce
	{
		bool IsDone { get; }
	}
}
