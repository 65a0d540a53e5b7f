// Shared helpers for tests that run the player: a run of a level with a fresh data folder, and waits on it.
using System;
using System.IO;
using Player;
using UnityEngine;

public static class PlayerRun
{
	/// <summary>Starts a player of the level on a fresh temporary data folder, logs kept in Host.Logs only. Dispose stops its server.</summary>
	public static GamePlayer Start(string level = "English", params string[] options)
	{
		string data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
		string[] args = new string[options.Length + 3];
		args[0] = level;
		args[1] = "--data";
		args[2] = data;
		options.CopyTo(args, 3);
		Host.EchoLogs = false;
		GamePlayer player = new GamePlayer(PlayerOptions.Parse(args));
		player.Start();
		return player;
	}

	/// <summary>Runs frames until the condition holds; false if it does not within the seconds of game time.</summary>
	public static bool WaitUntil(this GamePlayer player, Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds && !player.HasQuit; t += GamePlayer.FrameTime)
		{
			if (condition()) return true;
			player.Step();
		}
		return condition();
	}

	/// <summary>A first run of the level to the title: the download popup answered, then the managers ready.</summary>
	public static GamePlayer Boot(string level = "English")
	{
		GamePlayer player = Start(level);
		if (!player.WaitUntil(() => GameObject.Find("DownloadBtn") != null, 5f)) throw new InvalidOperationException("no download popup");
		player.Execute("tap DownloadBtn");
		if (!player.WaitUntil(() => TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE, 15f)) throw new InvalidOperationException("no title");
		return player;
	}
}
