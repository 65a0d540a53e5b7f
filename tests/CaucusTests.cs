using Guid = System.Guid;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

public class CaucusTests
{
	private static TbBookManager Book { get { return TbWorldManager.WorldManager.BookManager; } }

	/// <summary>
	/// A first run whose saved progress has reached the page (PagePreference slot 0; the pages up to it visited):
	/// the download, the key prompt, then two taps on the page's map button (the first arms the current page).
	/// </summary>
	private static GamePlayer OpenFromMap(int page)
	{
		string[] prefs = new string[10];
		for (int i = 0; i < 10; i++) prefs[i] = i == 0 ? page.ToString() : i <= page ? "0" : "-1";
		GamePlayer player = PlayerRun.OpenPage(page, string.Join("/", prefs));
		Assert.True(player.WaitUntil(() => Book.CurPageScrt.IsStart, 40f));
		return player;
	}

	private static bool Shown(string name) { return GameObject.Find(name) != null; }

	/// <summary>The minimap icon of an animal sits where that animal runs (placed before it moves in the frame).</summary>
	private static void AssertIcon(string icon, Transform runner)
	{
		float d = (Object.FindObjectOfType<TbCocusMinimap>().transform.Find(icon).position - runner.position).magnitude;
		Assert.True(d < 0.2f, icon + " icon is " + d + " off its runner");
	}

	[Fact]
	public void CaucusRaceFromTheMapToALossThenARetryWonSavesMushrooms()
	{
		using (GamePlayer player = OpenFromMap(4))
		{
			TbCaucusGame game = Book.CurPageScrt.m_currentEvent as TbCaucusGame;
			Assert.NotNull(game);
			// The page starts its game: the manual with START.
			Assert.True(player.WaitUntil(() => Shown("02-startBtn"), 10f));
			player.Execute("tap 02-startBtn");
			// The count-down, then the buttons, rank and lap, and the minimap.
			Assert.True(player.WaitUntil(() => Shown("01-counter"), 3f));
			Assert.True(player.WaitUntil(() => Shown("left") && Shown("right") && Shown("jump"), 6f));
			player.Wait(1f);
			AssertIcon("eagle", game.m_eagle.transform);
			AssertIcon("rat", game.m_rat.transform);
			TbCaucusPlayers alice = game.m_alice.GetComponent<TbCaucusPlayers>();

			// No input: Alice runs into the mushroom on her lane and stays stuck while the others run three laps.
			Assert.True(player.WaitUntil(() => Shown("02-retrybtn"), 90f));
			Assert.True(alice.m_bStuckByMushroom);
			Assert.True(Shown("01-fail"));
			Assert.Equal(3, game.m_eagle.GetComponent<TbCaucusPlayers>().m_iTurnningCount);
			Assert.Equal(1, Book.GetPagePreference(4));

			// Retry: the manual again; a tap on "left" takes Alice off the mushroom's lane, and she wins.
			player.Execute("tap 02-retrybtn");
			Assert.True(player.WaitUntil(() => Shown("02-startBtn"), 5f));
			player.Execute("tap 02-startBtn");
			Assert.True(player.WaitUntil(() => Shown("left"), 6f));
			player.Execute("tap left");
			Assert.True(player.WaitUntil(() => Shown("03-nextbtn"), 80f));
			Assert.True(Shown("01-success"));
			Assert.Equal(3, alice.m_iTurnningCount);
			Assert.Equal(3, Book.GetPagePreference(4));

			// Next: the story's end event ends the page; the book turns to page 5 and saves the mushrooms.
			player.Execute("tap 03-nextbtn");
			Assert.True(player.WaitUntil(() => PlayerPrefs.GetString("PagePreference") == "5/0/0/0/3/0/-1/-1/-1/-1", 10f), PlayerPrefs.GetString("PagePreference"));
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void CaucusObstaclesFellSlowOrHoldAliceUnlessSheJumpsOrChangesLane()
	{
		using (GamePlayer player = OpenFromMap(4))
		{
			TbCaucusGame game = Book.CurPageScrt.m_currentEvent as TbCaucusGame;
			Assert.True(player.WaitUntil(() => Shown("02-startBtn"), 10f));
			player.Execute("tap 02-startBtn");
			Assert.True(player.WaitUntil(() => Shown("left"), 6f));
			TbCaucusPlayers alice = game.m_alice.GetComponent<TbCaucusPlayers>();
			Animation anim = game.m_alice.animation;
			// Runs until Alice is past the angle round the track (laps added); true if the falldown clip played on the way.
			System.Func<float, CAUCAS_POS_STATE?, bool> runTo = (angle, lane) =>
			{
				bool fell = false;
				Assert.True(player.WaitUntil(() => { fell |= anim.IsPlaying("falldown"); return alice.m_fTotalAngle >= angle && (lane == null || alice.PlayerPosState == lane); }, 20f), "at " + alice.m_fTotalAngle);
				return fell;
			};

			// A collision of no known kind is refused and neither stops nor slows her.
			Assert.False(alice.CheckCollision("Tree"));
			player.Wait(0.5f);
			Assert.False(alice.m_bActByCollision || anim.IsPlaying("bump"));

			// The left lane passes the mushroom (90 degrees); back on the middle one, the stone (180) fells her.
			player.Execute("tap left");
			Assert.False(runTo(100f, CAUCAS_POS_STATE.LEFT));
			player.Execute("tap right");
			Assert.True(runTo(190f, null));
			// The puddle (270) starts her again from a walk.
			runTo(265f, null);
			Assert.True(player.WaitUntil(() => anim.IsPlaying("walk"), 3f));
			// Next lap the mushroom bumps her and holds her until she changes lane.
			Assert.True(player.WaitUntil(() => alice.m_bStuckByMushroom, 15f));
			player.Wait(0.5f);
			float held = alice.m_fTotalAngle;
			player.Wait(2f);
			Assert.Equal(held, alice.m_fTotalAngle);
			player.Execute("tap left");
			runTo(held + 10f, CAUCAS_POS_STATE.LEFT);
			Assert.False(alice.m_bStuckByMushroom);
			// A jump just before the stone clears it.
			player.Execute("tap right");
			runTo(500f, CAUCAS_POS_STATE.MIDDLE);
			runTo(525f, null);
			player.Execute("tap jump");
			Assert.False(runTo(560f, null));
			Assert.Empty(Host.Exceptions);
		}
	}
}
