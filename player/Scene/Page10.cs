// Page 10, the riverbank: the last page, a story page without an intro (TbBookManager.StartPage plays
// "StoryMove_start" at once). Alice (the NPC, character 2) wakes on her sister's (10) lap; the sister walks up and
// speaks, Alice answers. The camera turns to Alice (3), follows the sister (1), moves to a close pose (2), then stops
// (5). The book is turned on from here by the player (its next-page controls).
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		partial void BuildPage10(GameObject page)
		{
			GameObject scene = page.transform.Find("Scene_010").gameObject;
			scene.AddComponent<TbCameraSceneControl>();

			GameObject start = StoryEvent(page, "StoryMove_start");
			Transform close = CameraPose(start, "CameraClose", new Vector3(0f, 3f, 5f), new Vector3(20f, 180f, 0f));
			TbNPCStartPoint alice = StartPoint(start, "AliceStart", 2, new Vector3(-1f, 0f, 0f), 1f);
			TbNPCStartPoint sister = StartPoint(start, "SisterStart", 10, new Vector3(3f, 0f, -2f), 1f);

			Point(alice, "Alice_Sleep", "idle_head_down", 5.5f, camera: 3);
			Point(alice, "Alice_Wake", "idle", 3f, camera: 2, line: "Oh, I've had such a curious dream!", voiceSeconds: 2f).m_cameraTrans = close;
			Point(alice, "Alice_End", "idle", 1f, camera: 5);

			Point(sister, "Sister_Wait", "idle", 0.5f);
			Follow(Point(sister, "Sister_Walk", "walk", 2.5f, new Vector3(-2f, 0f, 2f)), 1, 4f, 2f, 2f);
			TbNPCControlPoint call = Point(sister, "Sister_Call", "idle", 2.5f, line: "Wake up, Alice dear! Why, what a long sleep you've had!", voiceSeconds: 2.5f);
			call.m_vDirection = new Vector3(-1f, 0f, 0f);
			Point(sister, "Sister_Listen", "idle", 3f);
		}
	}
}
