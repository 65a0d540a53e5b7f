// Page 2's cave fall (TbCaveGame) and page 5's caterpillar smoke (TbLarvaGame), each reached from the player's start
// through the map with a save that has reached the page, played with taps and drags.
using System.Collections.Generic;
using Player;
using UnityEngine;
using Xunit;

public class CaveLarvaTests
{
	/// <summary>
	/// Boots to the title with a save that has reached the page (map button index + 1), taps the key prompt, the map's
	/// page button twice and the intro's skip button twice, to the game's manual.
	/// </summary>
	private static GamePlayer ToPage(int mapButton)
	{
		GamePlayer player = PlayerRun.Boot("English");
		TbWorldManager.WorldManager.BookManager.SetCurrentPagePreference(mapButton + 1);
		Assert.True(player.WaitUntil(() => TbWorldManager.WorldManager.TitleManager.m_keyCamera.gameObject.activeSelf, 10f));
		player.Execute("tap 640 400");
		Assert.True(player.WaitUntil(() => TbWonderLandMap.WonderLandMap.IsViewing, 5f));
		player.Wait(1f);
		player.Execute("tap " + mapButton);
		player.Execute("tap " + mapButton);
		Assert.True(player.WaitUntil(() => TbWorldManager.WorldManager.BookManager.CurPageScrt != null && TbWorldManager.WorldManager.BookManager.CurPageScrt.GetShowIllust(), 5f));
		player.Wait(3f);
		player.Execute("tap 2DSceneSkipBtn");   // skips the speech
		player.Wait(0.5f);
		player.Execute("tap 2DSceneSkipBtn");   // goes to the 3D page
		Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 1f));
		return player;
	}

	private static float FlightTime(TbCaveMoveObject obj) { return SceneBuilder.Get<float>(obj, "m_fTime"); }

	[Fact]
	public void CaveFallIsLostToHitsThenRetriedAndWonByBlocking()
	{
		using (GamePlayer player = ToPage(1))
		{
			TbBookManager book = TbWorldManager.WorldManager.BookManager;
			TbCaveGame game = (TbCaveGame)book.CurPageScrt.m_currentEvent;
			Assert.Equal("Player", game.Player.tag);
			player.Execute("tap 02-startBtn");

			// Object 1: a tap before the last 0.7 s starts a 0.5 s cooldown that refuses the tap inside it.
			Assert.True(player.WaitUntil(() => game.m_curBookScrt != null && FlightTime(game.m_curBookScrt) > 4.9f, 8f));
			TbCaveMoveObject obj = game.m_curBookScrt;
			player.Execute("tap 640 400");
			Assert.True(player.WaitUntil(() => FlightTime(obj) > 5.3f, 1f));
			player.Execute("tap 640 400");
			Assert.True(player.WaitUntil(() => Host.Logs.Exists(l => l.StartsWith("Cave hit 1")), 1f));
			Assert.DoesNotContain("hit object", Host.Logs);

			// Object 2: a drag aside dodges it (it aims where she was at its launch); dragged on into the rock, she is hit.
			Assert.True(player.WaitUntil(() => game.m_curBookScrt != null, 2f));
			obj = game.m_curBookScrt;
			player.Execute("drag 640 400 700 400 760 400");
			Assert.InRange(game.Player.transform.position.x, 0.8f, 0.95f);
			Assert.True(player.WaitUntil(() => game.m_curBookScrt == null, 7f));
			Assert.False(Host.Logs.Exists(l => l.StartsWith("Cave hit 2")));
			player.Execute("drag 760 400 900 400");
			Assert.Equal(1.5f, game.Player.transform.position.x, 2);
			Assert.Contains("Cave hit 2", Host.Logs);

			// Object 3 aims at her new place: the third hit loses, with one mushroom.
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Cave result: fail, hits 3"), 9f));
			player.Wait(1f);
			Assert.NotNull(GameObject.Find("01-fail"));
			Assert.Equal(1, book.GetPagePreference(2));

			// Retry: the manual again, Alice back in her place; a tap in each object's last 0.7 s blocks all five.
			player.Execute("tap 02-retrybtn");
			Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 2f));
			Assert.Equal(0f, game.Player.transform.position.x, 2);
			player.Execute("tap 02-startBtn");
			for (int i = 0; i < 5; i++)
			{
				TbCaveMoveObject last = obj;
				Assert.True(player.WaitUntil(() => game.m_curBookScrt != null && game.m_curBookScrt != last && FlightTime(game.m_curBookScrt) > 5.5f, 9f));
				obj = game.m_curBookScrt;
				player.Execute("tap 640 400");
			}
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Cave result: success, hits 0"), 2f));
			Assert.Equal(5, Host.Logs.FindAll(l => l == "hit object").Count);
			Assert.Equal(3, book.GetPagePreference(2));

			// Next: the story goes on to page 3 and the mushrooms are saved.
			player.Wait(1f);
			player.Execute("tap 03-nextbtn");
			Assert.True(player.WaitUntil(() => book.CurPage == 3 && PlayerPrefs.GetString("PagePreference").StartsWith("3/"), 5f));
			Assert.Equal("3", PlayerPrefs.GetString("PagePreference").Split('/')[2]);
			Assert.Empty(Host.Exceptions);
		}
	}

	private static Vector2 Screen(string name) { return GamePlayer.ScreenPointOf(GameObject.Find(name)); }

	[Fact]
	public void CaterpillarShapesAreDrawnRoundTheirJewelsAndMissedWhenLeft()
	{
		using (GamePlayer player = ToPage(4))
		{
			TbBookManager book = TbWorldManager.WorldManager.BookManager;
			TbLarvaGame game = (TbLarvaGame)book.CurPageScrt.m_currentEvent;
			System.Func<string> state = () => SceneBuilder.Get<object>(game, "m_state").ToString();
			player.Execute("tap 02-startBtn");

			// Round 1: the first shape is held while the notice is up, and jewels touched then do not count.
			Assert.True(player.WaitUntil(() => state() == "NOTICE", 4f));
			TbLarvaFader fader = GameObject.Find("smoke_mesh").GetComponent<TbLarvaFader>();
			Assert.False(fader.AutoFade);
			player.Execute("tap jewel_0");
			Assert.Equal(0, SceneBuilder.Get<int>(game, "m_iDrawnCount"));
			Assert.True(player.WaitUntil(() => state() == "INPUT", 5f));
			Assert.True(fader.AutoFade);
			// One stroke round the ring the other way: jewel 0, 5, 4, ... 1.
			List<Vector2> stroke = new List<Vector2> { Screen("jewel_0") };
			for (int i = 5; i >= 1; i--) stroke.Add(Screen("jewel_" + i));
			player.Drag(stroke);
			Assert.Contains("Larva shape drawn", Host.Logs);

			// Round 2: a jewel out of ring order starts the drawing again, so four taps fall short; left, the shape fades.
			Assert.True(player.WaitUntil(() => state() == "INPUT", 5f));
			GameObject shape = GameObject.Find("jewel_0").transform.parent.gameObject;
			foreach (int i in new[] { 0, 2, 3, 4, 5 }) player.Execute("tap jewel_" + i);
			Assert.Equal(4, SceneBuilder.Get<int>(game, "m_iDrawnCount"));
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Larva shape missed"), 12f));
			Assert.True(player.WaitUntil(() => !shape.activeSelf, 2f));

			// Round 3: one tap a jewel, in ring order. Two of three win, with two mushrooms.
			Assert.True(player.WaitUntil(() => state() == "INPUT", 5f));
			for (int i = 0; i < 6; i++) player.Execute("tap jewel_" + i);
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Larva result: 2 of 3"), 3f));
			player.Wait(1f);
			Assert.NotNull(GameObject.Find("01-success"));
			Assert.Equal(2, book.GetPagePreference(5));

			player.Execute("tap 03-nextbtn");
			Assert.True(player.WaitUntil(() => book.CurPage == 6 && PlayerPrefs.GetString("PagePreference").StartsWith("6/"), 5f));
			Assert.Equal("2", PlayerPrefs.GetString("PagePreference").Split('/')[5]);
			Assert.Empty(Host.Exceptions);
		}
	}
}
