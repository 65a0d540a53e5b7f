// TbTestInput's developer keys typed into the player (J24). Keys Z, V and Space on a drawn path are run in
// SketchTests and StoryTests.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

public class DevKeysTests
{
	private static TbWorldManager World { get { return TbWorldManager.WorldManager; } }
	private static TbBookManager Book { get { return World.BookManager; } }

	[Fact]
	public void DeveloperKeysOpenTurnAndEndPagesShowTheMapAndActOnAliceAndAnNpc()
	{
		string data = Path.Combine(Path.GetTempPath(), "player-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(data);
		File.WriteAllText(Path.Combine(data, "prefs.txt"), "s\tPagePreference\t2/0/0/0/0/0/0/0/0/0\n");
		Host.EchoLogs = false;
		using (GamePlayer player = new GamePlayer(PlayerOptions.Parse(new[] { "English", "--data", data })))
		{
			player.Start();
			Assert.True(player.WaitUntil(() => GameObject.Find("DownloadBtn") != null, 5f));
			player.Execute("tap DownloadBtn");
			Assert.True(player.WaitUntil(() => World.TitleManager.m_keyCamera.gameObject.activeInHierarchy, 40f));

			// T opens the book at the saved page (PagePreference slot 0), as Continue does.
			player.Execute("key T");
			Assert.True(player.WaitUntil(() => Book.CurPageScrt != null && Book.CurPageScrt.GetShowIllust(), 8f));
			Assert.Equal(2, Book.CurPage);
			Assert.Contains("Page 2 is created", Host.Logs);

			// N ends the page while its intro shows: the book turns to page 3; B turns back from page 3's intro.
			player.Execute("key N");
			Assert.True(player.WaitUntil(() => Book.CurPage == 3 && Book.CurPageScrt != null && Book.CurPageScrt.GetShowIllust(), 5f));
			TbPage page3 = Book.CurPageScrt;
			player.Execute("key B");
			Assert.True(player.WaitUntil(() => Book.CurPage == 2 && Book.CurPageScrt != null && Book.CurPageScrt.GetShowIllust(), 5f));
			Assert.True(page3 == null);
			Assert.Single(UnityEngine.Object.FindObjectsOfType(typeof(TbPage)));
			Assert.True(player.WaitUntil(() => UnityEngine.Object.FindObjectsOfType(typeof(TbIllustSceneA)).Length == 1, 3f));
			Assert.False(World.SketchManager.m_goGestureButton.activeSelf);

			// U shows the map over the page; two taps on page 9's button go there.
			TbWonderLandMap map = TbWonderLandMap.WonderLandMap;
			player.Execute("key U");
			Assert.True(player.WaitUntil(() => map.IsViewing, 2f));
			player.Wait(1f);
			player.Execute("tap 8");
			player.Execute("tap 8");
			Assert.True(player.WaitUntil(() => Book.CurPage == 9 && Book.CurPageScrt != null && Book.CurPageScrt.IsStart, 5f));
			Assert.True(player.WaitUntil(() => Book.CurPageScrt.FinishedStory && World.SketchManager.SketchState == TBSKETCH_STATE.TSS_PATH, 25f));
			Assert.False(map.gameObject.activeSelf);

			// J: Alice, on the path drawn, jumps.
			player.Execute("drag 100 300 400 350 700 250 1000 350 1200 300");
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			Assert.True(alice.gameObject.activeInHierarchy);
			player.Execute("key J");
			Assert.True(alice.animation.IsPlaying("jump"));
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("jump end"), 2f));

			// C: the sister (NPC 10) with her three lines; when she says them, End stops her.
			player.Execute("key C");
			TbNPCharacter sister = World.CharacterManager.m_characterList.OfType<TbNPCharacter>().Last(c => c.m_iCharacterID == 10);
			Assert.True(sister.m_bUse);
			TbCharacterTalk talk = sister.GetComponent<TbCharacterTalk>();
			Assert.Equal(new[] { "안녕? 난 앨리스의 언니", "이 게임에 주인공 보정이란 없지", "내가 히로인이었던 거야!" }, talk.m_strMessage);
			player.Step();
			talk.StartTalk();
			player.Wait(0.5f);
			Assert.True(talk.IsTalking);
			player.Execute("key End");
			Assert.False(talk.IsTalking);

			// G: strokes are read as gestures; P: a break in the log.
			player.Execute("key G");
			player.Execute("drag 200 400 1000 400");
			Assert.Contains("Gesture : walk", Host.Logs);
			player.Execute("key P");
			Assert.Contains("Debug.Break", Host.Logs);

			// N on the page's 3D part turns to page 10. V on a path drawn there: gesture mode with the sketch camera;
			// B ends it and turns back to page 9.
			player.Execute("key N");
			Assert.True(player.WaitUntil(() => Book.CurPage == 10 && Book.CurPageScrt != null && Book.CurPageScrt.IsStart, 5f));
			Assert.True(player.WaitUntil(() => Book.CurPageScrt.FinishedStory && World.SketchManager.SketchState == TBSKETCH_STATE.TSS_PATH, 25f));
			player.Execute("drag 100 300 400 350 700 250 1000 350 1200 300");
			player.Execute("key V");
			Assert.True(player.WaitUntil(() => World.SketchManager.m_sketchCameraScrt.Camera.enabled, 3f));
			Assert.True(World.SketchManager.m_goGestureButton.activeSelf);
			player.Execute("key B");
			Assert.False(World.SketchManager.m_goGestureButton.activeSelf);
			Assert.True(player.WaitUntil(() => Camera.main != null && !World.SketchManager.m_sketchCameraScrt.Camera.enabled, 3f));
			Assert.True(player.WaitUntil(() => Book.CurPage == 9 && Book.CurPageScrt != null, 5f));
			Assert.Empty(Host.Exceptions);
		}
	}
}
