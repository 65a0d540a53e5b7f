// Page 9, the court: a story page without an intro (TbBookManager.StartPage plays "StoryMove_start" at once). The
// White Rabbit (3) calls the court to silence and the Queen (14) walks to her seat and shouts; at the end the camera
// moves over the court (mode 2) and stops there, so Alice's path can be drawn on the ground. Two triggers on the
// ground: walking Alice into "StoryMove" starts the Duchess's (13) event, into "StoryMove_sub1" the Cook's (11).
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		/// <summary>Page 9's camera pose for drawing Alice's path (world).</summary>
		public static readonly Vector3 Page9DrawViewPosition = new Vector3(0f, 12f, 7f);
		public static readonly Vector3 Page9DrawViewEuler = new Vector3(60f, 180f, 0f);

		partial void BuildPage9(GameObject page)
		{
			GameObject scene = page.transform.Find("Scene_09").gameObject;
			scene.AddComponent<TbCameraSceneControl>();
			GameObject triggers = Child(scene, "Triggers");
			EventTrigger(triggers, "StoryMove", new Vector3(-2f, 0.5f, 1f), new Vector3(1f, 1f, 1f));
			EventTrigger(triggers, "StoryMove_sub1", new Vector3(2.5f, 0.5f, 1f), new Vector3(1f, 1f, 1f));

			GameObject start = StoryEvent(page, "StoryMove_start");
			Transform drawView = CameraPose(start, "CameraDrawView", Page9DrawViewPosition, Page9DrawViewEuler);
			TbNPCStartPoint rabbit = StartPoint(start, "RabbitStart", 3, new Vector3(-3f, 0f, -2f), 1f);
			TbNPCStartPoint queen = StartPoint(start, "QueenStart", 14, new Vector3(3f, 0f, -3f), 2f);

			TbNPCControlPoint silence = Point(rabbit, "Rabbit_Silence", "idle", 2.5f, camera: 3, line: "Silence in the court!", voiceSeconds: 2f);
			Point(rabbit, "Rabbit_Step", "run", 1.5f, new Vector3(1f, 0f, 0.5f));
			Point(rabbit, "Rabbit_Wait", "idle", 3f);

			Point(queen, "Queen_Wait", "idle", 1f);
			Follow(Point(queen, "Queen_Walk", "walk", 2.5f, new Vector3(-2f, 0f, 0.5f)), 1, 5f, 2f, 2.5f);
			TbNPCControlPoint shout = Point(queen, "Queen_Shout", "angry", 2.5f, camera: 4, line: "Off with their heads!", voiceSeconds: 2f);
			shout.m_target = silence.transform;
			shout.m_bISCharLookAtOtherChar = true;
			Point(queen, "Queen_Seat", "idle", 1f, camera: 2).m_cameraTrans = drawView;

			GameObject main = StoryEvent(page, "StoryMove");
			TbNPCStartPoint duchess = StartPoint(main, "DuchessStart", 13, new Vector3(-2f, 0f, 3f), 0f);
			Point(duchess, "Duchess_Say", "idle", 2.5f, camera: 3, line: "Everything's got a moral, if only you can find it.", voiceSeconds: 2.5f)
				.m_vDirection = new Vector3(0f, 0f, -1f);
			Point(duchess, "Duchess_Rest", "idle", 0.5f);

			GameObject sub = StoryEvent(page, "StoryMove_sub1");
			TbNPCStartPoint cook = StartPoint(sub, "CookStart", 11, new Vector3(3.5f, 0f, 3f), 0f);
			Point(cook, "Cook_Say", "idle", 2f, camera: 3, line: "Pepper, mostly.", voiceSeconds: 1f);
			Point(cook, "Cook_Rest", "idle", 1f, camera: 5);
		}
	}
}
