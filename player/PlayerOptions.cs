// The player's command line: the level and the host-side settings of the run.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
	public sealed class PlayerOptions
	{
		/// <summary>
		/// Parse accepts only these exact, case-sensitive names as the first argument; IsLite and
		/// IsKorean read the prefix and suffix, so "lite-Korean" is both.
		/// </summary>
		public static readonly string[] Levels = { "English", "Korean", "lite-English", "lite-Korean" };

		public string Level = "English";
		public NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public string DataFolder;
		public string ServerVersion;
		public string FailingBundle;

		public bool IsLite { get { return Level.StartsWith("lite-"); } }
		public bool IsKorean { get { return Level.EndsWith("Korean"); } }

		public static PlayerOptions Parse(string[] args)
		{
			PlayerOptions options = new PlayerOptions();
			if (args.Length == 0 || Array.IndexOf(Levels, args[0]) < 0) throw new ArgumentException("first argument: a level");
			options.Level = args[0];
			for (int i = 1; i < args.Length; i++)
			{
				switch (args[i])
				{
					case "--offline": options.Reachability = NetworkReachability.NotReachable; break;
					case "--carrier": options.Reachability = NetworkReachability.ReachableViaCarrierDataNetwork; break;
					// The pre-increment makes the loop skip the value, so in "--data out
					// --offline" the word "out" is never read as an option.
					case "--data": options.DataFolder = Value(args, ++i); break;
					case "--server-version": options.ServerVersion = Value(args, ++i); break;
					case "--fail-bundle": options.FailingBundle = Value(args, ++i); break;
					default: throw new ArgumentException("unknown option " + args[i]);
				}
			}
			// With no --data, each level gets its own folder under the working directory, such as
			// .player-data/English.
			if (options.DataFolder == null) options.DataFolder = Path.Combine(".player-data", options.Level);
			return options;
		}

		private static string Value(string[] args, int i)
		{
			// When an option comes last, i equals args.Length, so args[i - 1] is that option and
			// names it in the message.
			if (i >= args.Length) throw new ArgumentException(args[i - 1] + " needs a value");
			return args[i];
		}
	}
}
