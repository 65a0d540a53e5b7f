// Stand-in for Unity's Input and KeyCode (UnityEngine): keys, mouse position and buttons as the host feeds
// them (SetMousePosition, SetMouseButton, PressKey, SetKey), turned into per-frame edges at the start of each
// frame; and the mouse messages (OnMouseDown/Drag/Up/UpAsButton, OnMouseEnter/Over/Exit) on the collider under
// the pointer. Written from the game's callers.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
	}

	public static class Input
	{
		private const int Buttons = 3;

		// What the host fed; BeginFrame turns it into this frame's state and edges.
		private static readonly HashSet<KeyCode> s_fedKeys = new HashSet<KeyCode>();
		private static readonly List<KeyCode> s_pressQueue = new List<KeyCode>();
		private static readonly HashSet<KeyCode> s_releaseNext = new HashSet<KeyCode>();
		private static readonly bool[] s_fedButtons = new bool[Buttons];

		private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
		private static readonly bool[] s_buttons = new bool[Buttons];
		private static readonly bool[] s_buttonsDown = new bool[Buttons];
		private static readonly bool[] s_buttonsUp = new bool[Buttons];
		private static Vector3 s_mousePosition;

		private static GameObject s_pressed;   // got OnMouseDown, waits for the button to come up
		private static GameObject s_hover;     // under the pointer last frame

		// ---- what the scripts read ----

		public static Vector3 mousePosition { get { return s_mousePosition; } }

		public static bool GetKey(KeyCode key) { return s_keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key); }

		public static bool GetMouseButton(int button) { return button >= 0 && button < Buttons && s_buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < Buttons && s_buttonsDown[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < Buttons && s_buttonsUp[button]; }

		/// <summary>A key or a mouse button is held.</summary>
		public static bool anyKey { get { return s_keys.Count > 0 || s_buttons.Any(b => b); } }

		/// <summary>A key or a mouse button went down this frame.</summary>
		public static bool anyKeyDown { get { return s_keysDown.Count > 0 || s_buttonsDown.Any(b => b); } }

		// ---- the host's feed (the stand-in's own API, not Unity's) ----

		/// <summary>Moves the pointer to a screen point in pixels (origin bottom-left, as Unity's).</summary>
		public static void SetMousePosition(Vector2 screen) { s_mousePosition = new Vector3(screen.x, screen.y, 0f); }

		/// <summary>Holds (down = true) or releases a mouse button (0 left, 1 right, 2 middle) from the next frame
		/// on. A click needs the button down for at least one frame, then up.</summary>
		public static void SetMouseButton(int button, bool down)
		{
			if (button >= 0 && button < Buttons) s_fedButtons[button] = down;
		}

		/// <summary>Presses and releases a key: GetKeyDown and GetKey are true on the next frame, GetKeyUp on the
		/// frame after. Presses of the same key queue up, one cycle after another.</summary>
		public static void PressKey(KeyCode key) { s_pressQueue.Add(key); }

		/// <summary>Holds (down = true) or releases a key from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down)
		{
			s_releaseNext.Remove(key);
			if (down) s_fedKeys.Add(key); else s_fedKeys.Remove(key);
		}

		// ---- called by the Host ----

		internal static void BeginFrame()
		{
			Camera.SampleMotion();
			HashSet<KeyCode> released = new HashSet<KeyCode>(s_releaseNext);
			foreach (KeyCode k in released) s_fedKeys.Remove(k);
			s_releaseNext.Clear();
			foreach (KeyCode k in s_pressQueue.ToArray())
			{
				if (released.Contains(k) || s_releaseNext.Contains(k)) continue;
				s_pressQueue.Remove(k);
				s_fedKeys.Add(k);
				s_releaseNext.Add(k);
			}

			s_keysDown.Clear();
			s_keysUp.Clear();
			foreach (KeyCode k in s_fedKeys) if (!s_keys.Contains(k)) s_keysDown.Add(k);
			foreach (KeyCode k in s_keys) if (!s_fedKeys.Contains(k)) s_keysUp.Add(k);
			s_keys.Clear();
			s_keys.UnionWith(s_fedKeys);

			for (int i = 0; i < Buttons; i++)
			{
				s_buttonsDown[i] = s_fedButtons[i] && !s_buttons[i];
				s_buttonsUp[i] = !s_fedButtons[i] && s_buttons[i];
				s_buttons[i] = s_fedButtons[i];
			}
		}

		// Unity's mouse messages for the left button, on the object whose collider is under the pointer.
		internal static void SendMouseEvents()
		{
			GameObject over = ObjectUnderMouse();
			if (over != s_hover)
			{
				if (s_hover) Host.Deliver(s_hover, "OnMouseExit", null);
				s_hover = over;
				if (over) Host.Deliver(over, "OnMouseEnter", null);
			}
			if (over) Host.Deliver(over, "OnMouseOver", null);

			if (s_buttonsDown[0])
			{
				s_pressed = over;
				if (over) Host.Deliver(over, "OnMouseDown", null);
			}
			else if (s_buttonsUp[0])
			{
				GameObject pressed = s_pressed;
				s_pressed = null;
				if (pressed)
				{
					Host.Deliver(pressed, "OnMouseUp", null);
					if (pressed == over) Host.Deliver(pressed, "OnMouseUpAsButton", null);
				}
			}
			else if (s_buttons[0] && s_pressed) Host.Deliver(s_pressed, "OnMouseDrag", null);
		}

		// Through each enabled camera, highest depth first, where the pointer lies in its pixel rect: the nearest
		// collider in its culling mask (never "Ignore Raycast"); the first camera with a hit decides.
		private static GameObject ObjectUnderMouse()
		{
			foreach (Camera cam in Camera.allCameras.OrderByDescending(c => c.depth))
			{
				int mask = cam.cullingMask & Physics.DefaultRaycastLayers;
				if (mask == 0 || !cam.pixelRect.Contains(s_mousePosition)) continue;
				List<RaycastHit> hits = Physics.Cast(cam.ScreenPointToRay(s_mousePosition), cam.farClipPlane - cam.nearClipPlane, mask);
				if (hits.Count > 0) return hits[0].collider.gameObject;
			}
			return null;
		}

		internal static void ResetState()
		{
			s_fedKeys.Clear();
			s_pressQueue.Clear();
			s_releaseNext.Clear();
			s_keys.Clear();
			s_keysDown.Clear();
			s_keysUp.Clear();
			for (int i = 0; i < Buttons; i++) s_fedButtons[i] = s_buttons[i] = s_buttonsDown[i] = s_buttonsUp[i] = false;
			s_mousePosition = Vector3.zero;
			s_pressed = null;
			s_hover = null;
		}
	}
}
