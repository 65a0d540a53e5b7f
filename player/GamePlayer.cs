// The host's run of one level: the game-server stand-in, the scene, the frame loop and the typed input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using GameServer;
using UnityEngine;

namespace Player
{
	public sealed class GamePlayer : IDisposable
	{
		/// <summary>The fixed frame step of the loop (seconds).</summary>
		public const float FrameTime = 1f / 30f;

		public readonly PlayerOptions Options;
		public readonly ContentServer Server;
		public SceneBuilder Scene { get; private set; }

		public GamePlayer(PlayerOptions options)
		{
			Options = options;
			Server = new ContentServer();
			if (options.ServerVersion != null) Server.VersionNumber = options.ServerVersion;
			if (options.FailingBundle != null) Server.FailingBundles.Add(options.FailingBundle);
			// Offline: the device has no network, so the server is out of its reach (requests to it fail to connect).
			if (options.Reachability == NetworkReachability.NotReachable) Server.Dispose();
		}

		public bool HasQuit { get { return Application.HasQuit; } }

		/// <summary>Resets the engine, points it at this run's data, builds the level's scene and runs its first frame.</summary>
		public void Start()
		{
			Host.Reset();
			Directory.CreateDirectory(Options.DataFolder);
			PlayerPrefs.FilePath = Path.Combine(Options.DataFolder, "prefs.txt");
			Caching.Folder = Path.Combine(Options.DataFolder, "cache");
			Resources.Folder = Path.Combine(AppContext.BaseDirectory, "Resources");
			Application.loadedLevelName = Options.Level;
			Application.internetReachability = Options.Reachability;
			Scene = new SceneBuilder(this);
			Scene.Build();
			Step();
		}

		/// <summary>
		/// One frame of the loop. Downloads still running are waited for first (a few seconds at most), so a
		/// run's game time does not depend on how fast the server stand-in answers.
		/// </summary>
		public void Step()
		{
			for (int i = 0; i < 5000 && WWW.Pending > 0; i++) System.Threading.Thread.Sleep(1);
			Host.Step(FrameTime);
		}

		public void Wait(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames && !HasQuit; i++) Step();
		}

		/// <summary>A finger press and release at a screen point (pixels, origin bottom left).</summary>
		public void Tap(Vector2 point)
		{
			Input.SetMousePosition(point);
			Input.SetMouseButton(0, true);
			Step();
			Input.SetMouseButton(0, false);
			Step();
		}

		/// <summary>Taps the screen point where the camera that sees the named active object shows it.</summary>
		public void Tap(string objectName)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null) throw new ArgumentException("no active object named " + objectName);
			Tap(ScreenPointOf(go));
		}

		public static Vector2 ScreenPointOf(GameObject go)
		{
			Collider col = go.GetComponent<Collider>();
			Vector3 world = col != null ? col.bounds.center : go.transform.position;
			Camera best = null;
			foreach (Camera cam in Camera.allCameras)
				if ((cam.cullingMask & (1 << go.layer)) != 0 && (best == null || cam.depth > best.depth)) best = cam;
			if (best == null) best = Camera.main;
			return best.WorldToScreenPoint(world);
		}

		/// <summary>A finger stroke through the points, a few frames per segment.</summary>
		public void Drag(IList<Vector2> points)
		{
			if (points.Count == 0) return;
			Input.SetMousePosition(points[0]);
			Input.SetMouseButton(0, true);
			Step();
			for (int i = 1; i < points.Count; i++)
			{
				const int steps = 3;
				for (int s = 1; s <= steps; s++)
				{
					Input.SetMousePosition(Vector2.Lerp(points[i - 1], points[i], s / (float)steps));
					Step();
				}
			}
			Input.SetMouseButton(0, false);
			Step();
		}

		public void Key(KeyCode key)
		{
			Input.PressKey(key);
			Step();
			Step();
		}

		/// <summary>Runs one typed command.</summary>
		public void Execute(string line)
		{
			string[] words = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0 || words[0].StartsWith("#")) return;
			switch (words[0])
			{
				case "wait":
					Wait(Number(words, 1));
					break;
				case "tap":
					if (words.Length == 3 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out _))
						Tap(new Vector2(Number(words, 1), Number(words, 2)));
					else if (words.Length >= 2)
						Tap(line.Trim().Substring(3).Trim());
					else throw new ArgumentException("tap <x> <y> | tap <object name>");
					break;
				case "drag":
					if (words.Length < 5 || words.Length % 2 == 0) throw new ArgumentException("drag <x1> <y1> <x2> <y2> ...");
					List<Vector2> pts = new List<Vector2>();
					for (int i = 1; i < words.Length; i += 2) pts.Add(new Vector2(Number(words, i), Number(words, i + 1)));
					Drag(pts);
					break;
				case "key":
					KeyCode key;
					if (words.Length != 2 || !Enum.TryParse(words[1], true, out key)) throw new ArgumentException("key <KeyCode>");
					Key(key);
					break;
				case "quit":
					Quit();
					break;
				default:
					throw new ArgumentException("unknown command " + words[0]);
			}
		}

		private static float Number(string[] words, int i)
		{
			float v;
			if (i >= words.Length || !float.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v))
				throw new ArgumentException(words[0] + ": number expected");
			return v;
		}

		public void Quit()
		{
			if (!HasQuit) Application.Quit();
		}

		public void Dispose() { Server.Dispose(); }
	}
}
