// The title (J3), the map (J4), the escape pause (J18), the settings (J19) and the credits (J20), from the player's
// start with typed input.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

public class TitleMapTests
{
	static TbWorldManager World { get { return TbWorldManager.WorldManager; } }

	/// <summary>Runs to the end of the book's fall: the title panel and the key prompt are up.</summary>
	static void ToTitle(GamePlayer player)
	{
		Assert.True(player.WaitUntil(() => World.TitleManager.m_keyCamera.gameObject.activeSelf, 10f));
	}

	static void ToMap(GamePlayer player)
	{
		ToTitle(player);
		player.Execute("tap 640 400");
		Assert.True(player.WaitUntil(() => TbWonderLandMap.WonderLandMap.IsViewing, 3f));
		player.Wait(1f);
	}

	/// <summary>A run of English on the given data folder (a second run finds the first one's progress).</summary>
	static GamePlayer Run(string data)
	{
		Host.EchoLogs = false;
		GamePlayer player = new GamePlayer(PlayerOptions.Parse(new[] { "English", "--data", data }));
		player.Start();
		if (player.WaitUntil(() => GameObject.Find("DownloadBtn") != null, 3f)) player.Execute("tap DownloadBtn");
		Assert.True(player.WaitUntil(() => World.WorldState == TBWORLD_STATE.TWS_TITLE, 15f));
		return player;
	}

	/// <summary>A first run that starts the book, wins two mushrooms on page 1 and skips on to page 3.</summary>
	static string RunToPageThree()
	{
		string data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
		using (GamePlayer player = Run(data))
		{
			ToTitle(player);
			player.Execute("tap StartBtn");
			Assert.True(player.WaitUntil(() => World.BookManager.CurPageScrt != null, 5f));
			player.Wait(3f);
			World.BookManager.SetMushroom(2);
			TbButtonReceiver receiver = UnityEngine.Object.FindObjectOfType<TbButtonReceiver>();
			for (int page = 2; page <= 3; page++)
			{
				receiver.NextPageButton();
				Assert.True(player.WaitUntil(() => PlayerPrefs.GetString("PagePreference").StartsWith(page + "/"), 5f));
			}
			Assert.Equal("3/2/0/0/-1/-1/-1/-1/-1/-1", PlayerPrefs.GetString("PagePreference"));
		}
		return data;
	}

	[Fact]
	public void TheBookFallsWhileTheCameraFliesTowardItThenTheKeyOpensTheMap()
	{
		using (GamePlayer player = PlayerRun.Boot())
		{
			TbCameraManager cameras = World.CameraManager;
			Transform book = World.BookManager.m_goBook.transform.Find("old_book_path_object");
			player.Wait(1f);
			Assert.True(World.BookManager.m_goBook.animation.IsPlaying("fall"));
			Assert.Equal(CAMERA_STATE.INTERPOLATE_THROUGH, cameras.CameraState);
			Vector3 start = Camera.main.transform.position;
			player.Wait(1.5f);
			// The camera moves along the room's path and keeps turning toward the book.
			Transform cam = Camera.main.transform;
			Assert.True(Vector3.Distance(start, cam.position) > 1f);
			Assert.True(Vector3.Dot(cam.forward, (book.position - cam.position).normalized) > 0.85f);

			ToTitle(player);
			Assert.True(World.UIManager.m_goTitlePanel.activeSelf);
			Assert.True(World.UIManager.m_copyRightSprite.gameObject.activeSelf);
			// A fresh save has no page to continue from.
			Assert.Null(GameObject.Find("ContinueBtn"));
			player.Execute("tap 640 400");
			player.Wait(1.5f);
			Assert.True(TbWonderLandMap.WonderLandMap.IsViewing);
			Assert.False(World.UIManager.m_goTitlePanel.activeSelf);
			Assert.False(World.TitleManager.m_keyCamera.gameObject.activeSelf);
			Assert.False(World.UIManager.m_copyRightSprite.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void StartOpensPageOneAndContinueReopensThePageTheBookSaved()
	{
		string data = RunToPageThree();
		using (GamePlayer player = Run(data))
		{
			ToTitle(player);
			Assert.NotNull(GameObject.Find("StartBtn"));
			player.Execute("tap ContinueBtn");
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Page 3 is created"), 5f));
			Assert.Equal(3, World.BookManager.CurPage);
			Assert.False(World.UIManager.m_goTitlePanel.activeSelf);
			// The key prompt goes with the title: it would take every later tap.
			Assert.False(World.TitleManager.m_keyCamera.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}
		using (GamePlayer player = Run(data))
		{
			ToTitle(player);
			player.Execute("tap StartBtn");
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Page 1 is created"), 5f));
			Assert.False(World.TitleManager.m_keyCamera.gameObject.activeSelf);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TheMapShowsTheSavedPagesAndGoesToAPageOnTheSecondTap()
	{
		string data = RunToPageThree();
		using (GamePlayer player = Run(data))
		{
			ToMap(player);
			TbWonderLandMap map = TbWonderLandMap.WonderLandMap;
			// Page 3 is current, pages 1-2 open (page 1 with its two mushrooms), pages 4-9 locked.
			Assert.Equal(2, map.SelectedPage);
			Assert.Equal(2, GameObject.Find("0").transform.Cast<Transform>().Count(t => t.name == "mushroom"));
			Assert.Equal(0, GameObject.Find("1").transform.Cast<Transform>().Count(t => t.name == "mushroom"));
			player.Execute("tap 3");
			Assert.Equal(2, map.SelectedPage);
			// A first tap selects page 2, a second goes there.
			player.Execute("tap 1");
			Assert.Equal(1, map.SelectedPage);
			Assert.True(GameObject.Find("1").animation.IsPlaying("TickTock"));
			Assert.DoesNotContain("Page 2 is created", Host.Logs);
			player.Execute("tap 1");
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Page 2 is created"), 5f));
			Assert.True(player.WaitUntil(() => !map.gameObject.activeSelf, 3f));
			Assert.Empty(Host.Exceptions);
		}
	}
}
