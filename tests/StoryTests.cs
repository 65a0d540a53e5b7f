// The 3D pages' story events (J7) and touchable props (J23), from the player: a saved progress opens the pages on
// the map, which is reached from the title's key prompt.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

public class StoryTests
{
	/// <summary>
	/// A first run whose saved progress has reached page 9 (every map page open): boots to the title, answers the
	/// key prompt and taps the page's map button twice, then waits until the page's 3D part has started.
	/// </summary>
	private static GamePlayer OpenPage(int page, bool waitStart = true)
	{
		GamePlayer player = PlayerRun.OpenPage(page, "9/0/0/0/0/0/0/0/0/0");
		if (waitStart) Assert.True(player.WaitUntil(() => Book.CurPageScrt.IsStart, 20f));
		return player;
	}

	private static TbWorldManager World { get { return TbWorldManager.WorldManager; } }
	private static TbBookManager Book { get { return World.BookManager; } }
	private static TbPage Page { get { return Book.CurPageScrt; } }
	private static string Caption { get { return TbUIManager.UIManager.m_goCaptionRoot.activeInHierarchy ? TbUIManager.UIManager.m_goCaptionRoot.GetComponent<TbUIMesh>().m_textMesh.text : null; } }

	private static TbNPCharacter Npc(string name) { return Page.m_startPointList.Select(p => p.m_character).First(c => c.name == name); }

	private static bool VoicePlaying(string clip)
	{
		return World.SoundManager.GetComponentsInChildren<AudioSource>().Any(a => a.clip != null && a.clip.name == clip && a.isPlaying);
	}

	[Fact]
	public void StoryEventsWalkTalkMoveTheCameraAndAliceStartsTheNextEventAtItsTrigger()
	{
		using (GamePlayer player = OpenPage(9))
		{
			// StoryMove_start: each start point has created its character on the point.
			Assert.Equal("StoryMove_start", Page.CurrentStoryObj.name);
			TbNPCharacter rabbit = Npc("Rabbit_Idle"), queen = Npc("Queen");
			Assert.Equal(new Vector3(-3f, 0f, -2f), rabbit.transform.position);

			// The rabbit's first point: camera mode 3 turns to him, his line shows with its voice.
			Assert.True(player.WaitUntil(() => Caption != null && Caption.Contains("Silence in the court!"), 3f));
			Assert.True(VoicePlaying("voice_Rabbit_Silence"));
			Assert.Equal(CAMERA_STATE.INTERPOLATE_TARGET_CHANGE, World.CameraManager.CameraState);
			Assert.Same(rabbit.gameObject, World.CameraManager.Target);

			// The queen walks her waypoint with the camera following her (mode 1).
			Assert.True(player.WaitUntil(() => queen.m_curWayPoint != null && queen.m_curWayPoint.name == "Queen_Walk", 3f));
			player.Wait(1f);
			Assert.Equal(CAMERA_STATE.FOLLOW, World.CameraManager.CameraState);
			Assert.True(queen.transform.position.x < 2.5f);
			Assert.True(player.WaitUntil(() => Caption != null && Caption.Contains("Off with their heads!"), 3f));

			// Her last point moves the camera to the drawing view (mode 2); the event is over.
			Assert.True(player.WaitUntil(() => Page.FinishedStory && World.CameraManager.CameraState == CAMERA_STATE.NONE, 8f));
			Assert.True((Camera.main.transform.position - SceneBuilder.Page9DrawViewPosition).magnitude < 0.01f);
			Assert.True((queen.transform.position - new Vector3(1f, 0f, -2.5f)).magnitude < 1e-4f);
			Assert.Null(Caption);

			// Alice's path across both triggers, then play: she walks into "StoryMove", then "StoryMove_sub1".
			Vector2 a = Camera.main.WorldToScreenPoint(new Vector3(-3f, 0f, 1f)), b = Camera.main.WorldToScreenPoint(new Vector3(3.3f, 0f, 1f));
			player.Execute(string.Format("drag {0} {1} {2} {3}", a.x, a.y, b.x, b.y));
			player.Execute("key Z");
			Assert.True(player.WaitUntil(() => Page.CurrentStoryObj.name == "StoryMove", 3f));
			Assert.Equal("StoryMove_start", Page.m_strPrevEventName);
			Assert.True(player.WaitUntil(() => Caption != null && Caption.Contains("Everything's got a moral"), 1f));
			Assert.True(player.WaitUntil(() => Page.CurrentStoryObj.name == "StoryMove_sub1", 5f));
			Assert.Contains("Sub1 Story start!", Host.Logs);
			Assert.True(player.WaitUntil(() => Page.FinishedStory, 5f));

			// Play again (the character manager's loops pass over the NPCs): Alice walks her path once more, the
			// triggers she has entered stay off, and at the end she is put back at its start.
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			Assert.True(player.WaitUntil(() => alice.m_bFinished, 3f));
			player.Execute("key Space");
			Assert.True(player.WaitUntil(() => alice.m_bInterpolation, 0.5f));
			Assert.True(player.WaitUntil(() => World.CharacterManager.m_bPause, 6f));
			Assert.True((alice.transform.position - new Vector3(-3f, 0f, 1f)).magnitude < 0.3f);
			Assert.Equal("StoryMove_sub1", Page.CurrentStoryObj.name);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void SetEventPassesOverAMissingEventAndAMissingEndEventEndsThePage()
	{
		using (GamePlayer player = OpenPage(9))
		{
			Page.SetEvent("StoryMove_sub4");
			Assert.Equal("StoryMove_start", Page.CurrentStoryObj.name);
			Assert.Contains("No story event : StoryMove_sub4", Host.Logs);

			// Page 9 has no end event: the page ends at once and the book turns to page 10, which plays its own
			// opening event.
			Page.SetEvent("StoryMove_end");
			Assert.True(player.WaitUntil(() => Book.CurPage == 10 && Page != null && Page.IsStart, 5f));
			Assert.Equal("StoryMove_start", Page.CurrentStoryObj.name);
			Assert.Null(Page.m_strPrevEventName);
			Assert.True(player.WaitUntil(() => Caption != null && Caption.StartsWith("Wake up, Alice dear!"), 6f));
			Assert.True(player.WaitUntil(() => Caption != null && Caption.StartsWith("Oh, I've had such"), 4f));
			Assert.True(player.WaitUntil(() => Page.FinishedStory, 5f));
			Assert.Null(Caption);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void OnTheGamePageTheGameStartsAfterTheStoryAndItsEndEventTurnsTheBook()
	{
		using (GamePlayer player = OpenPage(7))
		{
			Assert.Equal("StoryMove_start", Page.CurrentStoryObj.name);
			Assert.True(player.WaitUntil(() => Caption != null && Caption.StartsWith("That depends"), 12f));
			Assert.DoesNotContain("Cheshire Init", Host.Logs);
			Assert.True(player.WaitUntil(() => Host.Logs.Contains("Cheshire Init"), 5f));
			Assert.True(Page.FinishedStory);

			// What the game's GameOver(true) does when its result's Next is pressed (TbCheshireCatGame).
			Page.SetEvent("StoryMove_end");
			TbNPCharacter cat = Npc("CheshireCat");
			Assert.True(player.WaitUntil(() => cat.m_curWayPoint != null && cat.m_curWayPoint.name == "Cat_Gone", 4f));
			Assert.Equal(0.1f, cat.transform.localScale.x, 3);
			Assert.True(player.WaitUntil(() => Book.CurPage == 8, 5f));
			Assert.Contains("Finished Story : StoryMove_end", Host.Logs);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void APropAnswersATapAndAHoldOnlyWhileThe3DPartShows()
	{
		using (GamePlayer player = OpenPage(3, false))
		{
			GameObject fan = GameObject.Find("Fan"), bottle = GameObject.Find("Bottle");
			Func<int> sprays = () => fan.transform.Cast<Transform>().Count(t => t.name.EndsWith("(Clone)"));
			AnimationState flutter = fan.animation["fan_flutter"], grow = bottle.animation["bottle_grow"];

			// While the intro shows, a tap does nothing.
			Assert.True(player.WaitUntil(() => Page.GetShowIllust(), 5f));
			player.Execute("tap Fan");
			Assert.Equal(0, sprays());

			// In the 3D part: a particle, its sound and the clip; another tap within a second is not taken.
			Assert.True(player.WaitUntil(() => Page.IsStart, 20f));
			Assert.True(player.WaitUntil(() => Page.FinishedStory, 20f));
			player.Execute("tap Fan");
			Assert.Equal(1, sprays());
			Assert.Contains(fan.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
			Assert.True(flutter.enabled);
			player.Wait(0.5f);
			player.Execute("tap Fan");
			Assert.Equal(1, sprays());
			player.Wait(1f);
			player.Execute("tap Fan");
			Assert.Equal(2, sprays());

			// A hold plays the bottle's clip forward and holds its end; the release plays it back to the start.
			Input.SetMousePosition(GamePlayer.ScreenPointOf(bottle));
			Input.SetMouseButton(0, true);
			player.Wait(1f);
			Assert.True(grow.enabled && grow.speed == 1f && grow.normalizedTime > 0.4f);
			Assert.True(bottle.GetComponentInChildren<AudioSource>().isPlaying);
			player.Wait(1.5f);
			Assert.Equal(1f, grow.normalizedTime);
			Assert.Equal(0f, grow.speed);
			Input.SetMouseButton(0, false);
			player.Wait(1f);
			Assert.True(grow.speed == -1f && grow.normalizedTime < 0.6f);
			player.Wait(1.5f);
			Assert.False(grow.enabled);

			// With the map shown over the page, neither answers.
			player.Execute("tap MapBtn");
			Assert.True(player.WaitUntil(() => TbWonderLandMap.WonderLandMap.IsViewing, 2f));
			player.Wait(1.5f);
			player.Tap(GamePlayer.ScreenPointOf(fan));
			Assert.Equal(2, sprays());
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void TurningThePageEndsTheTalkOfACharacterFromAnEarlierEvent()
	{
		using (GamePlayer player = OpenPage(9))
		{
			// The rabbit still speaks when the next event starts (as Alice's trigger starts it); the page is turned.
			TbCharacterTalk rabbit = Npc("Rabbit_Idle").GetComponent<TbCharacterTalk>();
			Assert.True(player.WaitUntil(() => rabbit.IsTalking, 3f));
			Page.SetEvent("StoryMove");
			player.Execute("tap NextPageBtn");
			Assert.False(rabbit.IsTalking);
			Assert.Null(Caption);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void OnTheCaucusPageACharacterWithoutARacerPartPassesTheMushroom()
	{
		using (GamePlayer player = OpenPage(4))
		{
			// The developer key C makes the sister (no TbCaucusPlayers); she is put on the mushroom, then off it.
			player.Execute("key C");
			TbNPCharacter sister = World.CharacterManager.m_characterList.OfType<TbNPCharacter>().Last(c => c.m_iCharacterID == 10);
			sister.transform.parent.position = GameObject.Find("Mushroom_01").transform.position;
			player.Wait(0.2f);
			sister.transform.parent.position = new Vector3(0f, 0f, -20f);
			player.Wait(0.2f);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void APropSoundsOnlyTheParticlesWithAClipAndAHoldPlaysItsClipOverTheModelsOwn()
	{
		using (GamePlayer player = OpenPage(3, false))
		{
			GameObject fan = GameObject.Find("Fan"), bottle = GameObject.Find("Bottle");
			Assert.True(player.WaitUntil(() => Page.IsStart, 20f));
			Assert.True(player.WaitUntil(() => Page.FinishedStory, 20f));

			// The fan sprays three particles in turn but has clips for two: the third sprays without a sound.
			TbMediaArtObject prop = fan.GetComponent<TbMediaArtObject>();
			prop.m_bUseConsecutiveParticles = true;
			prop.m_particleArry = new[] { prop.m_particleArry[0], prop.m_particleArry[1], prop.m_particleArry[0] };
			for (int i = 0; i < 3; i++)
			{
				player.Execute("tap Fan");
				player.Wait(1.2f);
			}
			Assert.Equal(3, fan.transform.Cast<Transform>().Count(t => t.name.EndsWith("(Clone)")));
			Assert.Empty(Host.Exceptions);

			// The bottle's Animation has a looping idle of the model's own as its default clip: a hold plays the prop's clip.
			Animation model = bottle.animation;
			model.AddClip(AnimationClip.Blank("bottle_idle", 1f), "bottle_idle");
			model.clip = model.GetClip("bottle_idle");
			AnimationState grow = model["bottle_grow"];
			Input.SetMousePosition(GamePlayer.ScreenPointOf(bottle));
			Input.SetMouseButton(0, true);
			player.Wait(1f);
			Assert.True(grow.enabled && grow.normalizedTime > 0.4f);
		}
	}
}
