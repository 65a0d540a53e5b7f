// Drawing with the finger (TbSketchManager) on a story page: a path Alice walks (J8), gestures recorded as her
// motion sections (J9), and her sections laid out as timeline bars (J25).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

public class SketchTests
{
	private const string Walk = "drag 200 400 1000 400";
	private const string Run = "drag 200 400 350 500 500 300 650 500 800 300 950 400";
	private const string Jump = "drag 300 300 450 500 640 560 830 500 980 300";
	private const string Dance = "drag 640 250 780 310 840 400 780 490 640 550 500 490 440 400 500 310 640 250";
	private const string ShakeTail = "drag 560 400 720 400 560 400 720 400 560 400 720 400";

	private static TbWorldManager World { get { return TbWorldManager.WorldManager; } }

	/// <summary>
	/// A first run whose saved progress has every page open, from the title through the map (two taps on page 9's
	/// button) to page 9, a story page without a game, until drawing is on.
	/// </summary>
	private static GamePlayer OpenPage9()
	{
		GamePlayer player = PlayerRun.OpenPage(9, "1/0/0/0/0/0/0/0/0/0");
		Assert.True(player.WaitUntil(() => World.SketchManager.SketchState == TBSKETCH_STATE.TSS_PATH
			&& World.CameraManager.CameraState == CAMERA_STATE.NONE, 20f));
		return player;
	}

	private static float MaxStep(List<Vector3> points)
	{
		float max = 0f;
		for (int i = 1; i < points.Count; i++) max = Mathf.Max(max, (points[i] - points[i - 1]).magnitude);
		return max;
	}

	[Fact]
	public void DrawnPathIsWalkedByAliceWithTheSketchCameraBeside()
	{
		using (GamePlayer player = OpenPage9())
		{
			Assert.Equal(TBBOOK_STATE.TBS_DRAWING, World.BookManager.BookState);
			player.Execute("drag 400 300 600 350 900 300");
			TbSketchObject path = World.SketchManager.m_curSketchObjScrt;
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			// Ground points 0.5 apart from the path's origin, where Alice now stands.
			Assert.True(path.Count > 15);
			Assert.All(path.m_vDrawPositionList, p => Assert.Equal(0f, p.y, 3));
			Assert.Equal(0.5f, (path.m_vDrawPositionList[1] - path.m_vDrawPositionList[0]).magnitude, 3);
			Assert.Same(path, alice.m_sketchObj);
			Assert.Equal(path.m_vOriginPos, alice.transform.position);

			player.Execute("key Z");
			player.Wait(2f);
			Vector3 aliceAt = alice.transform.position;
			Transform cam = World.SketchManager.m_sketchCameraScrt.transform;
			Vector3 side = cam.position - aliceAt;
			side.y = 0f;
			Assert.True((aliceAt - path.m_vOriginPos).magnitude > 1f);
			Assert.InRange(side.magnitude, 3f, 6f);
			Assert.True(Vector3.Dot(cam.forward, (aliceAt + Vector3.up - cam.position).normalized) > 0.9f);
			Assert.True(alice.animation.IsPlaying("run"));

			Assert.True(player.WaitUntil(() => alice.m_bFinished, 15f));
			player.Step();
			Assert.True(alice.animation.IsPlaying("idle"));
			Assert.True((path.m_vOriginPos + path.m_vDrawPositionList[path.Count - 1] - alice.transform.position).magnitude < 0.1f);
			Assert.Equal(TBSKETCH_STATE.TSS_PATH, World.SketchManager.SketchState);

			// Drawing is on again: a detour crossing the path twice replaces the part between the crossings.
			player.Execute("drag 500 250 550 450 750 450 800 250");
			TbSketchObject merged = World.SketchManager.m_curSketchObjScrt;
			Assert.True(merged.Count > path.Count);
			Assert.InRange(MaxStep(merged.m_vDrawPositionList), 0.4f, 0.75f);
			Assert.Same(merged, alice.m_sketchObj);
			Assert.Empty(Host.Exceptions);
		}
	}

	private static void Gesture(GamePlayer player, string drag)
	{
		player.Execute(drag);
		player.Wait(1.5f);
	}

	[Fact]
	public void GesturesAreReadAndRecordedAsAlicesSections()
	{
		using (GamePlayer player = OpenPage9())
		{
			player.Execute("drag 100 300 400 350 700 250 1000 350 1200 300");
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			player.Execute("key V");
			player.Wait(3f);
			Assert.Equal(TBSKETCH_STATE.TSS_GESTURE, World.SketchManager.SketchState);
			Assert.True(World.SketchManager.m_goGestureButton.activeSelf);
			Assert.True(World.SketchManager.m_sketchCameraScrt.Camera.enabled);

			foreach (string g in new[] { Walk, Run, Jump, Dance, ShakeTail }) Gesture(player, g);
			player.Execute("tap 640 400"); // a touch closes the section running; a tap is no gesture
			Assert.Equal(new[] { "Gesture : walk", "Gesture : run", "Gesture : jump", "Gesture : dance", "Gesture : shaketail", "Unknown gesture" },
				Host.Logs.FindAll(l => l.StartsWith("Gesture") || l == "Unknown gesture").ToArray());

			List<TbSectionData> s = alice.m_sectionData;
			Assert.Equal(new[] { 5, 7, 3, 1, 2 }, s.ConvertAll(d => d.Motion).ToArray());
			for (int i = 0; i < 3; i++)
			{
				// Travelling sections follow on along the path, each with a strip in its motion's colour.
				Assert.Equal(i == 0 ? 0 : s[i - 1].End, s[i].Start);
				Assert.True(s[i].End > s[i].Start);
				Assert.Equal(TbMotionInfo.GetMotionColor(s[i].Motion), s[i].SequenceMesh.renderer.material.color);
			}
			// The jump owns its vertical window, in place motions hold their seconds.
			Assert.NotNull(s[2].Object);
			Assert.NotNull(s[2].Object.GetComponent<TbVerticalWindow>());
			Assert.InRange(s[2].Appendix, 0.5f, 2f);
			Assert.InRange(s[3].Appendix, 1f, 2f);
			Assert.InRange(s[4].Appendix, 1f, 2f);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void AlicesSectionsAreLaidOutAsTimelineBars()
	{
		using (GamePlayer player = OpenPage9())
		{
			// A path, a run along it (key Z), three strokes in gesture mode (key V), played back (key Space): the last
			// section closes when the playback ends and drawing is on again.
			player.Execute("drag 100 300 400 350 700 250 1000 350 1200 300");
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			player.Execute("key Z");
			Assert.True(player.WaitUntil(() => alice.m_bFinished, 15f));
			player.Execute("key V");
			player.Wait(3f);
			foreach (string g in new[] { Run, Dance, Walk }) Gesture(player, g);
			player.Execute("key Space");
			Assert.True(player.WaitUntil(() => World.SketchManager.SketchState == TBSKETCH_STATE.TSS_PATH, 30f));
			player.Step();

			// Alice's row on the track layer, seen by the track camera; her bars on it one after another along the
			// ruler (30 s over 1080 pixels from x 100).
			TbUIManager ui = World.UIManager;
			Transform row = GameObject.Find("AliceTrack").transform;
			Assert.Same(ui.TrackLayerRoot.transform, row.parent);
			Assert.Equal(ui.TrackCamera.cullingMask, 1 << row.gameObject.layer);
			float rowY = ui.TrackCamera.WorldToScreenPoint(row.position).y;
			Assert.InRange(rowY, 0f, Screen.height);
			Transform container = ui.SectionLayerRoot.transform.Find("SectionContainer");
			Assert.Equal(3, container.childCount);
			float start = 100f;
			for (int i = 0; i < 3; i++)
			{
				TbSectionData d = alice.m_sectionData[i];
				Bounds b = container.GetChild(i).renderer.bounds;
				Vector3 min = ui.SectionCamera.WorldToScreenPoint(b.min), max = ui.SectionCamera.WorldToScreenPoint(b.max);
				Assert.Equal(new[] { "run", "dance", "walk" }[i], container.GetChild(i).name);
				Assert.Equal(TbMotionInfo.GetMotionColor(d.Motion), container.GetChild(i).renderer.material.color);
				Assert.Equal(start, min.x, 1);
				Assert.Equal(TbMotionInfo.GetSectionTime(d, alice) * 36f, max.x - min.x, 1);
				Assert.Equal(rowY, (min.y + max.y) / 2f, 1);
				start = max.x;
			}

			// A new path takes the place of her sections: their bars go, and the path's one idle section gets its bar on
			// the track made before.
			player.Execute("drag 100 500 1200 500");
			player.Step();
			Assert.Equal("idle", Assert.Single(container.Cast<Transform>()).name);
			Assert.Single(ui.TrackLayerRoot.GetComponentsInChildren<Transform>(), t => t.name == "AliceTrack");
			Assert.Empty(Host.Exceptions);
		}
	}

	/// <summary>A finger stroke through the points, the action run every frame of it (as callers that set the state each frame).</summary>
	private static void Stroke(GamePlayer player, Action everyFrame, params float[] xy)
	{
		for (int i = 0; i < xy.Length; i += 2)
		{
			Input.SetMousePosition(new Vector2(xy[i], xy[i + 1]));
			Input.SetMouseButton(0, true);
			everyFrame();
			player.Step();
		}
		Input.SetMouseButton(0, false);
		everyFrame();
		player.Step();
	}

	[Fact]
	public void StrokesKeepToTheSketchStateRules()
	{
		using (GamePlayer player = OpenPage9())
		{
			TbSketchManager sketch = World.SketchManager;
			player.Execute("drag 400 300 900 300");
			TbSketchObject path = sketch.m_curSketchObjScrt;
			int count = path.Count;

			// A tap is no path, and idle ignores strokes: the drawn path stays.
			player.Execute("tap 640 550");
			sketch.SketchState = TBSKETCH_STATE.TSS_IDLE;
			player.Execute("drag 400 550 900 550");
			Assert.Same(path, sketch.m_curSketchObjScrt);
			Assert.Equal(count, path.Count);
			Assert.Empty(sketch.GetComponentsInChildren<TbSketchObject>());

			// A change of state drops the stroke in progress; setting the same state every frame does not.
			sketch.SketchState = TBSKETCH_STATE.TSS_PATH;
			Stroke(player, () => sketch.SketchState = Input.mousePosition.x > 600 ? TBSKETCH_STATE.TSS_GESTURE : TBSKETCH_STATE.TSS_PATH, 400, 550, 500, 550, 600, 550, 700, 550, 800, 550);
			Assert.Same(path, sketch.m_curSketchObjScrt);
			Assert.Empty(sketch.GetComponentsInChildren<TbSketchObject>());
			sketch.SketchState = TBSKETCH_STATE.TSS_PATH;
			Stroke(player, () => sketch.SketchState = TBSKETCH_STATE.TSS_PATH, 400, 550, 500, 550, 600, 550, 700, 550, 800, 550);
			Assert.NotSame(path, sketch.m_curSketchObjScrt);

			// In gesture mode a stroke turning back once is no gesture and records nothing.
			player.Execute("key V");
			player.Wait(3f);
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			player.Execute("drag 300 400 900 400 600 400");
			Assert.Contains("Unknown gesture", Host.Logs);
			Assert.Equal((int)TbMotionInfo.MotionIndex.IDLE, Assert.Single(alice.m_sectionData).Motion);
			Stroke(player, () => sketch.SketchState = TBSKETCH_STATE.TSS_GESTURE, 200, 400, 400, 400, 600, 400, 800, 400, 1000, 400);
			Assert.Contains("Gesture : walk", Host.Logs);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void SectionTimesCountFromAliceStartTime()
	{
		using (GamePlayer player = OpenPage9())
		{
			// A first path: its idle bar starts the ruler at x 100, the timeline's time 0.
			player.Execute("drag 400 300 600 350 900 300");
			player.Step();
			TbAlice alice = (TbAlice)World.CharacterManager.CurCharacter;
			TbUIManager ui = World.UIManager;
			Bounds bar = ui.SectionLayerRoot.transform.Find("SectionContainer").GetChild(0).renderer.bounds;
			Assert.Equal(0f, alice.StartTime);
			Assert.Equal(100f, ui.SectionCamera.WorldToScreenPoint(bar.min).x, 1);

			// Running it (key Z), a gesture (key G) opens a section on the way and a tap closes the one running: the
			// closed section's time is added up from the start time.
			player.Execute("key Z");
			player.Wait(1f);
			player.Execute("key G");
			Gesture(player, Walk);
			player.Execute("tap 640 400");
			Assert.Equal(2, alice.m_sectionData.Count);
			Assert.Equal(TbMotionInfo.GetSectionTime(alice.m_sectionData[0], alice), alice.m_fTotalAccumTime, 3);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void GestureModeSeesThroughWhatStandsBetweenTheSketchCameraAndThePath()
	{
		using (GamePlayer player = OpenPage9())
		{
			player.Execute("drag 400 300 600 350 900 300");
			TbSketchObject path = World.SketchManager.m_curSketchObjScrt;
			// A rock of the scene on the line from the path's first camera target out to its camera, 4 away.
			Vector3[] cam, target;
			path.CreateCameraPath(path.m_vDrawPositionList, out cam, out target);
			Vector3 at = path.m_vOriginPos + target[1] + (cam[1] - target[1]).normalized * 4f;
			GameObject rock = new GameObject("Rock", typeof(BoxCollider), typeof(MeshRenderer));
			rock.layer = LayerMask.NameToLayer("SceneLayer");
			rock.transform.position = new Vector3(at.x, 0.1f, at.z);
			rock.transform.localScale = Vector3.one * 0.2f;

			player.Execute("key V");
			Assert.Contains(rock, World.SketchManager.m_sketchCameraScrt.m_hiddenObjectList);
			Assert.Equal(0.4f, rock.renderer.material.color.a);
			Assert.Empty(Host.Exceptions);
		}
	}

	[Fact]
	public void APathsStripsGoWholeAndItsLineClearedKeepsItsPlace()
	{
		using (GamePlayer player = OpenPage9())
		{
			player.Execute("drag 100 300 400 350 700 250 1000 350 1200 300");
			TbSketchObject path = World.SketchManager.m_curSketchObjScrt;
			// A strip from a prefab whose mesh is its child goes with its object.
			TbMeshManager meshes = World.MeshManager;
			meshes.m_goPrefab = Host.Prefab(() =>
			{
				GameObject root = new GameObject("Strip");
				new GameObject("StripMesh", typeof(TbMesh)).transform.parent = root.transform;
				return root;
			});
			GameObject strip = meshes.CreatePlaneMesh(path.m_vArray, 0, 5, Color.red, path.m_vOriginPos);
			TbMesh mesh = meshes.m_curMeshScrt;
			meshes.DeleteMesh(strip);
			meshes.m_goPrefab = null;
			player.Step();
			Assert.True(mesh == null);

			// A path's line cleared and made again keeps the path where it was.
			Vector3 origin = path.m_vOriginPos;
			path.ClearLine();
			path.Localize();
			Assert.Equal(origin, path.m_vOriginPos);
			Assert.Empty(Host.Exceptions);
		}
	}
}
