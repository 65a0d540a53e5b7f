// Page 8's croquet against the Queen (J17), from the player's start: the map's page button "7" opens page 8, START
// starts TbCroquetGameNew, and the player taps the meters' button (the same rect for the protractor and the power
// gauge) while watching the needle, as a person would.
using System;
using System.IO;
using Player;
using UnityEngine;
using Xunit;

public class CroquetTests
{
	static TbBookManager Book { get { return TbWorldManager.WorldManager.BookManager; } }

	static TbCroquetGameNew Game { get { return UnityEngine.Object.FindObjectOfType<TbCroquetGameNew>(); } }

	static int Score(string who) { return SceneBuilder.Get<int>(Game, "m_i" + who + "Score"); }

	/// <summary>A first run whose prefs hold pages 1-7 played (saved progress), through the title and the map to
	/// page 8's START.</summary>
	static GamePlayer ToPage8()
	{
		GamePlayer player = PlayerRun.OpenPage(8, "8/1/1/1/1/1/1/1/0/-1");
		Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 20f));
		player.Wait(1f);
		player.Execute("tap 02-startBtn");
		return player;
	}

	// The good windows of TbCroquetGameNew.CheckInRange by stage: angle, then power.
	static readonly float[][] s_windows = { new[] { 0.345f, 0.77f, 0.539f, 0.817f }, new[] { 0.425f, 0.695f, 0.585f, 0.771f }, new[] { 0.455f, 0.636f, 0.632f, 0.724f } };

	/// <summary>
	/// Plays Alice's shots until the final result: each tap at the middle of the stage's window (good) or low on the
	/// rising sweep (bad). The needle is read from the protractor, the gauge from the fill the game gives it.
	/// </summary>
	static void Play(GamePlayer player, bool good)
	{
		TbCroquetGameNew game = Game;
		for (float t = 0f; t < 300f && SceneBuilder.Get<CROQUET_STATE_NEW>(game, "m_currentState") != CROQUET_STATE_NEW.GAME_RESULT_VIEW; t += GamePlayer.FrameTime)
		{
			int stage = SceneBuilder.Get<int>(game, "m_iStage");
			float[] w = s_windows[stage - 1];
			TbProtractor needle = SceneBuilder.Get<TbProtractor>(game, "m_protractor");
			TbPowerGauge gauge = SceneBuilder.Get<TbPowerGauge>(game, "m_powerGauge");
			float value = -1f, target = 0f;
			if (needle != null && SceneBuilder.Get<bool>(needle, "m_bStart") && !SceneBuilder.Get<bool>(needle, "m_bPause") && SceneBuilder.Get<bool>(needle, "m_bIncrease"))
			{
				value = SceneBuilder.Get<float>(needle, "m_fValue");
				target = good ? (w[0] + w[1]) / 2f : 0.1f;
			}
			else if (gauge != null && SceneBuilder.Get<bool>(gauge, "m_bReady") && SceneBuilder.Get<bool>(game, "m_bPingPongPower"))
			{
				// The fill shown is the one set before the state timer advanced.
				value = (SceneBuilder.Get<float>(game, "m_fTime") - GamePlayer.FrameTime) / (4 - stage);
				target = good ? (w[2] + w[3]) / 2f : 0.2f;
			}
			if (value >= 0f && Math.Abs(value - target) < 0.02f * (4 - stage))
				player.Execute("tap 994 156");
			else
				player.Step();
		}
		Assert.True(player.WaitUntil(() => GameObject.Find("03-nextbtn") != null, 1f));
	}

	[Fact]
	public void CroquetIsLostWhenAliceMissesThenRetriedAndWonWithTapsInTheWindowsAndNextSavesThreeMushrooms()
	{
		using (GamePlayer player = ToPage8())
		{
			// Stage 1's aim: the needle rises 0 -> 1 in 3 s; a tap sends its value, freezes it and hides its button.
			Assert.True(player.WaitUntil(() => UnityEngine.Object.FindObjectOfType<TbProtractor>() != null, 15f));
			TbProtractor needle = UnityEngine.Object.FindObjectOfType<TbProtractor>();
			player.Wait(0.3f);
			Assert.InRange(SceneBuilder.Get<float>(needle, "m_fValue"), 0.08f, 0.12f);
			player.Execute("tap 994 156");
			Assert.Equal(SceneBuilder.Get<float>(needle, "m_fValue"), Game.m_fAngle);
			player.Wait(1f);
			Assert.False(needle.transform.Find("button").gameObject.activeSelf);
			Assert.InRange(SceneBuilder.Get<float>(needle, "m_fValue"), 0.08f, 0.14f);

			Play(player, false);
			// Each of Alice's shots misses; each stage the Queen's table plays out: long (over the hoop and off the
			// field), short, then through the hoop for 1 point. A ball that leaves the net's trigger as the net hides
			// scores no goal.
			Assert.Equal(5, Host.Logs.FindAll(l => l == "Power Ok : False, Angle OK : False").Count);
			Assert.Equal(2, Host.Logs.FindAll(l => l == "GoalIn!!!!!!!!!!!").Count);
			Assert.Equal(0, Score("Alice"));
			Assert.Equal(2, Score("Queen"));
			Assert.NotNull(GameObject.Find("01-fail"));
			Assert.Equal(1, Book.GetPagePreference(8));

			player.Wait(1f);
			player.Execute("tap 02-retrybtn");
			Assert.True(player.WaitUntil(() => GameObject.Find("02-startBtn") != null, 3f));
			Assert.Equal(0, Score("Queen"));
			Host.Logs.Clear();
			player.Execute("tap 02-startBtn");
			Play(player, true);
			// Alice scores on her first shot of stages 2 and 3 (3 each); the Queen's first shots fly over and out.
			Assert.Equal(3, Host.Logs.FindAll(l => l == "Power Ok : True, Angle OK : True").Count);
			Assert.Equal(6, Score("Alice"));
			Assert.Equal(0, Score("Queen"));
			Assert.NotNull(GameObject.Find("01-success"));
			Assert.Equal(3, Book.GetPagePreference(8));

			player.Wait(1f);
			player.Execute("tap 03-nextbtn");
			Assert.True(player.WaitUntil(() => Book.CurPage == 9, 10f));
			player.Wait(3f);
			Assert.Equal("9/1/1/1/1/1/1/1/3/0", PlayerPrefs.GetString("PagePreference"));
			Assert.Empty(Host.Exceptions);
		}
	}
}
