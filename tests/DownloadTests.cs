// The download variants of TbAssetManager (J2) and the push registration of TbGCMManager (J21), each run from the
// player's start; a case that needs a saved version starts a second player on the first one's data folder.
using Player;
using UnityEngine;
using Xunit;

public class DownloadTests
{
	private static GamePlayer Restart(GamePlayer previous, params string[] options)
	{
		string data = previous.Options.DataFolder;
		previous.Quit();
		previous.Dispose();
		string[] args = new string[options.Length + 2];
		args[0] = "--data";
		args[1] = data;
		options.CopyTo(args, 2);
		return PlayerRun.Start("English", args);
	}

	private static bool Shows(string name) { return GameObject.Find(name) != null; }

	[Fact]
	public void OfflineBootsFromTheCacheOnlyWithASavedVersionElseTheNoInternetPopupQuits()
	{
		using (var player = PlayerRun.Start("English", "--offline"))
		{
			Assert.True(player.WaitUntil(() => Shows("NoInternetPopup"), 3f));
			Assert.False(Shows("NetworkPopup"));
			player.Execute("tap NoInternetOkBtn");
			Assert.True(player.HasQuit);
			Assert.Equal(0f, PlayerPrefs.GetFloat("AssetBundlesVersionNumber"));
		}
		// The server is out of reach offline: the title is reached only if every bundle comes from the cache.
		using (var player = Restart(PlayerRun.Boot(), "--offline"))
		{
			Assert.True(player.WaitUntil(() => TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE, 10f));
			Assert.DoesNotContain(Host.Logs, l => l.StartsWith("Send Token Success"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AFailedBundleShowsTheRedownloadPopupAndTheNextRunFetchesOnlyWhatIsMissing()
	{
		GamePlayer first = PlayerRun.Start("English", "--fail-bundle", "page03");
		Assert.True(first.WaitUntil(() => Shows("DownloadBtn"), 3f));
		first.Execute("tap DownloadBtn");
		Assert.True(first.WaitUntil(() => Shows("RedownloadPopup"), 5f));
		Assert.Contains(first.Server.BaseUrl + "page03.assetbundle", Host.Logs);
		Assert.Equal(2, PlayerPrefs.GetInt("AssetBundleFiles"));
		Assert.Equal("", PlayerPrefs.GetString("AssetBundlesVersion"));
		first.Execute("tap RedownloadBtn");
		Assert.True(first.HasQuit);
		using (var player = Restart(first))
		{
			Assert.True(player.WaitUntil(() => Shows("DownloadBtn"), 3f));
			player.Execute("tap DownloadBtn");
			Assert.True(player.WaitUntil(() => TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE, 10f));
			Assert.Equal(41, player.Server.Requests.FindAll(r => r.EndsWith(".assetbundle")).Count);
			Assert.Equal(0, PlayerPrefs.GetInt("AssetBundleFiles"));
			Assert.Equal(1f, PlayerPrefs.GetFloat("AssetBundlesVersionNumber"));
		}
	}

	[Fact]
	public void ANewerVersionThatKeepsTheCacheIsStoredSoACarrierStartBootsWithoutAsking()
	{
		GamePlayer wifi = Restart(PlayerRun.Boot(), "--server-version", "2.0");
		Assert.True(wifi.WaitUntil(() => TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE, 10f));
		Assert.Equal(2f, PlayerPrefs.GetFloat("AssetBundlesVersionNumber"));
		using (var player = Restart(wifi, "--carrier", "--server-version", "2.0"))
		{
			Assert.True(player.WaitUntil(() => TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE, 10f));
			Assert.False(Shows("NetworkPopup"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void ThePushTokenIsPostedOnceAndStoredUnderTheLevelsKey()
	{
		GamePlayer first = PlayerRun.Boot();
		Assert.Single(first.Server.Tokens);
		Assert.Equal("alice_en", first.Server.Tokens[0]["app"]);
		Assert.Equal(first.Server.Tokens[0]["token"], PlayerPrefs.GetString("GCMRegister_ID_English"));
		Assert.Contains("Send Token Success(registered " + first.Server.Tokens[0]["token"] + ")", Host.Logs);
		// A second start in the same process and data folder finds the stored token and posts nothing.
		using (var player = Restart(first))
		{
			player.Wait(1f);
			Assert.Empty(player.Server.Tokens);
			Assert.Contains(Host.Logs, l => l.StartsWith("already registered: "));
		}
	}
}
