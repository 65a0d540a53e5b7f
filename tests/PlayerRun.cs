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

	/// <summary>
	/// A first run of English whose saved progress is the given PagePreference: the download popup answered, the
	/// title's key prompt tapped, then two taps on the page's map button (the first selects it, the second goes).
	/// Returns once the page is created.
	/// </summary>
	public static GamePlayer OpenPage(int page, string progress)
	{
		string data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		PlayerPrefs.FilePath = Path.Combine(data, "prefs.txt");
		PlayerPrefs.SetString("PagePreference", progress);
		PlayerPrefs.Save();
		GamePlayer player = Start("English", "--data", data);
		Expect(player.WaitUntil(() => GameObject.Find("DownloadBtn") != null, 5f), "no download popup");
		player.Execute("tap DownloadBtn");
		TbWorldManager world = TbWorldManager.WorldManager;
		Expect(player.WaitUntil(() => world.TitleManager.m_keyCamera.gameObject.activeInHierarchy, 30f), "no key prompt");
		player.Execute("tap 640 400");
		Expect(player.WaitUntil(() => TbWonderLandMap.WonderLandMap.IsViewing, 5f), "no map");
		player.Wait(2f);
		player.Execute("tap " + (page - 1));
		player.Wait(1f);
		player.Execute("tap " + (page - 1));
		Expect(player.WaitUntil(() => world.BookManager.CurPage == page && world.BookManager.CurPageScrt != null, 15f), "page " + page + " not created");
		return player;
	}

	private static void Expect(bool condition, string failure)
	{
		if (!condition) throw new InvalidOperationException(failure);
	}

	/// <summary>A first run of the level to the title: the download popup answered, then the managers ready.</summary>
	public static GamePlayer Boot(string level = "English")
	{
		GamePlayer player = Start(level);
		Expect(player.WaitUntil(() => GameObject.Find("DownloadBtn") != null, 5f), "no download popup");
		player.Execute("tap DownloadBtn");
		Expect(player.WaitUntil(() => TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE, 15f), "no title");
		return player;
	}
}
