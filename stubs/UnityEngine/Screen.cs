// Stand-in for Unity's Screen (UnityEngine): the screen size (1280 x 800 unless the host sets it with
// SetResolution) and the values the scripts set. Written from the game's callers.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 800;
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; } = -2;

		/// <summary>Sets the screen size in pixels (the host's window).</summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void ResetState()
		{
			width = 1280;
			height = 800;
			fullScreen = false;
			sleepTimeout = -2;
		}
	}
}
