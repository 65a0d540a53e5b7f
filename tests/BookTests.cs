// The book (J5 paging and progress, J6 2D intros, J22 lite close) through the player's scene and typed input.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

public class BookTests
{
	private static TbBookManager Book { get { return TbWorldManager.WorldManager.BookManager; } }
	private static TbUIManager UI { get { return TbWorldManager.WorldManager.UIManager; } }

	/// <summary>From the title: answers the key prompt and waits for the map's page buttons.</summary>
	private static void OpenMap(GamePlayer player)
	{
		Assert.True(player.WaitUntil(() => GameObject.Find("KeyCamera") != null, 10f));
		player.Execute("tap 640 400");
		Assert.True(player.WaitUntil(() => TbWonderLandMap.WonderLandMap != null && TbWonderLandMap.WonderLandMap.IsViewing, 5f));
	}

	/// <summary>Two taps on a map page button ("0" is page 1).</summary>
	private static void MapGo(GamePlayer player, int page)
	{
		player.Execute("tap " + (page - 1));
		player.Wait(0.3f);
		player.Execute("tap " + (page - 1));
	}

	/// <summary>Waits until the book shows the page with its 2D intro up and the map, if it was up, gone.</summary>
	private static bool OnIntro(GamePlayer player, int page)
	{
		return player.WaitUntil(() => Book.CurPage == page && Book.CurPageScrt != null && Book.CurPageScrt.GetShowIllust()
			&& !TbWonderLandMap.WonderLandMap.gameObject.activeInHierarchy, 6f);
	}

	private static int Count(string line) { return Host.Logs.Count(l => l == line); }

	[Fact]
	public void J5_PagesTurnAndJumpAndProgressIsReadBackOnTheNextStart()
	{
		string data;
		using (var player = PlayerRun.Boot())
		{
			data = Path.GetDirectoryName(PlayerPrefs.FilePath);
			OpenMap(player);
			MapGo(player, 1);
			Assert.True(OnIntro(player, 1));
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 2));
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 3));
			player.Execute("tap PrevPageBtn");
			Assert.True(OnIntro(player, 2));
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 3));

			// Skip the first speech, the second, then the intro's button goes to the 3D page; Home brings the map back.
			player.Wait(2.5f);
			player.Execute("tap 2DScene/2DSceneSkipBtn");
			player.Wait(0.5f);
			player.Execute("tap 2DScene/2DSceneSkipBtn");
			Assert.Contains("Endof2DScene", Host.Logs);
			player.Wait(0.5f);
			player.Execute("tap 2DScene/2DSceneSkipBtn");
			Assert.True(player.WaitUntil(() => GameObject.Find("MapBtn") != null, 3f));
			Assert.True(Book.CurPageScrt.IsStart);
			player.Execute("tap MapBtn");
			Assert.True(player.WaitUntil(() => TbWonderLandMap.WonderLandMap.IsViewing, 1f));
			MapGo(player, 2);
			Assert.True(OnIntro(player, 2));
			Assert.Equal(new[] { 1, 3, 2 }, new[] { 1, 2, 3 }.Select(n => Count("Page " + n + " is created")));
			Assert.Equal("2/0/0/0/-1/-1/-1/-1/-1/-1", PlayerPrefs.GetString("PagePreference"));
			Assert.Empty(Host.Exceptions);
		}

		// The next start reads the progress back: the map opens on page 2 and goes on from there.
		using (var player = PlayerRun.Start("English", "--data", data))
		{
			Assert.True(player.WaitUntil(() => TbWorldManager.WorldManager.WorldState == TBWORLD_STATE.TWS_TITLE, 15f));
			OpenMap(player);
			MapGo(player, 2);
			Assert.True(OnIntro(player, 2));
			Assert.Equal(0, Count("Page 1 is created"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void NextPageLeavesTheTitleAloneAndTurnsPage1WhileItsNarratorTalks()
	{
		using (var player = PlayerRun.Boot())
		{
			// At the title the book has no page yet: the button leaves it alone.
			Assert.True(player.WaitUntil(() => GameObject.Find("KeyCamera") != null, 10f));
			player.Execute("tap NextPageBtn");
			player.Wait(1f);
			Assert.Equal(-1, Book.CurPage);
			Assert.DoesNotContain("Skip Page", Host.Logs);
			OpenMap(player);
			MapGo(player, 1);

			// Page 1's tutorial: its narrator talks (outside any story object) while its notice is up; the page turns,
			// the caption goes, and the notice runs out on page 2's intro.
			Assert.True(player.WaitUntil(() => Book.CurPage == 1 && UI.m_goCaptionRoot.activeSelf, 40f));
			player.Wait(2f);
			Assert.True(UI.m_goCaptionRoot.activeSelf);
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 2));
			Assert.False(UI.m_goCaptionRoot.activeSelf);
			player.Wait(5f);
			Assert.Equal(2, Book.CurPage);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AJumpFromPage2BackToPage1ThenTurnsOnToPage2()
	{
		using (var player = PlayerRun.Boot())
		{
			OpenMap(player);
			MapGo(player, 1);
			Assert.True(OnIntro(player, 1));
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 2));
			// The map's second tap on page 1's button (page 2's game covers the map button in its 3D part).
			Book.GoToPage(1);
			Assert.True(OnIntro(player, 1));
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 2));
			Assert.Equal(2, Count("Page 1 is created"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void Page1sCameraFlightIsNotReportedFinishedUntilItEnds()
	{
		using (var player = PlayerRun.OpenPage(1, "1/-1/-1/-1/-1/-1/-1/-1/-1/-1"))
		{
			// The move onto the page ended with the finish flag raised; the flight through the markers starts anew.
			TbCameraManager cameras = TbWorldManager.WorldManager.CameraManager;
			for (int i = 0; i < 40 && cameras.CameraState != CAMERA_STATE.INTERPOLATE_THROUGH; i++)
				player.Execute(GameObject.Find("2DSceneSkipBtn") != null ? "tap 2DSceneSkipBtn" : "wait 0.5");
			Assert.Equal(CAMERA_STATE.INTERPOLATE_THROUGH, cameras.CameraState);
			Assert.False(cameras.m_bFinishToInterpolate);
			Assert.True(player.WaitUntil(() => cameras.CameraState == CAMERA_STATE.NONE, 15f));
			Assert.True(cameras.m_bFinishToInterpolate);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TurningPastTheLastPageClosesTheBookThenCreditsTheEndAndTheEscapePanel()
	{
		using (var player = PlayerRun.OpenPage(9, "9/0/0/0/0/0/0/0/0/0"))
		{
			Assert.True(player.WaitUntil(() => Book.CurPageScrt.IsStart, 6f));
			player.Execute("tap NextPageBtn");
			Assert.True(player.WaitUntil(() => Book.CurPage == 10 && Book.CurPageScrt.IsStart, 6f));
			Assert.Equal(1, PlayerPrefs.GetInt("LastPage"));
			player.Execute("tap NextPageBtn");
			Assert.True(player.WaitUntil(() => TbEndingCredit.EndingCredit.ISViewing, 3f));
			Assert.True(Book.IsEndBook);
			Assert.False(UI.m_goTheEnd.activeSelf);
			Assert.True(player.WaitUntil(() => UI.m_goTheEnd.activeSelf, 30f));
			Assert.False(TbEndingCredit.EndingCredit.ISViewing);
			Assert.True(player.WaitUntil(() => UI.m_goOnEscapePanel.activeSelf, 4f));
			Assert.Equal(0f, Time.timeScale);
			Assert.DoesNotContain("Page 11 is created", Host.Logs);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void J6_CaptionsFollowTheirVoiceClipsASkipEndsTheSpeechAndThe3DPageStartsOnce()
	{
		using (var player = PlayerRun.Boot())
		{
			OpenMap(player);
			MapGo(player, 1);
			Assert.True(OnIntro(player, 1));
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 2));
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 3));

			TbIllustNarrator[] captions = UnityEngine.Object.FindObjectOfType<TbIllustSceneA>().GetComponentsInChildren<TbIllustNarrator>(true);
			Assert.Equal(2, captions.Length);
			Assert.True(player.WaitUntil(() => captions[0].gameObject.activeSelf, 3f));
			Assert.False(captions[1].gameObject.activeSelf);
			Assert.Equal(4f, captions[0].ViewingTime, 2);
			player.Wait(3.8f);
			Assert.False(captions[1].gameObject.activeSelf);
			Assert.True(player.WaitUntil(() => captions[1].gameObject.activeSelf, 0.4f));
			Assert.Equal(3f, captions[1].ViewingTime, 2);

			// The skip button ends the second speech at once; the intro then waits 5 s for the button.
			player.Wait(1f);
			player.Execute("tap 2DScene/2DSceneSkipBtn");
			Assert.Contains("Endof2DScene", Host.Logs);
			player.Wait(4.5f);
			Assert.True(Book.CurPageScrt.GetShowIllust());
			Assert.True(player.WaitUntil(() => Book.CurPageScrt.IsStart, 1f));
			Assert.False(Book.CurPageScrt.GetShowIllust());
			player.Wait(2f);
			Assert.Equal(1, Count("drawing Scene"));
			Assert.Null(UnityEngine.Object.FindObjectOfType<TbIllustSceneA>());
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void J22_TheLiteBookClosesAfterPage2AndOffersTheFullVersion()
	{
		using (var player = PlayerRun.Boot("lite-English"))
		{
			OpenMap(player);
			MapGo(player, 3);
			player.Wait(1f);
			Assert.Equal(-1, Book.CurPage);
			MapGo(player, 1);
			Assert.True(OnIntro(player, 1));
			player.Execute("tap NextPageBtn");
			Assert.True(OnIntro(player, 2));
			player.Execute("tap NextPageBtn");
			Assert.True(player.WaitUntil(() => UI.m_goBuyFullVersionPanel.activeSelf, 4f));
			Assert.True(Book.m_goBook.animation.IsPlaying("close") == false);
			player.Execute("tap NextPageBtn");
			player.Wait(3f);
			Assert.Equal(2, Book.CurPage);
			Assert.DoesNotContain("Page 3 is created", Host.Logs);

			player.Execute("tap RateBtn");
			player.Execute("tap DownloadFullBtn");
			Assert.Equal(new[] { "market://details?id=com.sample.aliceinwllite", "market://details?id=com.sample.aliceinwl" }, Application.OpenedURLs);
			Assert.False(player.HasQuit);
			player.Execute("tap CloseBtn");
			Assert.True(player.HasQuit);
			Assert.Empty(Host.Exceptions);
		}
	}
}
