// Stand-in for Unity's Camera (UnityEngine): real perspective and orthographic projection from the camera's
// transform (it looks down its +Z), over its viewport rect of the Screen; Camera.main and allCameras from the
// enabled cameras. Written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private static readonly List<Camera> s_enabled = new List<Camera>();
		private static float s_lastDelta;

		[NonSerialized] private Vector3 m_lastPosition;
		[NonSerialized] private Vector3 m_velocity;
		[NonSerialized] private bool m_sampled;

		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.02f);

		// The normalised viewport rect as set; the pixel rect clamps it to the screen.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public Rect pixelRect
		{
			get
			{
				Rect r = rect;
				float x0 = Mathf.Clamp01(r.xMin), y0 = Mathf.Clamp01(r.yMin), x1 = Mathf.Clamp01(r.xMax), y1 = Mathf.Clamp01(r.yMax);
				return new Rect(x0 * Screen.width, y0 * Screen.height, Math.Max(0f, x1 - x0) * Screen.width, Math.Max(0f, y1 - y0) * Screen.height);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }

		public float aspect
		{
			get
			{
				Rect p = pixelRect;
				return p.height > 0f ? p.width / p.height : 1f;
			}
		}

		/// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in s_enabled)
					if (!c.m_destroyed && c.m_gameObject.activeInHierarchy && c.m_gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		public static Camera[] allCameras
		{
			get { return s_enabled.FindAll(c => !c.m_destroyed && c.m_gameObject.activeInHierarchy).ToArray(); }
		}

		/// <summary>World-space speed of the camera over the last frame.</summary>
		public Vector3 velocity { get { return m_velocity; } }

		// Called at the start of each frame (from Input.BeginFrame): each enabled camera's movement over the frame before.
		internal static void SampleMotion()
		{
			foreach (Camera c in s_enabled)
			{
				if (c.m_destroyed) continue;
				Vector3 p = c.transform.position;
				c.m_velocity = c.m_sampled && s_lastDelta > 0f ? (p - c.m_lastPosition) / s_lastDelta : Vector3.zero;
				c.m_lastPosition = p;
				c.m_sampled = true;
			}
			s_lastDelta = Time.deltaTime;
		}

		internal override void EngineEnable()
		{
			if (!s_enabled.Contains(this)) s_enabled.Add(this);
			m_sampled = false;
			m_velocity = Vector3.zero;
		}

		internal override void EngineDisable() { s_enabled.Remove(this); }
		internal override void EngineDestroy() { s_enabled.Remove(this); }

		internal static void ResetState()
		{
			s_enabled.Clear();
			s_lastDelta = 0f;
		}

		// ---- projection: camera space is the transform's position and rotation, +Z forward ----

		// Half the view's height and width at distance z along forward.
		private Vector2 HalfExtents(float z)
		{
			float h = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 half = HalfExtents(c.z);
			return new Vector3(0.5f + c.x / (2f * half.x), 0.5f + c.y / (2f * half.y), c.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 half = HalfExtents(position.z);
			Vector3 c = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
			return transform.position + transform.rotation * c;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.width != 0f ? (position.x - p.x) / p.width : 0f, p.height != 0f ? (position.y - p.y) / p.height : 0f, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// The ray starts on the near plane: from the camera's position (perspective) or along forward (orthographic).
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 start = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 dir = orthographic ? transform.forward : start - transform.position;
			return new Ray(start, dir);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
