// The book as one whole: English from a fresh start in one session of the player, every page reached as a player
// reaches it (its game won, or a story page turned with the page buttons) through page 10 and the end of the book,
// with a turn back from page 3 to page 1, whose race is played again; and the lite book closing after page 2. The
// winning inputs are those of the pages' own tests.
using System;
using System.Globalization;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

public class WholeBookTests
{
	private static TbWorldManager World { get { return TbWorldManager.WorldManager; } }
	private static TbBookManager Book { get { return World.BookManager; } }
	private static TbBasicEvent Game { get { return Book.CurPageScrt.m_currentEvent; } }

	private static bool Shown(string name) { return GameObject.Find(name) != null; }

	private static void Until(GamePlayer player, Func<bool> condition, float seconds, string what)
	{
		Assert.True(player.WaitUntil(condition, seconds), what + " (page " + Book.CurPage + ")");
	}

	private static string Drag(params Vector2[] points)
	{
		return "drag " + string.Join(" ", points.Select(p => p.x.ToString("0", CultureInfo.InvariantCulture) + " " + p.y.ToString("0", CultureInfo.InvariantCulture)));
	}

	/// <summary>Boots the level, answers the key prompt and taps page 1's map button twice.</summary>
	private static GamePlayer ToPage1(string level)
	{
		GamePlayer player = PlayerRun.Boot(level);
		Until(player, () => World.TitleManager.m_keyCamera.gameObject.activeInHierarchy, 30f, "key prompt");
		player.Execute("tap 640 400");
		Until(player, () => TbWonderLandMap.WonderLandMap.IsViewing, 5f, "map");
		player.Wait(2f);
		player.Execute("tap 0");
		player.Wait(1f);
		player.Execute("tap 0");
		return player;
	}

	/// <summary>Waits for the page's intro (or its 3D part) and taps the intro's skip button until the 3D part starts.</summary>
	private static void SkipIntro(GamePlayer player, int page)
	{
		Until(player, () => Book.CurPage == page && Book.CurPageScrt != null && (Book.CurPageScrt.GetShowIllust() || Book.CurPageScrt.IsStart), 20f, "intro");
		player.Wait(1f);
		for (int i = 0; i < 40 && !Book.CurPageScrt.IsStart; i++)
			player.Execute(Shown("2DSceneSkipBtn") ? "tap 2DSceneSkipBtn" : "wait 0.5");
		Until(player, () => Book.CurPageScrt.IsStart, 10f, "3D part");
	}

	/// <summary>A game's result, then its Next, until the book is on the next page.</summary>
	private static void Next(GamePlayer player, int page)
	{
		Until(player, () => Shown("03-nextbtn"), 200f, "result");
		Assert.True(Shown("01-success"), "game lost");
		player.Wait(1f);
		player.Execute("tap 03-nextbtn");
		Until(player, () => Book.CurPage == page, 20f, "next page " + page);
	}

	/// <summary>Taps the timing button of that side when its ring has shrunk for a second (PERFECT).</summary>
	private static void Ring(GamePlayer player, TbTimingController timing, bool left, Func<bool> stop = null)
	{
		Func<bool> ready = () => SceneBuilder.Get<bool>(timing, "m_bLeft") == left && SceneBuilder.Get<float>(timing, "m_fTime") >= 1f - GamePlayer.FrameTime;
		Until(player, () => ready() || (stop != null && stop()), 5f, "ring");
		if (ready()) player.Execute(left ? "tap 317 285" : "tap 963 285");
	}

	/// <summary>Page 1 from its intro: the tutorial (path, walk, run, jump, four stones), the FollowRabbit board and the race, to page 2.</summary>
	private static void PlayPage1(GamePlayer player)
	{
		SkipIntro(player, 1);
		TbTutorialGame tutorial = (TbTutorialGame)Game;
		Func<int> stage = () => SceneBuilder.Get<int>(tutorial, "m_iStage");
		Action<TUTORIAL_STATE, int> until = (state, n) => Until(player, () => tutorial.TutorialState == state && stage() == n
			&& (state != TUTORIAL_STATE.GESTURE || World.SketchManager.SketchState == TBSKETCH_STATE.TSS_GESTURE), 30f, "tutorial " + state + " " + n);
		Until(player, () => World.SketchManager.SketchState == TBSKETCH_STATE.TSS_PATH, 30f, "path");
		player.Execute("drag 100 400 400 400 700 400 1000 400 1160 400");
		until(TUTORIAL_STATE.EXPLAIN, 1);
		player.Wait(1f);
		player.Execute("tap 02-startBtn");
		foreach (string gesture in new[] { "drag 200 400 1000 400", "drag 200 400 350 500 500 300 650 500 800 300 950 400", "drag 300 300 450 500 640 560 830 500 980 300" })
		{
			int n = stage();
			until(TUTORIAL_STATE.GESTURE, n);
			player.Execute(gesture);
			until(TUTORIAL_STATE.EXPLAIN, n + 1);
		}
		until(TUTORIAL_STATE.STEPPING, 4);
		TbTimingController timing = tutorial.GetComponent<TbTimingController>();
		for (int i = 0; i < 4; i++) Ring(player, timing, i % 2 == 0);

		// Alice's last hop lands in the trigger that opens the board; its OK starts the race (a new GameTimingTest).
		Until(player, () => Shown("StoryOKBtn"), 3f, "FollowRabbit board");
		player.Wait(1f);
		player.Execute("tap StoryOKBtn");
		TbOverheadLadderGame race = UnityEngine.Object.FindObjectsOfType(typeof(TbOverheadLadderGame)).Cast<TbOverheadLadderGame>()
			.Single(g => !SceneBuilder.Get<bool>(g, "m_bEndOfEvent"));
		timing = race.GetComponent<TbTimingController>();
		Until(player, () => Shown("TimingSpriteLeft") && SceneBuilder.Get<float>(timing, "m_fTime") > 0f, 5f, "race");
		Func<bool> runEnd = () => SceneBuilder.Get<bool>(race, "m_bNextStage");
		for (bool left = true; !runEnd(); left = !left) Ring(player, timing, left, runEnd);
		bool side = SceneBuilder.Get<bool>(timing, "m_bLeft");
		for (int i = 0; i < 4; i++, side = !side) Ring(player, timing, side);
		Until(player, () => Book.CurPage == 2, 15f, "page 2");
	}

	/// <summary>Page 2: the cave fall, a tap in each object's last 0.7 s; Next.</summary>
	private static void PlayCave(GamePlayer player)
	{
		SkipIntro(player, 2);
		Until(player, () => Shown("02-startBtn"), 10f, "cave manual");
		player.Execute("tap 02-startBtn");
		TbCaveGame cave = (TbCaveGame)Game;
		TbCaveMoveObject obj = null;
		for (int i = 0; i < 5; i++)
		{
			TbCaveMoveObject last = obj;
			Until(player, () => cave.m_curBookScrt != null && cave.m_curBookScrt != last && SceneBuilder.Get<float>(cave.m_curBookScrt, "m_fTime") > 5.5f, 9f, "cave object");
			obj = cave.m_curBookScrt;
			player.Execute("tap 640 400");
		}
		Until(player, () => Shown("03-nextbtn"), 5f, "cave result");
		player.Wait(1f);
		player.Execute("tap 03-nextbtn");
	}

	/// <summary>Page 8: the meters' button tapped when the needle, then the gauge, is in the middle of its window.</summary>
	private static void PlayCroquet(GamePlayer player)
	{
		float[][] windows = { new[] { 0.345f, 0.77f, 0.539f, 0.817f }, new[] { 0.425f, 0.695f, 0.585f, 0.771f }, new[] { 0.455f, 0.636f, 0.632f, 0.724f } };
		TbCroquetGameNew game = (TbCroquetGameNew)Game;
		for (float t = 0f; t < 300f && SceneBuilder.Get<CROQUET_STATE_NEW>(game, "m_currentState") != CROQUET_STATE_NEW.GAME_RESULT_VIEW; t += GamePlayer.FrameTime)
		{
			int stage = SceneBuilder.Get<int>(game, "m_iStage");
			float[] w = windows[stage - 1];
			TbProtractor needle = SceneBuilder.Get<TbProtractor>(game, "m_protractor");
			TbPowerGauge gauge = SceneBuilder.Get<TbPowerGauge>(game, "m_powerGauge");
			float value = -1f, target = 0f;
			if (needle != null && SceneBuilder.Get<bool>(needle, "m_bStart") && !SceneBuilder.Get<bool>(needle, "m_bPause") && SceneBuilder.Get<bool>(needle, "m_bIncrease"))
			{
				value = SceneBuilder.Get<float>(needle, "m_fValue");
				target = (w[0] + w[1]) / 2f;
			}
			else if (gauge != null && SceneBuilder.Get<bool>(gauge, "m_bReady") && SceneBuilder.Get<bool>(game, "m_bPingPongPower"))
			{
				value = (SceneBuilder.Get<float>(game, "m_fTime") - GamePlayer.FrameTime) / (4 - stage);
				target = (w[2] + w[3]) / 2f;
			}
			if (value >= 0f && Math.Abs(value - target) < 0.02f * (4 - stage)) player.Execute("tap 994 156");
			else player.Step();
		}
	}

	[Fact]
	public void TheEnglishBookIsPlayedFromAFreshStartToItsEndInOneSession()
	{
		using (GamePlayer player = ToPage1("English"))
		{
			PlayPage1(player);
			PlayCave(player);
			Until(player, () => Book.CurPage == 3, 10f, "page 3");

			// Page 3 hides Alice for its story; back through page 2 to page 1, whose race is played again, she is back
			// and her last hop opens the FollowRabbit board once more. Then on to page 4 with the page buttons.
			SkipIntro(player, 3);
			Until(player, () => Book.CurPageScrt.FinishedStory, 40f, "page 3 story");
			player.Execute("tap PrevPageBtn");
			Until(player, () => Book.CurPage == 2 && Book.CurPageScrt != null && Book.CurPageScrt.GetShowIllust(), 10f, "back to page 2");
			player.Execute("tap PrevPageBtn");
			Until(player, () => Book.CurPage == 1 && Book.CurPageScrt != null && Book.CurPageScrt.GetShowIllust(), 10f, "back to page 1");
			PlayPage1(player);
			for (int page = 3; page <= 4; page++)
			{
				Until(player, () => Book.CurPageScrt != null && Book.CurPageScrt.GetShowIllust(), 10f, "intro");
				player.Execute("tap NextPageBtn");
				Until(player, () => Book.CurPage == page, 10f, "page " + page);
			}

			// Page 4: the caucus race, off the mushroom's lane.
			SkipIntro(player, 4);
			Until(player, () => Shown("02-startBtn"), 20f, "caucus manual");
			player.Execute("tap 02-startBtn");
			Until(player, () => Shown("left"), 6f, "lanes");
			player.Execute("tap left");
			Next(player, 5);

			// Page 5: each smoke shape's six jewels in ring order.
			SkipIntro(player, 5);
			Until(player, () => Shown("02-startBtn"), 20f, "caterpillar manual");
			player.Execute("tap 02-startBtn");
			Func<string> larva = () => SceneBuilder.Get<object>(Game, "m_state").ToString();
			for (int round = 0; round < 3; round++)
			{
				Until(player, () => larva() == "INPUT", 20f, "shape");
				for (int i = 0; i < 6; i++) player.Execute("tap jewel_" + i);
				Until(player, () => larva() != "INPUT", 5f, "shape drawn");
			}
			Next(player, 6);

			// Page 6: a stroke up through each object the chef camera shows frozen.
			SkipIntro(player, 6);
			Until(player, () => Shown("02-startBtn"), 20f, "chef manual");
			player.Execute("tap 02-startBtn");
			TbChefGame chef = (TbChefGame)Game;
			Func<TbSlicingObject> frozen = () => chef.transform.Find("Objects").GetComponentsInChildren<TbSlicingObject>().FirstOrDefault(o => o.rigidbody.isKinematic && !o.IsSplit);
			while (!Shown("03-nextbtn"))
			{
				Until(player, () => Shown("03-nextbtn") || (chef.State == TbChefGame.STATE.INPUT && frozen() != null), 20f, "chef object");
				TbSlicingObject o = frozen();
				if (o == null) break;
				float x = World.CameraManager.CurrentCamera.WorldToScreenPoint(o.collider.bounds.center).x;
				player.Execute(Drag(new Vector2(x, 60f), new Vector2(x, 760f)));
				Until(player, () => !o || o.IsSplit || !o.rigidbody.isKinematic, 3f, "cut");
			}
			Next(player, 7);

			// Page 7: the story, then the cat's four gestures, each drawn half a second after it is asked for.
			Until(player, () => Shown("02-startBtn"), 60f, "cat manual");
			player.Execute("tap 02-startBtn");
			foreach (string gesture in new[] { "drag 200 400 350 500 500 300 650 500 800 300 950 400", "drag 300 300 450 500 640 560 830 500 980 300",
				"drag 640 250 780 310 840 400 780 490 640 550 500 490 440 400 500 310 640 250", "drag 560 400 720 400 560 400 720 400 560 400 720 400" })
			{
				Func<CHESHIRE_GAME_STATE> cat = () => SceneBuilder.Get<CHESHIRE_GAME_STATE>(Game, "m_currentState");
				Until(player, () => cat() == CHESHIRE_GAME_STATE.GESTURE, 40f, "gesture asked");
				player.Wait(0.5f);
				player.Execute(gesture);
				Until(player, () => cat() != CHESHIRE_GAME_STATE.GESTURE, 6f, "gesture judged");
			}
			Next(player, 8);

			// Page 8: croquet.
			SkipIntro(player, 8);
			Until(player, () => Shown("02-startBtn"), 20f, "croquet manual");
			player.Wait(1f);
			player.Execute("tap 02-startBtn");
			PlayCroquet(player);
			Next(player, 9);

			// Page 9: after the court's story, Alice walks a path drawn across both triggers; then the page button.
			Until(player, () => Book.CurPageScrt != null && Book.CurPageScrt.FinishedStory && World.SketchManager.SketchState == TBSKETCH_STATE.TSS_PATH
				&& World.CameraManager.CameraState == CAMERA_STATE.NONE, 40f, "court story");
			player.Wait(0.5f);
			player.Execute(Drag(Camera.main.WorldToScreenPoint(new Vector3(-3f, 0f, 1f)), Camera.main.WorldToScreenPoint(new Vector3(3.3f, 0f, 1f))));
			player.Execute("key Z");
			Until(player, () => Book.CurPageScrt.CurrentStoryObj.name == "StoryMove_sub1" && Book.CurPageScrt.FinishedStory, 20f, "Alice's triggers");
			player.Execute("tap NextPageBtn");
			Until(player, () => Book.CurPage == 10, 15f, "page 10");

			// Page 10: its story, then the page button closes the book: credits, The End, the escape panel.
			Until(player, () => Book.CurPageScrt != null && Book.CurPageScrt.FinishedStory, 40f, "page 10 story");
			player.Execute("tap NextPageBtn");
			Until(player, () => TbEndingCredit.EndingCredit.ISViewing, 5f, "credits");
			Until(player, () => World.UIManager.m_goTheEnd.activeSelf, 40f, "The End");
			Until(player, () => World.UIManager.m_goOnEscapePanel.activeSelf, 5f, "escape panel");

			int[] created = Host.Logs.Where(l => l.StartsWith("Page ") && l.EndsWith(" is created")).Select(l => int.Parse(l.Split(' ')[1])).ToArray();
			Assert.Equal(new[] { 1, 2, 3, 2, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, created);
			Assert.Equal("9/3/3/0/3/3/3/3/3/0", PlayerPrefs.GetString("PagePreference"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TheLiteBookSavesPage2sMushroomsWhenItClosesAfterIt()
	{
		using (GamePlayer player = ToPage1("lite-English"))
		{
			Until(player, () => Book.CurPage == 1 && Book.CurPageScrt != null && Book.CurPageScrt.GetShowIllust(), 10f, "page 1");
			player.Execute("tap NextPageBtn");
			PlayCave(player);
			Until(player, () => World.UIManager.m_goBuyFullVersionPanel.activeSelf, 10f, "full version offer");
			Assert.Equal("2/0/3/-1/-1/-1/-1/-1/-1/-1", PlayerPrefs.GetString("PagePreference"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
