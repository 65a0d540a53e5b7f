// Page 1, the riverbank: the tutorial (TbTutorialGame, which StartPage adds to "Event_01") and the rabbit race
// (TbOverheadLadderGame, which the "FollowRabbit" board starts when Alice reaches the trigger "Event_01").
// The page opens with TbCameraSceneControl's page-1 flight through the "StartCamera" markers "1".."6", turning
// toward "Target"; TbPage starts the tutorial once it has arrived. The tutorial looks up, under "Event_01":
// "Tutorial" with the finger hints it plays (tagged "Tutorial", active until its Init hides them, each with an
// Animation clip), "StepPos" (firstStep..finalStep, the stepping stones' landing points), "Stone" (the stone Alice
// jumps over on her path; inactive until stage 1 shows it), "TouchEnd" (the path's end mark, a BoxCollider child
// the released finger must be over), "JewelPos" (shown with the mark) and "Effects". Its camera
// (CreateTbCameraForScene(1, 1): at (0, 8, 9) looking 40 degrees down toward -z) sees the middle row of the screen
// on the ground at z -0.5, from x +9.7 at its left to -9.3 at its right: the path is drawn from left to right
// across it (a 1280 x 800 drag from 100 400 to 1160 400 gives 39 points, ending on the mark at (-9, 0, -0.5)). The
// stepping stones lead from the mark away from the camera across the brook; the last one, finalStep, is inside
// the trigger "Event_01" on the far bank, so the tutorial's last hop opens the race's board.
// The crowd (TbPage.SetNPCToMap), two rabbits (character 3; the lite levels have characters 0-4 only): [0] the one
// Alice first sees, beside her path's start, which leaves when the tutorial's stage 1 starts (the tutorial's own
// rabbit then runs ahead of Alice), [1] the one waiting at the path's end, shown when the running rabbit gets
// there, and the race's rabbit. The race looks up "Ground" (RunStart, RunEnd, FinalPos) and "Stone" (Stone1..3) by
// name in the scene; they lie beyond the far bank. "StoryMove_end", which the tutorial's end sets, holds the
// rabbit waiting on the far bank (ten minutes), so that the page is ended by the race's last hop.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		/// <summary>The end of the tutorial's path, where the drawing must stop.</summary>
		public static readonly Vector3 Page1PathEnd = new Vector3(-9f, 0f, -0.5f);

		/// <summary>The tutorial's stepping stones, the last on the far bank (inside the trigger "Event_01").</summary>
		public static readonly Vector3[] Page1Steps = { new Vector3(-9f, 0f, -2.5f), new Vector3(-9f, 0f, -4.5f), new Vector3(-9f, 0f, -6.5f), new Vector3(-9f, 0f, -8.5f) };

		partial void BuildPage1(GameObject page)
		{
			GameObject evt = page.transform.Find("Event_01").gameObject;

			GameObject tutorial = Child(evt, "Tutorial");
			foreach (string hint in new[] { "finger_straightwalk", "finger_zigzagwalk", "finger_jump" })
			{
				GameObject finger = Child(tutorial, hint);
				finger.tag = "Tutorial";
				Anim(finger, (hint, 1.5f));
			}

			GameObject steps = Child(evt, "StepPos");
			string[] stepNames = { "firstStep", "secondStep", "thirdStep", "finalStep" };
			for (int i = 0; i < stepNames.Length; i++)
			{
				Child(steps, stepNames[i], Page1Steps[i]);
				Panel(Child(steps, "SteppingStone" + (i + 1), Page1Steps[i])).transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
			}

			GameObject stone = Child(evt, "Stone");
			Panel(stone);
			stone.SetActive(false);

			GameObject touchEnd = Child(evt, "TouchEnd", Page1PathEnd);
			GameObject mark = Child(touchEnd, "EndMark");
			Panel(mark).transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
			mark.AddComponent<BoxCollider>().size = new Vector3(3f, 3f, 1f);

			GameObject jewels = Child(evt, "JewelPos");
			for (int i = 0; i < 4; i++) Panel(Child(jewels, "Jewel" + i, new Vector3(6f - 4.5f * i, 0.3f, -0.5f)));
			jewels.SetActive(false);

			GameObject effects = Child(evt, "Effects");
			Child(effects, "effect_good");
			Child(effects, "effect_retry");

			// Alice's sketch point sits in a mark group of its own, the one the tutorial shows while the path is
			// drawn and hides when Alice starts.
			GameObject alice = CharacterBody(1);
			GameObject sketchPoint = alice.GetComponent<TbAlice>().m_goSketchPoint;
			GameObject sketchMark = Child(alice, "SketchMark");
			sketchPoint.transform.SetParent(sketchMark.transform, false);

			BuildPage1Scene(page);
			BuildPage1End(page);
		}

		/// <summary>The crowd, the trigger "Event_01" on the far bank and the race course beyond it.</summary>
		private static void BuildPage1Scene(GameObject page)
		{
			GameObject scene = page.transform.Find("Scene_01").gameObject;

			// The page's opening camera flies down to the riverbank.
			GameObject startCamera = Child(page, "StartCamera", typeof(TbCameraSceneControl));
			startCamera.tag = "StartCamera";
			for (int i = 1; i <= 6; i++) Child(startCamera, i.ToString(), new Vector3(0f, 24f - 3f * i, 26f - 3.4f * i));
			Child(page, "CameraTarget", new Vector3(0f, 0f, -0.5f)).tag = "Target";

			GameObject crowd = Child(page, "Crowd");
			Crowd(crowd, "Rabbit_crowd_start", 3, new Vector3(10.5f, 0f, -2f));
			Crowd(crowd, "Rabbit_crowd", 3, Page1PathEnd + new Vector3(-1.5f, 0f, -1f));

			GameObject trigger = Child(scene, "Event_01", Page1Steps[3]);
			BoxCollider box = trigger.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(1.5f, 2f, 1.5f);

			// The race: from RunStart to RunEnd, then three stones and the final position.
			GameObject ground = scene.transform.Find("Ground").gameObject;
			RaceMark(ground, "RunStart", new Vector3(-9f, 0f, -11f));
			RaceMark(ground, "RunEnd", new Vector3(-9f, 0f, -31f));
			RaceMark(ground, "FinalPos", new Vector3(-9f, 0f, -39f));
			GameObject stones = Child(scene, "Stone");
			for (int i = 1; i <= 3; i++) Panel(RaceMark(stones, "Stone" + i, new Vector3(-9f, 0f, -31f - 2f * i)));
		}

		/// <summary>A point at a world position under a parent that may be rotated or scaled (the ground is).</summary>
		private static GameObject RaceMark(GameObject parent, string name, Vector3 world)
		{
			GameObject go = Child(parent, name);
			go.transform.position = world;
			return go;
		}

		private static void Crowd(GameObject parent, string name, int character, Vector3 position)
		{
			TbNPCControlPoint point = Child(parent, name, position).AddComponent<TbNPCControlPoint>();
			point.m_bCrowd = true;
			point.m_characterID = character;
			point.m_bOnVisibleCharAtStart = true;
			point.m_strMotion = "idle";
			point.m_strText = new List<string>();
		}

		/// <summary>"StoryMove_end": the rabbit waits on the far bank for ten minutes, then runs off.</summary>
		private static void BuildPage1End(GameObject page)
		{
			GameObject story = Child(page, "StoryMove_end", typeof(TbCameraSceneControl), typeof(TbTalkingController));
			TbNPCStartPoint start = Child(story, "Rabbit_start", Page1Steps[3] + new Vector3(0f, 0f, -1.5f)).AddComponent<TbNPCStartPoint>();
			start.m_iCharacterID = 3;
			TbNPCControlPoint wait = Child(start.gameObject, "wait", Vector3.zero).AddComponent<TbNPCControlPoint>();
			wait.m_bStand = true;
			wait.m_strMotion = "idle";
			wait.m_fTime = 600f;
			wait.m_strText = new List<string>();
			wait.m_iCameraMode = 4;
			TbNPCControlPoint off = Child(start.gameObject, "run_off", new Vector3(0f, 0f, -3f)).AddComponent<TbNPCControlPoint>();
			off.m_strMotion = "run";
			off.m_fTime = 2f;
			off.m_strText = new List<string>();
			off.m_iCameraMode = 4;
			start.m_head = wait;
			wait.m_next = off;
			story.SetActive(false);
		}
	}
}
