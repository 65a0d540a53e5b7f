// Page 6, the chef's slicing game (J15), from the player's start: the map opens page 6 (progress saved up to
// page 6), the intro is skipped, START, and the kitchen objects are cut with finger strokes across the screen
// point where the chef camera shows each frozen object.
using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

public class ChefTests
{
	private static TbChefGame Game { get { return (TbChefGame)TbWorldManager.WorldManager.BookManager.CurPageScrt.m_currentEvent; } }

	private static int Score { get { return SceneBuilder.Get<int>(Game, "m_iScore"); } }

	private static int Stage { get { return SceneBuilder.Get<int>(Game, "m_iCurStage"); } }

	/// <summary>A first run whose saved progress has reached page 6, through the key prompt and the map to the game's manual.</summary>
	private static GamePlayer ToChefManual()
	{
		GamePlayer player = PlayerRun.OpenPage(6, "6/0/0/0/0/0/-1/-1/-1/-1");
		Assert.True(player.WaitUntil(() => GameObject.Find("2DSceneSkipBtn") != null, 15f));
		player.Execute("tap 2DSceneSkipBtn");
		Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 15f));
		return player;
	}

	/// <summary>The object frozen in front of the player and not yet resolved, or null.</summary>
	private static TbSlicingObject Frozen()
	{
		foreach (TbSlicingObject o in Game.transform.Find("Objects").GetComponentsInChildren<TbSlicingObject>())
			if (o.rigidbody.isKinematic && !o.IsSplit) return o;
		return null;
	}

	private static Vector2 ScreenPoint(TbSlicingObject o)
	{
		return TbWorldManager.WorldManager.CameraManager.CurrentCamera.WorldToScreenPoint(o.collider.bounds.center);
	}

	/// <summary>A vertical stroke through the object's screen point, from below it to above it.</summary>
	private static void Swipe(GamePlayer player, TbSlicingObject o)
	{
		Vector2 p = ScreenPoint(o);
		player.Drag(new[] { new Vector2(p.x, 60f), new Vector2(p.x, 760f) });
	}

	/// <summary>Waits for each object to be open to input and cuts the first `cuts` of them, until the final result.</summary>
	private static void Play(GamePlayer player, int cuts)
	{
		int thrown = 0;
		while (GameObject.Find("03-nextbtn") == null)
		{
			Assert.True(player.WaitUntil(() => GameObject.Find("03-nextbtn") != null ||
				(Game.State == TbChefGame.STATE.INPUT && Frozen() != null), 20f));
			TbSlicingObject o = Frozen();
			if (o == null) break;
			if (thrown++ < cuts) Swipe(player, o);
			else Assert.True(player.WaitUntil(() => !o || !o.rigidbody.isKinematic, 2f));
		}
	}

	[Fact]
	public void ChefGameRunsFromTheMapToALossARetryAWinAndTheStorysEndEvent()
	{
		using (GamePlayer player = ToChefManual())
		{
			Assert.Equal(TbChefGame.STATE.DISPLAY_MANUAL, Game.State);
			player.Execute("tap 02-startBtn");

			// Stage 1: the first object freezes under the notice, which closes input until it ends.
			Assert.True(player.WaitUntil(() => Game.State == TbChefGame.STATE.DISPLAY_NOTICE, 10f));
			TbSlicingObject first = Frozen();
			Swipe(player, first);
			Assert.False(first.IsSplit);
			Assert.True(player.WaitUntil(() => Game.State == TbChefGame.STATE.INPUT, 5f));
			float open = Time.time;
			// A stroke that ends on the object does not cut it; left uncut, it drops 1.5 s after input opened.
			Vector2 p = ScreenPoint(first);
			player.Drag(new[] { new Vector2(p.x, 60f), p });
			Assert.False(first.IsSplit);
			Assert.True(player.WaitUntil(() => !first.rigidbody.isKinematic, 2f));
			Assert.InRange(Time.time - open, 1.4f, 1.7f);
			Assert.Equal(TbChefGame.STATE.WAIT, Game.State);
			Assert.Equal(2, Stage);
			Assert.Equal(0, Score);

			// Three cuts of seven lose, for one mushroom.
			Play(player, 3);
			Assert.Equal(3, Score);
			Assert.NotNull(GameObject.Find("01-fail"));
			Assert.Equal(1, TbWorldManager.WorldManager.BookManager.GetPagePreference(6));

			// Retry starts over from the manual; four cuts win, for two mushrooms.
			player.Wait(1f);
			player.Execute("tap 02-retrybtn");
			Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 5f));
			Assert.Equal(0, Score);
			Assert.Equal(1, Stage);
			player.Execute("tap 02-startBtn");
			Play(player, 4);
			Assert.Equal(4, Score);
			Assert.NotNull(GameObject.Find("01-success"));
			Assert.Equal(2, TbWorldManager.WorldManager.BookManager.GetPagePreference(6));

			// Next: the story's end event, then the next page, which saves the mushrooms.
			player.Wait(1f);
			player.Execute("tap 03-nextbtn");
			Assert.Contains("Set Event : StoryMove_end", Host.Logs);
			Assert.True(player.WaitUntil(() => PlayerPrefs.GetString("PagePreference").StartsWith("7/"), 20f));
			Assert.Contains("Finished Story : StoryMove_end", Host.Logs);
			Assert.Equal("7/0/0/0/0/0/2/0/-1/-1", PlayerPrefs.GetString("PagePreference"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
