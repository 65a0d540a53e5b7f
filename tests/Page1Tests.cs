// Page 1 from the player's start on a fresh save: the tutorial (J10: the path, the gestures walk, run and jump, the
// stepping stones timed by TbTimingController) and the rabbit race (J11: Alice's last hop lands in the trigger
// "Event_01", the "FollowRabbit" board, the count-in, the timed race and its stones, the page's end).
using System;
using Player;
using UnityEngine;
using Xunit;

public class Page1Tests
{
	private const string Path = "drag 100 400 400 400 700 400 1000 400 1160 400";
	private const string Walk = "drag 200 400 1000 400";
	private const string Run = "drag 200 400 350 500 500 300 650 500 800 300 950 400";
	private const string Jump = "drag 300 300 450 500 640 560 830 500 980 300";
	private static readonly Vector2 Left = new Vector2(317f, 285f), Right = new Vector2(963f, 285f);

	private static TbWorldManager World { get { return TbWorldManager.WorldManager; } }

	private static TbTutorialGame Tutorial { get { return (TbTutorialGame)World.BookManager.CurPageScrt.m_currentEvent; } }

	private static int Stage { get { return SceneBuilder.Get<int>(Tutorial, "m_iStage"); } }

	private static int Hops(object game) { return SceneBuilder.Get<int>(game, "m_iJumpCnt"); }

	/// <summary>A first run from the title's key prompt through the map (two taps on page button "0") to page 1, the intro skipped, until the path may be drawn.</summary>
	private static GamePlayer ToPage1()
	{
		GamePlayer player = PlayerRun.OpenPage(1, "1/0/-1/-1/-1/-1/-1/-1/-1/-1");
		Assert.True(player.WaitUntil(() => GameObject.Find("2DSceneSkipBtn") != null, 15f));
		player.Execute("tap 2DSceneSkipBtn");
		Assert.True(player.WaitUntil(() => World.SketchManager.SketchState == TBSKETCH_STATE.TSS_PATH, 30f));
		return player;
	}

	private static void Until(GamePlayer player, TUTORIAL_STATE state, int stage, float seconds = 20f)
	{
		// Gestures are read once the tutorial has switched drawing to them, the frame after it asks.
		Assert.True(player.WaitUntil(() => Tutorial.TutorialState == state && Stage == stage
			&& (state != TUTORIAL_STATE.GESTURE || World.SketchManager.SketchState == TBSKETCH_STATE.TSS_GESTURE), seconds));
	}

	/// <summary>Taps a timing button when its ring has shrunk for `at` seconds (the tap is judged on its release frame).</summary>
	private static void Ring(GamePlayer player, TbTimingController timing, bool left, float at, Func<bool> stop = null)
	{
		Func<bool> ready = () => SceneBuilder.Get<bool>(timing, "m_bLeft") == left && SceneBuilder.Get<float>(timing, "m_fTime") >= at - GamePlayer.FrameTime;
		Assert.True(player.WaitUntil(() => ready() || (stop != null && stop()), 5f));
		if (ready()) player.Tap(left ? Left : Right);
	}

	private static bool Shown(string name) { return GameObject.Find(name) != null; }

	/// <summary>The tutorial's straight way through: the path, the three gestures right, four PERFECT hops.</summary>
	private static void PlayTutorial(GamePlayer player)
	{
		player.Execute(Path);
		Until(player, TUTORIAL_STATE.EXPLAIN, 1);
		player.Wait(1f);
		player.Execute("tap 02-startBtn");
		foreach (string gesture in new[] { Walk, Run, Jump })
		{
			int stage = Stage;
			Until(player, TUTORIAL_STATE.GESTURE, stage);
			player.Execute(gesture);
			Until(player, TUTORIAL_STATE.EXPLAIN, stage + 1);
		}
		Until(player, TUTORIAL_STATE.STEPPING, 4);
		TbTimingController timing = Tutorial.GetComponent<TbTimingController>();
		for (int i = 0; i < 4; i++) Ring(player, timing, i % 2 == 0, 1f);
	}

	[Fact]
	public void TutorialAsksForRedrawsRetriesGesturesAndHopsTheStonesToThreeMushrooms()
	{
		using (GamePlayer player = ToPage1())
		{
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			// Too short, then long enough but not ending on the end mark: both are drawn again.
			player.Execute("drag 100 400 400 400");
			player.Execute("drag 100 400 400 400 700 400 1000 400");
			Assert.Equal(2, Host.Logs.FindAll(l => l.StartsWith("Redraw path")).Count);
			Assert.True(Tutorial.m_bIsRedraw);
			Assert.False(Tutorial.m_bIsPlay);
			player.Execute(Path);
			Assert.True(Tutorial.m_bIsPlay);
			Assert.True((alice.transform.position - new Vector3(9.7f, 0f, -0.5f)).magnitude < 0.3f);

			// The manual waits for START; then the straight walk is asked for. Three wrong gestures: RETRY each,
			// and the third sends Alice on anyway.
			Until(player, TUTORIAL_STATE.EXPLAIN, 1);
			player.Wait(2f);
			Assert.Equal(TUTORIAL_STATE.EXPLAIN, Tutorial.TutorialState);
			player.Execute("tap 02-startBtn");
			Until(player, TUTORIAL_STATE.GESTURE, 1);
			for (int i = 0; i < 3; i++)
			{
				Assert.False(alice.m_bInterpolation);
				player.Execute(i == 1 ? Jump : Run);
				player.Wait(0.1f);
				Assert.True(Shown("TutorialRetry"));
			}
			Assert.Equal(TUTORIAL_STATE.MOVE, Tutorial.TutorialState);
			Assert.True(alice.m_bInterpolation);

			// Stage 2 unanswered: after 10 s RETRY, and Alice runs on.
			Until(player, TUTORIAL_STATE.GESTURE, 2);
			float asked = Time.time;
			Until(player, TUTORIAL_STATE.MOVE, 2, 12f);
			Assert.InRange(Time.time - asked, 9.9f, 10.2f);
			Assert.Contains("Time over", Host.Logs);

			// Stage 3: the jump is right (GOOD); Alice jumps over the stone to the path's end.
			Until(player, TUTORIAL_STATE.GESTURE, 3);
			player.Execute(Jump);
			player.Wait(0.1f);
			Assert.True(Shown("TutorialGood"));
			Until(player, TUTORIAL_STATE.STEPPING, 4);
			Assert.True((alice.transform.position - SceneBuilder.Page1PathEnd).magnitude < 0.6f);

			// The stones: PERFECT hops; an early tap is BAD, pausing input 1.5 s (a tap then is not judged); GOOD hops.
			TbTimingController timing = Tutorial.GetComponent<TbTimingController>();
			Ring(player, timing, true, 1f);
			Assert.True(Shown("Perfect"));
			Assert.Equal(0, Hops(Tutorial));
			Ring(player, timing, false, 0.4f);
			Assert.True(Shown("Bad"));
			player.Wait(0.5f);
			player.Tap(Left);
			player.Tap(Right);
			Assert.Equal(0, Hops(Tutorial));
			Assert.True(player.WaitUntil(() => !SceneBuilder.Get<bool>(timing, "m_bPause"), 1.2f));
			Ring(player, timing, true, 0.75f);
			Assert.True(Shown("Good"));
			Assert.Equal(1, Hops(Tutorial));
			Ring(player, timing, false, 1f);
			Ring(player, timing, true, 1f);
			Assert.Equal(3, Hops(Tutorial));
			Assert.False(World.UIManager.m_goTimingControllerPanel.activeSelf);

			// The fourth hop lands on the far bank: three mushrooms, the story's end, and Alice in the race's trigger.
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("game over"), 2f));
			player.Wait(0.2f);
			Assert.True((alice.transform.position - SceneBuilder.Page1Steps[3]).magnitude < 0.01f);
			Assert.Equal(3, World.BookManager.GetPagePreference(1));
			Assert.Contains("Set Event : StoryMove_end", Host.Logs);
			Assert.Contains("Manual Invoked", Host.Logs);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void RabbitRaceFromTheFollowRabbitBoardEndsThePageOnTheFourthHop()
	{
		using (GamePlayer player = ToPage1())
		{
			PlayTutorial(player);
			Assert.True(player.WaitUntil(() => Shown("StoryOKBtn"), 3f));
			player.Wait(1f);
			Assert.Equal("TEST", World.UIManager.m_goStoryAnchor.GetComponentInChildren<UILabel>().text);
			Assert.True(Physics.gravity.y < -9f);

			// OK closes the board and starts the race: Alice small at the start, the rabbit 5% ahead, the count-in.
			player.Execute("tap StoryOKBtn");
			Assert.False(Shown("StoryOKBtn"));
			GameObject go = GameObject.Find("GameTimingTest");
			TbOverheadLadderGame race = go.GetComponent<TbOverheadLadderGame>();
			TbTimingController timing = go.GetComponent<TbTimingController>();
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			TbCharacter rabbit = World.BookManager.CurPageScrt.m_crowdNPCList[1].m_character;
			Transform ground = GameObject.Find("Ground").transform;
			Vector3 start = ground.Find("RunStart").position, end = ground.Find("RunEnd").position;
			Assert.True((start - alice.transform.position).magnitude < 0.01f);
			Assert.Equal(0.2f, alice.transform.localScale.x, 3);
			Assert.True((rabbit.transform.position - Vector3.Lerp(start, end, 0.05f)).magnitude < 0.01f);
			Assert.Equal(-1f, Physics.gravity.y);
			Assert.True(Shown("Ready"));
			Assert.True(player.WaitUntil(() => Shown("Go"), 2.5f));
			Assert.True(player.WaitUntil(() => Shown("TimingSpriteLeft") && SceneBuilder.Get<float>(timing, "m_fTime") > 0f, 1f));

			// Speed: PERFECT +0.3, BAD halves it; a tap on the other side is BAD and leaves the ring running; an
			// untapped ring passes to the other side at 1.3 s ungraded.
			Func<float> speed = () => SceneBuilder.Get<float>(race, "m_fMoveSpeed");
			Ring(player, timing, true, 1f);
			Assert.Equal(0.4f, speed(), 3);
			Ring(player, timing, false, 0.4f);
			Assert.Equal(0.2f, speed(), 3);
			player.Tap(Right);
			Assert.Equal(0.1f, speed(), 3);
			Assert.True(SceneBuilder.Get<bool>(timing, "m_bLeft"));
			Assert.True(player.WaitUntil(() => !SceneBuilder.Get<bool>(timing, "m_bLeft"), 1.5f));
			Assert.Equal(0.1f, speed(), 3);
			// The jump button makes Alice jump while she runs.
			player.Tap(new Vector2(154f, 571f));
			Assert.Contains("jump", Host.Logs);

			// PERFECT taps until she reaches the run's end; the rabbit, sped up by every tap, is there first.
			bool left = false;
			Func<bool> runEnd = () => SceneBuilder.Get<bool>(race, "m_bNextStage");
			while (!runEnd())
			{
				Ring(player, timing, left, 1f, runEnd);
				left = !left;
			}
			Assert.Equal(1f, speed(), 3);
			Assert.True((ground.Find("FinalPos").position - rabbit.transform.position).magnitude < 0.01f);
			Assert.Equal(-1, Hops(race));

			// Four hops over Stone1..3 to FinalPos end the page; the next page saves page 1's three mushrooms.
			left = SceneBuilder.Get<bool>(timing, "m_bLeft");
			for (int i = 0; i < 4; i++)
			{
				Ring(player, timing, left, 1f);
				left = !left;
			}
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("finalize"), 2f));
			Assert.Equal(-9.81f, Physics.gravity.y, 3);
			Assert.True(player.WaitUntil(() => World.BookManager.CurPage == 2 && PlayerPrefs.GetString("PagePreference").StartsWith("2/"), 10f));
			Assert.Equal("2/3/0/-1/-1/-1/-1/-1/-1/-1", PlayerPrefs.GetString("PagePreference"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void J6_ASunLightOnTheIntrosCaptionLeavesItsPanelAndTextInPlace()
	{
		using (GamePlayer player = PlayerRun.OpenPage(1, "1/0/-1/-1/-1/-1/-1/-1/-1/-1"))
		{
			// The first caption's effect map (an inspector list) runs SUN_LIGHT on the caption's own effector.
			TbIllustNarrator narrator = UnityEngine.Object.FindObjectOfType<TbIllustSceneA>().GetComponentsInChildren<TbIllustNarrator>(true)[0];
			TbIllustEffectMap map = new TbIllustEffectMap { EffectorObject = narrator.GetComponent<TbIllustEffector>(), Effect = ILLUST_EFFECT.SUN_LIGHT, EffectDuration = 0.5f };
			SceneBuilder.Set(narrator, "m_effectMapList", new System.Collections.Generic.List<TbIllustEffectMap> { map });
			Assert.True(player.WaitUntil(() => narrator.gameObject.activeSelf, 10f));
			Transform caption = narrator.transform.Find("Caption"), text = narrator.transform.Find("Text");
			Vector3 panel = caption.localScale, panelAt = caption.localPosition, textAt = text.localPosition;

			// After the fade-in, the light and its way back (0.5 s each): the panel keeps its size and both their places.
			player.Wait(1.8f);
			Assert.Equal(panel, caption.localScale);
			Assert.Equal(panelAt, caption.localPosition);
			Assert.Equal(textAt, text.localPosition);
			Assert.Empty(Host.Exceptions);
		}
	}
}
