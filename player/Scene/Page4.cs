// Page 4's content: the caucus race (TbCaucusGame, which TbBookManager.StartPage adds to "Event_01"). The track
// is a ring of radius 8 round the world origin (TbCaucusPlayers measures laps and ranks by the angle round the
// origin), run counter-clockwise seen from above, starting at +X: TrackPos_1..31 are the 31 distinct points and
// TrackPos_0, 32, 33 repeat 31, 1, 2 so the spline closes (the racers use the segments 1-2 .. 31-32). Alice's
// lanes are 0.8 inside (left) and outside (right) of the middle one. On the middle lane lie a mushroom (90
// degrees round), a stone (180) and a puddle (270), each announced by a notice net 45 degrees before it
// (NoticeNet_3 -> notice 0 mushroom, NoticeNet_2 -> notice 2 stone, NoticeNet_1 -> notice 4 puddle). Under
// "Event_01": MinimapCamera (inactive, looking down), the notice nets (inactive), EndCameraPos, the minimap
// (TbCocusMinimap) and the inactive effect templates the game copies.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		public const float CaucusTrackRadius = 8f;
		public const int CaucusTrackPoints = 34;

		/// <summary>The point at the given angle (degrees, counter-clockwise from +X seen from above) on a ring round the origin.</summary>
		public static Vector3 RingPoint(float radius, float degrees)
		{
			float r = degrees * Mathf.Deg2Rad;
			return new Vector3(radius * Mathf.Cos(r), 0f, radius * Mathf.Sin(r));
		}

		/// <summary>
		/// TrackPos_0..count-1 under parent: count - 3 distinct points on the ring from TrackPos_1, the racers running
		/// the segments 1-2 .. (count-3)-(count-2); TrackPos_0 and the last two repeat the points beside the seam.
		/// </summary>
		public static void TrackPoints(GameObject parent, int count, float radius)
		{
			int distinct = count - 3;
			for (int i = 0; i < count; i++)
				Child(parent, "TrackPos_" + i, RingPoint(radius, (i - 1) * 360f / distinct));
		}

		/// <summary>A trigger box (a static obstacle or notice net), its size in world axes.</summary>
		public static GameObject TriggerBox(GameObject parent, string name, Vector3 position, Vector3 size)
		{
			GameObject go = Child(parent, name, position);
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0f, size.y * 0.5f, 0f);
			box.size = size;
			box.isTrigger = true;
			return go;
		}

		partial void BuildPage4(GameObject page)
		{
			GameObject scene = page.transform.Find("Scene_04").gameObject;
			GameObject ev = page.transform.Find("Event_01").gameObject;

			// The track: tagged "Track", its renderer off until SetPlay shows it.
			GameObject track = Child(page, "Track");
			track.tag = "Track";
			Panel(track).enabled = false;
			TrackPoints(track, CaucusTrackPoints, CaucusTrackRadius);

			// Alice's lane markers (GameObject.Find; TbCaucusPlayers writes world positions into localPosition).
			foreach (string lane in new[] { "PosMiddle", "PosLeft", "PosRight" }) Child(page, lane);

			// Obstacles on the middle lane, low enough to jump (TbNPCharacter.OnTriggerEnter reads their names).
			Vector3 obstacle = new Vector3(0.6f, 0.3f, 0.6f);
			TriggerBox(Child(scene, "Mushrooms"), "Mushroom_01", RingPoint(CaucusTrackRadius, 90f), obstacle);
			TriggerBox(Child(scene, "Stones"), "Stone_01", RingPoint(CaucusTrackRadius, 180f), obstacle);
			TriggerBox(Child(scene, "Puddles"), "Puddle_01", RingPoint(CaucusTrackRadius, 270f), new Vector3(0.6f, 0.05f, 0.6f));

			Camera minimap = Child(ev, "MinimapCamera", new Vector3(0f, 30f, 0f), typeof(Camera)).GetComponent<Camera>();
			minimap.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			minimap.orthographic = true;
			minimap.orthographicSize = CaucusTrackRadius + 2f;
			minimap.cullingMask = 1 << Layer("Cocus Minimap Layer");
			minimap.depth = 6f;
			minimap.gameObject.SetActive(false);

			// Notice nets span all three lanes.
			Vector3 net = new Vector3(2.4f, 2f, 2.4f);
			TriggerBox(ev, "NoticeNet_3", RingPoint(CaucusTrackRadius, 45f), net).SetActive(false);
			TriggerBox(ev, "NoticeNet_2", RingPoint(CaucusTrackRadius, 135f), net).SetActive(false);
			TriggerBox(ev, "NoticeNet_1", RingPoint(CaucusTrackRadius, 225f), net).SetActive(false);

			Child(ev, "EndCameraPos");
			Child(ev, "Minimap", typeof(TbCocusMinimap)).layer = Layer("Cocus Minimap Layer");
			foreach (string effect in new[] { "character_dust", "character_jump", "collision_mushroom", "collision_stone", "collision_puddle" })
				Child(ev, effect).SetActive(false);
		}
	}
}
