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
			// The book opens with its "open" clip, not the title's fall.
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Play book opening"), 5f));
			Assert.True(World.BookManager.m_goBook.animation.IsPlaying("open"));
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
			// The page buttons lie 1 before the map's camera, as laid out, in front of the map 2.8 away.
			Camera cam = GameObject.Find("2DScene Camera").camera;
			Assert.Equal(1f, cam.WorldToViewportPoint(GameObject.Find("0").renderer.bounds.center).z, 3);
			player.Execute("tap 3");
			Assert.Equal(2, map.SelectedPage);
			// A first tap selects a page, a second goes there.
			player.Execute("tap 1");
			Assert.Equal(1, map.SelectedPage);
			Assert.True(GameObject.Find("1").animation.IsPlaying("TickTock"));
			player.Execute("tap 2");
			Assert.Equal(2, map.SelectedPage);
			Assert.DoesNotContain("Page 3 is created", Host.Logs);
			player.Execute("tap 2");
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Page 3 is created"), 5f));
			Assert.True(player.WaitUntil(() => !map.gameObject.activeSelf, 3f));
			// From the page's 3D part the map button brings the map back, and Exit returns to the page.
			// (The intro's skip button skips a speech at a time, then goes to the 3D part.)
			for (int i = 0; i < 40 && GameObject.Find("MapBtn") == null; i++)
				player.Execute(GameObject.Find("2DSceneSkipBtn") != null ? "tap 2DSceneSkipBtn" : "wait 0.5");
			Assert.NotNull(GameObject.Find("MapBtn"));
			player.Execute("tap MapBtn");
			Assert.True(player.WaitUntil(() => map.IsViewing, 2f));
			player.Wait(1f);
			player.Execute("tap ExitBtn");
			Assert.True(player.WaitUntil(() => !map.gameObject.activeSelf && GameObject.Find("MapBtn") != null, 3f));
			Assert.Equal(3, World.BookManager.CurPage);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void EscapePausesUntilNoAndYesQuits()
	{
		using (GamePlayer player = PlayerRun.Boot())
		{
			ToTitle(player);
			// A sound of the pool playing when the pause comes (the BGM is not paused).
			World.SoundManager.Play("EFX_02", true);
			AudioSource effect = GameObject.Find("EFX_02").audio;
			Assert.True(effect.isPlaying);
			player.Execute("key Escape");
			Assert.Equal(0f, Time.timeScale);
			Assert.NotNull(GameObject.Find("EscapePanel"));
			Assert.False(effect.isPlaying);
			player.Execute("tap NoButton");
			Assert.Equal(1f, Time.timeScale);
			Assert.Null(GameObject.Find("EscapePanel"));
			Assert.True(effect.isPlaying);
			// Over the map the panel still takes the taps, and the map is off until it closes.
			player.Execute("tap 640 400");
			player.Wait(2f);
			player.Execute("key Escape");
			player.Execute("tap 0");
			player.Execute("tap 0");
			Assert.Equal(-1, World.BookManager.CurPage);
			player.Execute("tap YesButton");
			Assert.True(player.HasQuit);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void StopAndFadeOutReachTheSourceThatPlaysAClipAndASegmentEndsOnTime()
	{
		using (GamePlayer player = PlayerRun.Boot())
		{
			TbSoundManager sound = World.SoundManager;
			Func<bool> playing = () => sound.GetComponentsInChildren<AudioSource>().Any(a => a.name == "EFX_02" && a.isPlaying);
			// A faded clip leaves a stopped source with its name; played again beside another sound it takes a later one.
			sound.Play("EFX_02", true);
			sound.Play("EFX_04", true);
			sound.FadeOut("EFX_02");
			player.Wait(1f);
			sound.Play("EFX_02", true);
			sound.StopLastSound();
			player.Wait(1f);
			Assert.False(playing());
			sound.Play("EFX_02", true);
			sound.Stop("EFX_02");
			Assert.False(playing());
			// A segment of a 0.5 s clip stops at its own end.
			sound.CreateSound("segment", 0f, 0.2f, 0);
			sound.PlayCont("segment");
			player.Wait(0.3f);
			Assert.False(GameObject.Find("segment").audio.isPlaying);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void SettingsSlidersSetTheVolumesAndTheCheckBoxTurnsBgmOffAndOn()
	{
		using (GamePlayer player = PlayerRun.Boot())
		{
			ToMap(player);
			TbSoundManager sound = World.SoundManager;
			player.Execute("tap OptionBtn");
			GameObject panel = GameObject.Find("SettingPanel");
			Assert.True(player.WaitUntil(() => panel.GetComponent<UIPanel>().alpha == 1f, 1f));
			// The map takes no taps while the settings are up.
			player.Execute("tap 0");
			player.Execute("tap 0");
			// The sliders are 400 px wide, centred on x 640 (main y 520, narration 440, BGM 360).
			player.Execute("tap 540 520");
			Assert.Equal(0.25f, AudioListener.volume, 2);
			player.Execute("drag 640 440 740 440");
			Assert.Equal(0.75f, SceneBuilder.Get<float>(sound, "m_fNarrationVolume"), 2);
			player.Execute("tap 800 360");
			Assert.Equal(0.9f, sound.BGMAudio.audio.volume, 2);
			player.Execute("tap BGMCheckbox");
			Assert.Equal(0f, sound.BGMAudio.audio.volume);
			Assert.Null(GameObject.Find("BGMVolSliderActive"));
			Assert.Equal(0.9f, GameObject.Find("BGMVolSliderDim").GetComponent<UISlider>().sliderValue, 2);
			player.Execute("tap BGMCheckbox");
			Assert.Equal(0.9f, sound.BGMAudio.audio.volume, 2);
			player.Execute("tap SettingCloseBtn");
			Assert.True(player.WaitUntil(() => !panel.activeSelf, 1f));
			player.Execute("tap 0");
			player.Execute("tap 0");
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Page 1 is created"), 5f));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void CreditsMoveThroughTheirStopsAndEndOnAnyKey()
	{
		using (GamePlayer player = PlayerRun.Boot())
		{
			ToTitle(player);
			// The credit button's sprite pulses: over a 4 s cycle it rises to full alpha and falls to 0.4.
			UISprite pulse = GameObject.Find("CreditBtn").transform.Find("Background").GetComponent<UISprite>();
			float lo = 1f, hi = 0f;
			for (int i = 0; i < 120; i++) { player.Step(); lo = Mathf.Min(lo, pulse.color.a); hi = Mathf.Max(hi, pulse.color.a); }
			Assert.True(lo < 0.45f && hi > 0.95f);
			player.Execute("tap CreditBtn");
			TbEndingCredit credits = TbEndingCredit.EndingCredit;
			Assert.True(credits.gameObject.activeSelf && credits.ISViewing);
			Transform cam = credits.transform.Find("CreditCamera");
			Transform[] stops = Enumerable.Range(1, 3).Select(i => credits.transform.Find("credit_set_eng/credit_camera0" + i)).ToArray();
			// 3 s at each stop, then a 1 s slide to the next.
			player.Wait(2.5f);
			Assert.Equal(stops[0].position.x, cam.position.x, 2);
			player.Wait(2f);
			Assert.Equal(stops[1].position.x, cam.position.x, 2);
			player.Wait(4f);
			Assert.Equal(stops[2].position.x, cam.position.x, 2);
			player.Execute("key Return");
			Assert.False(credits.ISViewing);
			Assert.True(player.WaitUntil(() => !credits.gameObject.activeSelf, 1.5f));
			Assert.Empty(Host.Exceptions);
		}
	}
}
