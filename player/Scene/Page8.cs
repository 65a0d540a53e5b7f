// Page 8: croquet against the Queen (TbCroquetGameNew, added by TbBookManager.StartPage to "Event_1"). The page sits
// at the origin and the game places everything in world coordinates: the tee at (0, 0.6, 5), shots fly toward -z,
// goals 1..3 at z 0, -2, -1, the net two units ahead of the ball. The field ("Field", tag CroquetField) is a box
// whose top is y 0.5 from z 7 to z -5.5; a ball that rolls past its end falls and is out (y < -2). The out-of-field
// strips (CroquetField2) line its sides, the barricade "Wall_01" (CroquetBarricade) stands beyond the right one. The hedgehog balls are
// spheres of radius 0.1 with a Rigidbody of mass 1.33 (so the game's impulses of 5..14 give the shots its tables
// intend: a good shot rolls through the stage's goal, a short one stays before it, the Queen's first shot of a
// stage flies over it and off the field); each goal is a trigger 2 wide, 4 high and 0.6 deep around its point, so
// it catches a ball rolling through or dropping through its upper part, not one flying high over it. The net is a
// trigger wall across the field, ground to y 5.6: a shot that stops before it is too short.
// The characters' croquet parts (flamingos, the Queen's rod, the clips the game plays) and the crowd's clips are added
// to their prefabs here; TbGameUIManager's holder 7 (the croquet notices) is filled by CroquetUI from UI.cs.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		/// <summary>Mass of the hedgehog balls (inspector value).</summary>
		public const float CroquetBallMass = 1.33f;

		private static readonly int[] s_croquetCrowd = { 15, 16, 17, 18, 19, 23, 24 };

		partial void BuildPage8(GameObject page)
		{
			GameObject scene = page.transform.Find("Scene_08").gameObject;
			Panel(Child(scene, "Goalpost", new Vector3(0f, 1f, -4f)));
			Block(scene, "Field", "CroquetField", new Vector3(0f, 0f, 0.75f), new Vector3(8f, 1f, 12.5f));
			Block(scene, "Field_Out_L", "CroquetField2", new Vector3(-6f, 0f, 0.75f), new Vector3(4f, 1f, 12.5f));
			Block(scene, "Field_Out_R", "CroquetField2", new Vector3(6f, 0f, 0.75f), new Vector3(4f, 1f, 12.5f));
			Block(scene, "Wall_01", "CroquetBarricade", new Vector3(8.5f, 1f, 0.75f), new Vector3(1f, 2f, 12.5f));

			GameObject ev = page.transform.Find("Event_1").gameObject;
			for (int i = 1; i <= 2; i++)
			{
				GameObject ball = Child(ev, "Hedgehog_ball_" + i, new Vector3(i == 1 ? 0f : 0.5f, 0.6f, 5f));
				Panel(ball).transform.localScale = Vector3.one * 0.2f;
				ball.AddComponent<SphereCollider>().radius = 0.5f;
				Rigidbody rb = ball.AddComponent<Rigidbody>();
				rb.mass = CroquetBallMass;
				rb.useGravity = false;
				ball.AddComponent<TbCroquetObject>().m_iID = i;
				// The Queen's ball waits out of sight until her first turn places it.
				ball.SetActive(i == 1);
			}
			for (int i = 1; i <= 3; i++)
			{
				GameObject goal = Child(ev, "Goal_" + i, new Vector3(0f, 0.5f, i == 1 ? 0f : i == 2 ? -2f : -1f));
				goal.tag = "CroquetGoal";
				BoxCollider box = goal.AddComponent<BoxCollider>();
				box.isTrigger = true;
				box.size = new Vector3(2f, 4f, 0.6f);
				Panel(Child(goal, "Hoop", new Vector3(0f, 0.2f, 0f))).transform.localScale = new Vector3(0.6f, 0.4f, 1f);
				goal.SetActive(i == 1);
			}
			GameObject net = Child(ev, "Net", new Vector3(0f, 3.1f, 3f));
			net.tag = "CroquetNet";
			BoxCollider netBox = net.AddComponent<BoxCollider>();
			netBox.isTrigger = true;
			netBox.size = new Vector3(8f, 5f, 0.5f);
			net.SetActive(false);
			foreach (string effect in new[] { "ball_hit", "ball_bound", "ball_change" })
				Child(ev, effect, typeof(ParticleSystem)).SetActive(false);
			GameObject walking = Child(ev, "walkingHedgehog");
			Panel(walking).transform.localScale = Vector3.one * 0.2f;
			Loop(Anim(walking, ("walk", 1f)), "walk");
			walking.SetActive(false);
			Child(ev, "cameraTrans", new Vector3(0f, 11f, 13f)).transform.rotation = Quaternion.Euler(40f, 180f, 0f);

			// Alice (2) and the Queen (14) play with flamingos; the Queen's rod shows at the end. Their clips: the swing
			// (hit at 0.3 of "swing"), the poses after a shot, and the crowd's reactions.
			foreach (int index in new[] { 2, 14 })
			{
				GameObject body = CharacterBody(index);
				TbNPCharacter npc = body.GetComponent<TbNPCharacter>();
				npc.m_goFlamingo = Child(body, "Flamingo", new Vector3(-0.2f, 0.5f, 0.2f));
				npc.m_goFlamingo.SetActive(false);
				Anim(body, ("swing_ready", 1.5f), ("swing_idle", 1f), ("swing", 1.5f), ("win", 2f), ("lose", 2f), ("pleasure", 2f), ("angry", 2f), ("laugh", 2f));
				Loop(body.GetComponent<Animation>(), "swing_idle");
			}
			TbNPCharacter queen = CharacterBody(14).GetComponent<TbNPCharacter>();
			queen.m_goRod = Child(queen.gameObject, "Rod", new Vector3(0.3f, 0.5f, 0f));
			foreach (int index in s_croquetCrowd)
				Anim(CharacterBody(index), ("worry", 2f), ("surprise", 2f), ("talk", 2f), ("cheer", 2f));
		}

		/// <summary>A tagged static box collider.</summary>
		private static void Block(GameObject parent, string name, string tag, Vector3 position, Vector3 size)
		{
			GameObject go = Child(parent, name, position);
			go.tag = tag;
			go.AddComponent<BoxCollider>().size = size;
		}

		/// <summary>TbGameUIManager's holder 7 (CurrentGameNo of TbCroquetGameNew): its notices, by the game's ViewNotice
		/// ranges: 0-1 before the tutorial aim, 2-3 before its power, 4 after its shot, 5 and 6 before the Queen's and
		/// Alice's first shots of stage 2.</summary>
		private static void CroquetUI(TbGameUITexHolder h)
		{
			h.m_strNoticeArray = new[]
			{
				"Beat the Queen at croquet!\\nHit the hedgehog through the hoop.",
				"Tap the button while the needle\\nis in the red zone to aim.",
				"Well aimed!",
				"Now tap the button while the gauge\\nis in the red zone to set the power.",
				"That is how to play.\\nNow the real game begins!",
				"The Queen plays first.",
				"Your turn, Alice!",
			};
			h.m_fNoticeDisplayTimeArray = new[] { 2f, 2f, 2f, 2f, 2f, 2f, 2f };
		}
	}
}
