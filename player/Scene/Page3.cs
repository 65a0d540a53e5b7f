// Page 3, the pool of tears: a story page (no game; TbBookManager.StartPage hides the player's Alice here and TbPage
// plays "StoryMove_start" once the 3D part starts). The NPC Alice (character 2) cries, grows and shrinks back, walks
// to the Mouse (character 5) and asks her way; the Mouse swims in and answers. Her waypoints go through the camera
// modes: 3 (turn to her), 2 (move to a pose), 4 (keep), 1 (follow), 6 (move while turning to the Mouse), 5 (stop).
// The pool rises (TbObjectControl, with its sound). Two touchable props: the Fan answers a tap, the DRINK ME bottle a
// hold.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		partial void BuildPage3(GameObject page)
		{
			GameObject scene = page.transform.Find("Scene_03").gameObject;
			scene.AddComponent<TbCameraSceneControl>();
			GameObject pool = Child(scene, "PoolOfTears", new Vector3(0f, -0.6f, 0f));
			Panel(pool).transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
			pool.transform.localScale = new Vector3(8f, 6f, 1f);

			MediaArt(scene, "Fan", new Vector3(-3.5f, 0.5f, 2f), true, ("fan_flutter", 1f), "p3_fan_tap_0", "p3_fan_tap_1");
			MediaArt(scene, "Bottle", new Vector3(3.5f, 0.5f, 2f), false, ("bottle_grow", 2f), "p3_bottle_hold");

			GameObject story = StoryEvent(page, "StoryMove_start");
			Transform far = CameraPose(story, "CameraFar", new Vector3(0f, 14f, 16f), new Vector3(40f, 180f, 0f));
			Transform side = CameraPose(story, "CameraSide", new Vector3(6f, 4f, 6f), new Vector3(20f, 225f, 0f));

			TbNPCStartPoint alice = StartPoint(story, "AliceStart", 2, new Vector3(-2f, 0f, 1f), 1.5f);
			TbNPCStartPoint mouse = StartPoint(story, "MouseStart", 5, new Vector3(3f, 0f, -1f), 6f);

			Point(alice, "Alice_Cry", "sad", 3f, camera: 3,
				line: "Curiouser and curiouser! Now I'm opening out like the largest telescope that ever was!", voiceSeconds: 3f);
			TbNPCControlPoint grow = Point(alice, "Alice_Grow", "idle", 2f, camera: 2, line: "Good-bye, feet!", voiceSeconds: 1.5f);
			grow.m_npcEffect = TbNPCControlPoint.NPC_EFFECT.SCALE;
			grow.m_npcEffectSize = 2f;
			grow.m_cameraTrans = far;
			TbNPCControlPoint shrink = Point(alice, "Alice_Shrink", "idle_head_down", 2f);
			shrink.m_npcEffect = TbNPCControlPoint.NPC_EFFECT.REVERT;
			Follow(Point(alice, "Alice_Walk", "walk", 3f, new Vector3(3f, 0f, -1f)), 1, 4f, 2f, 2f);

			Point(mouse, "Mouse_Wait", "idle", 0.5f);
			Point(mouse, "Mouse_Swim", "walk", 3f, new Vector3(-1f, 0f, 0.5f));
			TbNPCControlPoint answer = Point(mouse, "Mouse_Answer", "idle", 3f,
				line: "Who are you, and what are you doing in my pool?", voiceSeconds: 3f);
			answer.m_vDirection = new Vector3(-1f, 0f, 0f);
			Point(mouse, "Mouse_Rest", "idle", 1f);

			TbNPCControlPoint ask = Point(alice, "Alice_Ask", "idle", 2f, camera: 6,
				line: "O Mouse, do you know the way out of this pool?", voiceSeconds: 2f);
			ask.m_vDirection = new Vector3(1f, 0f, -1f);
			ask.m_cameraTrans = side;
			ask.m_CameraTarget = answer.gameObject;
			ask.m_bIsCameraLookAtCharacter = true;
			Point(alice, "Alice_Done", "idle", 1f, camera: 5);

			ObjectMove(story, "PoolControl", pool, ("PoolRise", new Vector3(0f, 0.05f, 0f), 6f, "EFX_42"));
		}
	}
}
