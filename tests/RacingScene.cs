// The scene the older race referee (TbRacingRefree) looks up, built under a page as its Unity scene would hold it
// (nothing in the game creates it): the referee on a child of the page (Init takes the page from its parent),
// with "MinimapCamera", "EndCameraPos" and a TbCocusMinimap; its m_goEvent with "NPCs"/Npc1..Npc5 and
// "Position"/PosLeft/PosRight/PosMiddle (at the origin: the movers write world positions into localPosition);
// the page's "Scene_04" with Mushrooms, Puddles and Stones; TrackPos_0..35 on a ring round the origin.
using Player;
using UnityEngine;

public static class RacingScene
{
	public const int TrackPoints = 36;

	/// <summary>Builds the race under the page and makes the referee the page's current event.</summary>
	public static TbRacingRefree Build(TbPage page)
	{
		GameObject root = page.gameObject;
		GameObject scene = SceneBuilder.Child(root, "Scene_04");
		Vector3 size = new Vector3(0.6f, 0.3f, 0.6f);
		SceneBuilder.TriggerBox(SceneBuilder.Child(scene, "Mushrooms"), "Mushroom_01", SceneBuilder.RingPoint(SceneBuilder.CaucusTrackRadius, 90f), size);
		SceneBuilder.TriggerBox(SceneBuilder.Child(scene, "Puddles"), "Puddle_01", SceneBuilder.RingPoint(SceneBuilder.CaucusTrackRadius, 180f), size);
		SceneBuilder.TriggerBox(SceneBuilder.Child(scene, "Stones"), "Stone_01", SceneBuilder.RingPoint(SceneBuilder.CaucusTrackRadius, 270f), size);
		SceneBuilder.TrackPoints(SceneBuilder.Child(root, "RacingTrack"), TrackPoints, SceneBuilder.CaucusTrackRadius);

		GameObject ev = SceneBuilder.Child(root, "RacingEvent");
		ev.SetActive(false);
		Camera minimap = SceneBuilder.Child(ev, "MinimapCamera", new Vector3(0f, 30f, 0f), typeof(Camera)).GetComponent<Camera>();
		minimap.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		minimap.orthographic = true;
		minimap.orthographicSize = 10f;
		minimap.cullingMask = 1 << LayerMask.NameToLayer("Cocus Minimap Layer");
		minimap.gameObject.SetActive(false);
		SceneBuilder.Child(ev, "EndCameraPos");
		SceneBuilder.Child(ev, "Minimap", typeof(TbCocusMinimap)).layer = LayerMask.NameToLayer("Cocus Minimap Layer");
		GameObject npcs = SceneBuilder.Child(ev, "NPCs");
		for (int i = 1; i <= 5; i++) SceneBuilder.Child(npcs, "Npc" + i);
		GameObject position = SceneBuilder.Child(ev, "Position");
		foreach (string lane in new[] { "PosLeft", "PosRight", "PosMiddle" }) SceneBuilder.Child(position, lane);

		TbRacingRefree refree = ev.AddComponent<TbRacingRefree>();
		refree.m_goEvent = ev;
		ev.SetActive(true);
		page.m_currentEvent = refree;
		return refree;
	}
}
