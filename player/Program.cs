// The player: starts a level (English, Korean, lite-English, lite-Korean) and reads typed commands, one a line:
// wait <seconds> | tap <x> <y> | tap <object name> | drag <x1> <y1> <x2> <y2> ... | key <KeyCode> | quit
// Options: --offline | --carrier (network state), --data <dir> (prefs and cache), --server-version <n>,
// --fail-bundle <name> (the server stand-in answers that bundle with an error; "asset": asset.tbd). Offline, the
// server is out of reach. At the end it prints what the server received.
using System;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			PlayerOptions options;
			try { options = PlayerOptions.Parse(args); }
			catch (ArgumentException e)
			{
				Console.Error.WriteLine(e.Message);
				Console.Error.WriteLine("usage: Player <English|Korean|lite-English|lite-Korean> [--offline|--carrier] [--data <dir>] [--server-version <n>] [--fail-bundle <name>]");
				return 2;
			}
			using (GamePlayer player = new GamePlayer(options))
			{
				player.Start();
				string line;
				while (!player.HasQuit && (line = Console.ReadLine()) != null)
				{
					try { player.Execute(line); }
					catch (ArgumentException e) { Console.WriteLine("? " + e.Message); }
				}
				player.Quit();
				Console.WriteLine(player.Server.Report());
			}
			return 0;
		}
	}
}
