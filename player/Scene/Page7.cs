// Page 7, the Cheshire Cat's wood: the cat's gesture game. StartPage adds TbCheshireCatGame to "Event_1" and starts
// "StoryMove_start" (Page7Story.cs); when it has finished, the page starts the game. The game looks up
// "AliceMove" and "CheshireMove" (each with TbCameraSceneControl; "stage_1".."stage_6" are TbNPCStartPoints with their
// TbNPCControlPoint chains: 1-4 the rounds' motions, run, jump, dance and shaketail, 5 the replay of all four side by
// side, 6 the result preview's dance) and "cameraTrans" (the transform it moves the camera to), and in its Start
// collects the active "CheshireGame"-tagged hints "finger_run", "finger_jump", "finger_dance" and "finger_shaketail"
// (a finger drawing the gesture: Animation with a 1.5 s clip; it plays twice before the input opens), in front of
// the game camera at (0, 1.2, 2.5), which looks along -z. It places its characters, Alice (2) and the cat (12, on a
// branch), itself; the rounds' start points stand where it puts them. Next leaves the game for "StoryMove_end"
// (Page7Story.cs), and the page ends when it has finished.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		/// <summary>A motion of a chain: where (local to the start point), how long; a stand point holds its place.</summary>
		private struct Step
		{
			public string Motion; public Vector3 To; public float Time; public bool Stand;
			public Step(string motion, float time) { Motion = motion; To = Vector3.zero; Time = time; Stand = true; }
			public Step(string motion, Vector3 to, float time) { Motion = motion; To = to; Time = time; Stand = false; }
		}

		/// <summary>
		/// The four rounds' motions: a run out along the branch and back (a walking chain's first point is only its origin:
		/// StartMove begins at the next), a jump, a dance, a tail shake.
		/// </summary>
		private static readonly Step[][] s_cheshireRounds =
		{
			new[] { new Step("run", Vector3.zero, 0.1f), new Step("run", new Vector3(0.6f, 0f, 0f), 0.5f), new Step("run", new Vector3(-0.6f, 0f, 0f), 1f), new Step("run", Vector3.zero, 0.5f) },
			new[] { new Step("jump", 1.2f), new Step("idle", 0.5f) },
			new[] { new Step("dance", 2.5f) },
			new[] { new Step("shaketail", 2.5f) },
		};

		partial void BuildPage7(GameObject page)
		{
			GameObject evt = page.transform.Find("Event_1").gameObject;
			Vector3 alice = new Vector3(-1f, 0.5f, -0.8f), cat = new Vector3(1.14f, 1.55f, -1.3f);
			BuildCheshireMoves(evt, "AliceMove", 2, alice, new Vector3(-0.8f, 0.5f, -2f));
			BuildCheshireMoves(evt, "CheshireMove", 12, cat, new Vector3(0.8f, 0.5f, -2f));
			Child(evt, "cameraTrans");

			string[] hints = { "finger_run", "finger_jump", "finger_dance", "finger_shaketail" };
			foreach (string name in hints)
			{
				GameObject hint = Child(evt, name, new Vector3(0f, 1.2f, 1.5f));
				hint.tag = "CheshireGame";
				hint.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
				Panel(hint);
				Anim(hint, (name, 1.5f));
			}

			BuildPage7Story(page);

			// The clips the game plays on its characters.
			Loop(Anim(CharacterBody(2), ("dance", 2f), ("shaketail", 1f), ("win", 2f)), "dance", "shaketail");
			Loop(Anim(CharacterBody(12), ("dance", 2f), ("shaketail", 1f), ("pleasure", 2f), ("idle_1_stretch", 2f)), "dance", "shaketail");
		}

		/// <summary>
		/// One character's move object: stage_1..4 at its game place, stage_5 (the replay, all four motions in turn) beside
		/// the other character in the clearing, stage_6 (the preview) a dance at its game place.
		/// </summary>
		private static void BuildCheshireMoves(GameObject evt, string name, int character, Vector3 place, Vector3 replay)
		{
			GameObject moves = Child(evt, name, typeof(TbCameraSceneControl));
			List<Step> all = new List<Step>();
			for (int i = 0; i < 4; i++)
			{
				BuildCheshireStage(moves, "stage_" + (i + 1), character, place, s_cheshireRounds[i]);
				all.AddRange(s_cheshireRounds[i]);
			}
			BuildCheshireStage(moves, "stage_5", character, replay, all.ToArray());
			BuildCheshireStage(moves, "stage_6", character, place, new[] { new Step("dance", 3f) });
		}

		private static void BuildCheshireStage(GameObject moves, string name, int character, Vector3 at, Step[] steps)
		{
			TbNPCStartPoint start = Child(moves, name, at).AddComponent<TbNPCStartPoint>();
			start.m_iCharacterID = character;
			TbNPCControlPoint prev = null;
			for (int i = 0; i < steps.Length; i++)
			{
				Step s = steps[i];
				TbNPCControlPoint point = Child(start.gameObject, s.Motion + "_" + (i + 1), s.To).AddComponent<TbNPCControlPoint>();
				point.m_strMotion = s.Motion;
				point.m_fTime = s.Time;
				point.m_bStand = s.Stand;
				point.m_strText = new List<string>();
				point.m_iCameraMode = 4;
				if (prev == null) start.m_head = point; else prev.m_next = point;
				prev = point;
			}
		}
	}
}
