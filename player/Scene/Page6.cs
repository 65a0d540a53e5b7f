// Page 6, the kitchen: the chef's slicing game. StartPage adds TbChefGame to "Event_1", which looks up "Objects"
// (the seven kitchen objects the chef throws: inactive templates with TbSlicingObject, a Rigidbody, a collider and
// a mesh; each throw is a copy of one), "Trailer" (follows the finger while a cut may be made), "Audio" (the
// parent of the game's sound sources) and "EndCameraPos" (where the camera goes when Next leaves the game). The
// game places its characters, Alice (2), the cook (11) and the Duchess's baby (13), and its cameras itself, in
// world coordinates: the throws start at (6.75, 2.94, -4.16) local to "Objects" and freeze at local x -1.8 in
// front of the game camera at (-2.96, 3.07, 0.82), which looks along +x; "Objects" is moved 3.9 along z so that
// they freeze in its view. Next leaves the game for "StoryMove_end", the story's end event: Alice walks out of the
// kitchen, and the page ends when she arrives.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private static readonly string[] s_kitchenObjects = { "pepper", "plate", "pan", "pot", "cup", "kettle", "ladle" };

		partial void BuildPage6(GameObject page)
		{
			GameObject evt = page.transform.Find("Event_1").gameObject;
			GameObject objects = Child(evt, "Objects", new Vector3(0f, 0f, 3.9f));
			foreach (string name in s_kitchenObjects)
			{
				GameObject obj = Child(objects, name);
				Panel(obj);
				obj.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
				obj.AddComponent<BoxCollider>();
				obj.AddComponent<Rigidbody>().isKinematic = true;
				obj.AddComponent<TbSlicingObject>();
				obj.SetActive(false);
			}
			Child(evt, "Trailer");
			Child(evt, "Audio");
			GameObject end = Child(evt, "EndCameraPos", new Vector3(2.3f, 4.6f, 9.2f));
			end.transform.rotation = Quaternion.Euler(7f, 183f, 0f);

			BuildPage6End(page);

			// The clips the game plays on its characters.
			Anim(CharacterBody(2), ("win", 2f));
			Loop(Anim(CharacterBody(11), ("throw_start", 2.5f), ("throw_repeat", 1.5f), ("stir", 2f)), "stir");
			Loop(Anim(CharacterBody(13), ("idle_baby", 2f), ("shake_baby", 2f)), "idle_baby", "shake_baby");
		}

		/// <summary>"StoryMove_end": one start point (Alice, 2) with a walk from the first of its waypoints through two more, under the event's camera control.</summary>
		private static void BuildPage6End(GameObject page)
		{
			GameObject story = Child(page, "StoryMove_end", typeof(TbCameraSceneControl), typeof(TbTalkingController));
			TbNPCStartPoint start = Child(story, "Alice_start", new Vector3(-1f, 0.45f, 2f)).AddComponent<TbNPCStartPoint>();
			start.m_iCharacterID = 2;
			TbNPCControlPoint prev = null;
			Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1.5f), new Vector3(1.5f, 0f, 3.5f) };
			for (int i = 0; i < points.Length; i++)
			{
				TbNPCControlPoint point = Child(start.gameObject, "walk_" + (i + 1), points[i]).AddComponent<TbNPCControlPoint>();
				point.m_strMotion = "walk";
				point.m_fTime = 2f;
				point.m_strText = new List<string>();
				point.m_iCameraMode = 4;
				if (prev == null) start.m_head = point; else prev.m_next = point;
				prev = point;
			}
			story.SetActive(false);
		}
	}
}
