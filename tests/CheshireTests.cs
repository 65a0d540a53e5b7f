// Page 7, the Cheshire Cat's gesture game (J16), from the player's start: the map opens page 7 (progress saved up to
// page 7), the page's opening story runs and hands over to the game, START, and each round's gesture is typed as a
// finger stroke that TbSketchManager reads.
using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

public class CheshireTests
{
	private static TbCheshireCatGame Game { get { return (TbCheshireCatGame)TbWorldManager.WorldManager.BookManager.CurPageScrt.m_currentEvent; } }

	private static CHESHIRE_GAME_STATE State { get { return SceneBuilder.Get<CHESHIRE_GAME_STATE>(Game, "m_currentState"); } }

	private static int Score { get { return SceneBuilder.Get<int>(Game, "m_iScore"); } }

	/// <summary>The strokes the sketch manager reads as each gesture.</summary>
	private static string Stroke(string gesture)
	{
		switch (gesture)
		{
			case "run": return "drag 200 400 350 500 500 300 650 500 800 300 950 400";
			case "jump": return "drag 300 300 450 500 640 560 830 500 980 300";
			case "dance": return "drag 640 250 780 310 840 400 780 490 640 550 500 490 440 400 500 310 640 250";
			case "shaketail": return "drag 560 400 720 400 560 400 720 400 560 400 720 400";
			default: return "drag 200 400 1000 400";
		}
	}

	private static void WaitState(GamePlayer player, CHESHIRE_GAME_STATE state)
	{
		Assert.True(player.WaitUntil(() => State == state, 40f), "no " + state + " (" + State + ")");
	}

	/// <summary>A first run whose saved progress has reached page 7, through the key prompt and the map to the game's manual.</summary>
	private static GamePlayer ToCheshireManual()
	{
		GamePlayer player = PlayerRun.OpenPage(7, "7/0/0/0/0/0/0/-1/-1/-1");
		Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 30f));
		return player;
	}

	/// <summary>From START to the result: in each round the gesture given (null: none, the round times out).</summary>
	private static void Play(GamePlayer player, params string[] gestures)
	{
		player.Execute("tap 02-startBtn");
		foreach (string gesture in gestures)
		{
			WaitState(player, CHESHIRE_GAME_STATE.GESTURE);
			if (gesture != null) player.Execute(Stroke(gesture));
			Assert.True(player.WaitUntil(() => State != CHESHIRE_GAME_STATE.GESTURE, 6f));
		}
		WaitState(player, CHESHIRE_GAME_STATE.GAME_RESULT);
		Assert.True(player.WaitUntil(() => GameObject.Find("03-nextbtn") != null, 2f));
	}

	[Fact]
	public void CheshireGameRunsFromTheMapToALossRetriesToWinsAndTheStorysEndEvent()
	{
		using (GamePlayer player = ToCheshireManual())
		{
			// The game started once the page's opening story had finished.
			Assert.True(Host.Logs.IndexOf("Finished Story : StoryMove_start") < Host.Logs.IndexOf("Cheshire Init"));
			player.Execute("tap 02-startBtn");

			// Round 1 (run): a stroke during the hint is dropped; a wrong one sounds and leaves the round open until
			// its five seconds run out, a miss.
			WaitState(player, CHESHIRE_GAME_STATE.GESTURE_ANIMATE);
			player.Execute(Stroke("run"));
			WaitState(player, CHESHIRE_GAME_STATE.GESTURE);
			float open = Time.time;
			player.Execute(Stroke("walk"));
			Assert.Equal(CHESHIRE_GAME_STATE.GESTURE, State);
			WaitState(player, CHESHIRE_GAME_STATE.ALICE_DANCING);
			Assert.InRange(Time.time - open, 4.9f, 5.3f);
			Assert.Equal(0, Score);
			Assert.NotNull(GameObject.Find("01-fail"));

			// Rounds 2-4: one right (jump), a wrong one (dance for shaketail): one of four loses, for one mushroom.
			foreach (string gesture in new[] { "jump", null, "dance" })
			{
				WaitState(player, CHESHIRE_GAME_STATE.GESTURE);
				if (gesture != null) player.Execute(Stroke(gesture));
				Assert.True(player.WaitUntil(() => State != CHESHIRE_GAME_STATE.GESTURE, 6f));
			}
			WaitState(player, CHESHIRE_GAME_STATE.GAME_RESULT);
			Assert.Equal(1, Score);
			Assert.NotNull(GameObject.Find("01-fail"));
			Assert.Equal(1, TbWorldManager.WorldManager.BookManager.GetPagePreference(7));

			// Retry starts over from the manual. Two right win, still for one mushroom; three right, for two.
			player.Wait(1f);
			player.Execute("tap 02-retrybtn");
			Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 5f));
			Assert.Equal(0, Score);
			Play(player, "run", null, "dance", null);
			Assert.Equal(2, Score);
			Assert.NotNull(GameObject.Find("01-success"));
			Assert.Equal(1, TbWorldManager.WorldManager.BookManager.GetPagePreference(7));
			player.Wait(1f);
			player.Execute("tap 02-retrybtn");
			Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 5f));
			Play(player, "run", "jump", null, "shaketail");
			Assert.Equal(3, Score);
			Assert.Equal(2, TbWorldManager.WorldManager.BookManager.GetPagePreference(7));

			// Next: the story's end event, then the next page, which saves the mushrooms.
			player.Wait(1f);
			player.Execute("tap 03-nextbtn");
			Assert.Contains("Set Event : StoryMove_end", Host.Logs);
			Assert.True(player.WaitUntil(() => PlayerPrefs.GetString("PagePreference").StartsWith("8/"), 20f));
			Assert.Contains("Finished Story : StoryMove_end", Host.Logs);
			Assert.Equal("8/0/0/0/0/0/0/2/0/-1", PlayerPrefs.GetString("PagePreference"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
