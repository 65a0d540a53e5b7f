// Stand-in for Unity's Application, RuntimePlatform and SystemInfo (UnityEngine): the host sets platform, level
// name, reachability and the device description; OpenURL and Quit are logged and recorded. Written from the
// game's callers.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RuntimePlatform { OSXPlayer, WindowsPlayer, IPhonePlayer, Android, LinuxPlayer }

	public static class Application
	{
		/// <summary>Host-set; defaults to Android (the game's own build target).</summary>
		public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

		/// <summary>Host-set: the level (scene) the player runs ("English", "lite-Korean"...).</summary>
		public static string loadedLevelName { get; set; } = "";

		/// <summary>Host-set; defaults to ReachableViaLocalAreaNetwork.</summary>
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }

		/// <summary>The stand-in's own: every URL the game opened, in order.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();

		/// <summary>The stand-in's own: set by Quit; the player stops its loop when it sees it.</summary>
		public static bool HasQuit { get; private set; }

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
			OpenedURLs.Add(url);
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
			PlayerPrefs.Save();
			HasQuit = true;
		}

		// Called by Host.Reset: a new run of the player with the same host settings (files and folders kept,
		// their contents read again).
		internal static void ResetState()
		{
			platform = RuntimePlatform.Android;
			loadedLevelName = "";
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			OpenedURLs.Clear();
			HasQuit = false;
			SystemInfo.ResetState();
			PlayerPrefs.ResetState();
			Caching.ResetState();
			Resources.ResetState();
		}
	}

	/// <summary>The device the game thinks it runs on; every property is host-set (defaults: an Android phone).</summary>
	public static class SystemInfo
	{
		public static string deviceName { get; set; } = "Player";
		public static string deviceModel { get; set; } = "StandIn";
		public static string operatingSystem { get; set; } = "Android OS 4.4.2 / API-19";

		internal static void ResetState()
		{
			deviceName = "Player";
			deviceModel = "StandIn";
			operatingSystem = "Android OS 4.4.2 / API-19";
		}
	}
}
