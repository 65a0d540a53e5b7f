using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The input side of drawing with the finger, read from EasyTouch's touch events. In TSS_PATH a
/// stroke is cast from the current camera onto the ground (y = 0) as points 0.5 apart and drawn as
/// the path line; on release it is checked, localised, merged with the earlier path and connected
/// to the sketch camera and to the current character. In TSS_GESTURE a stroke is read as a motion
/// name and handed to the current game, or recorded on Alice. Other states ignore touches.
/// </summary>
public class TbSketchManager : TbBasic
{
	/// <summary>
	/// Drawn path points are treated as this far apart (TbAlice's section times rely on it).
	/// </summary>
	private const float m_fPointGap = 0.5f;

	/// <summary>
	/// Fewer points than this is a tap, not a path (the sketch camera needs three).
	/// </summary>
	private const int m_iMinPathPoint = 3;

	public TbSketchObject m_curSketchObjScrt;

	/// <summary>
	/// The sketch camera under this manager, the one TbCameraManager knows as m_sketchTbCamera.
	/// </summary>
	public TbSketchCamera m_sketchCameraScrt;

	/// <summary>
	/// Line material of TSO_3D sketch objects.
	/// </summary>
	public Material m_lineMaterial;

	/// <summary>
	/// Shown while gesture input is asked for; ShowGestureButton toggles it.
	/// </summary>
	public GameObject m_goGestureButton;

	private TBSKETCH_STATE m_sketchState;
	private bool m_bShowGestureButton;

	private bool m_bTouching;
	private List<Vector2> m_vStrokeList;
	private TbSketchObject m_strokeObj;

	private TbTutorialGame m_pathTutorial;

	/// <summary>
	/// Setting the state it already has does nothing, so a stroke in progress survives callers that
	/// set it every frame. A change drops the stroke in progress, and leaving TSS_GESTURE closes
	/// the section Alice is recording.
	/// </summary>
	public TBSKETCH_STATE SketchState
	{
		get { return m_sketchState; }
		set
		{
			if (m_sketchState == value)
				return;

			CancelStroke();
			if (m_sketchState == TBSKETCH_STATE.TSS_GESTURE)
				CloseCharacterSection();

			m_sketchState = value;
		}
	}

	void Start()
	{
		Init();
	}

	void OnEnable()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	void UnsubscribeEvent()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}

	public override void Init()
	{
		m_sketchCameraScrt = GetComponentInChildren<TbSketchCamera>();
		if (m_sketchCameraScrt == null)
			m_sketchCameraScrt = WorldManager.CameraManager.m_sketchTbCamera;

		m_vStrokeList = new List<Vector2>();
		m_sketchState = TBSKETCH_STATE.TSS_INITIAL;

		m_bInitialized = true;
	}

	/// <summary>
	/// Makes a new, empty sketch object the current one.
	/// </summary>
	public void CreateSketchObject(TbSketchObject.TYPE type)
	{
		m_curSketchObjScrt = NewSketchObject(type);
	}

	/// <summary>
	/// Toggles the gesture button; callers call it in on/off pairs.
	/// </summary>
	public void ShowGestureButton()
	{
		m_bShowGestureButton = !m_bShowGestureButton;

		if (m_goGestureButton != null)
			m_goGestureButton.SetActive(m_bShowGestureButton);
	}

	private TbSketchObject NewSketchObject(TbSketchObject.TYPE type)
	{
		GameObject goSketch = new GameObject("SketchObject", typeof(TbSketchObject));
		goSketch.transform.parent = transform;

		TbSketchObject sketchObj = goSketch.GetComponent<TbSketchObject>();
		sketchObj.Init();
		sketchObj.Type = type;
		sketchObj.m_vDrawPositionList = new List<Vector3>();
		if (type == TbSketchObject.TYPE.TSO_3D)
			sketchObj.m_lineMaterial = m_lineMaterial;

		return sketchObj;
	}

	#region touch
	private void On_TouchStart(Gesture gesture)
	{
		if (!m_bInitialized)
			return;

		if (m_sketchState == TBSKETCH_STATE.TSS_PATH)
		{
			if (!CanDrawPath())
				return;

			m_bTouching = true;
			m_strokeObj = null;
			m_vStrokeList.Clear();
			m_vStrokeList.Add(gesture.position);
			AddPathPoint(gesture.position);
		}
		else if (m_sketchState == TBSKETCH_STATE.TSS_GESTURE)
		{
			// A new stroke ends the motion the previous one started.
			CloseCharacterSection();

			m_bTouching = true;
			m_vStrokeList.Clear();
			m_vStrokeList.Add(gesture.position);
		}
	}

	private void On_TouchDown(Gesture gesture)
	{
		if (!m_bTouching)
			return;

		if (m_vStrokeList[m_vStrokeList.Count - 1] != gesture.position)
			m_vStrokeList.Add(gesture.position);

		if (m_sketchState == TBSKETCH_STATE.TSS_PATH)
			AddPathPoint(gesture.position);
	}

	private void On_TouchUp(Gesture gesture)
	{
		if (!m_bTouching)
			return;

		On_TouchDown(gesture);
		m_bTouching = false;

		if (m_sketchState == TBSKETCH_STATE.TSS_PATH)
			EndPath(gesture.position);
		else if (m_sketchState == TBSKETCH_STATE.TSS_GESTURE)
			EndGesture();
	}

	private void CancelStroke()
	{
		if (m_bTouching && m_strokeObj != null)
			DiscardStroke(m_strokeObj);

		m_strokeObj = null;
		m_bTouching = false;
	}
	#endregion

	#region path
	/// <summary>
	/// On page 1 the tutorial takes one path, and only before it plays; its Alice is not redrawn.
	/// </summary>
	private bool CanDrawPath()
	{
		TbTutorialGame tutorial = CurrentEvent() as TbTutorialGame;
		if (tutorial != null)
			return tutorial != m_pathTutorial && !tutorial.m_bIsPlay;

		return true;
	}

	private void AddPathPoint(Vector2 vScreenPos)
	{
		Ray ray = WorldManager.CameraManager.CurrentCamera.ScreenPointToRay(vScreenPos);
		Plane ground = new Plane(Vector3.up, Vector3.zero);
		float fEnter;
		if (!ground.Raycast(ray, out fEnter))
			return;

		Vector3 vPoint = ray.GetPoint(fEnter);

		if (m_strokeObj == null)
			m_strokeObj = StrokeTarget();

		// Points are laid exactly 0.5 apart along the finger's way; the rest waits for more
		// movement.
		List<Vector3> drawList = m_strokeObj.m_vDrawPositionList;
		if (drawList.Count == 0)
		{
			drawList.Add(vPoint);
		}
		else
		{
			Vector3 vLast = drawList[drawList.Count - 1];
			Vector3 vDiff = vPoint - vLast;
			float fDistance = vDiff.magnitude;
			if (fDistance < m_fPointGap)
				return;

			Vector3 vDir = vDiff / fDistance;
			while (fDistance >= m_fPointGap)
			{
				vLast += vDir * m_fPointGap;
				drawList.Add(vLast);
				fDistance -= m_fPointGap;
			}
		}

		if (drawList.Count > 1)
			m_strokeObj.CreateLine(drawList, drawList.Count, Vector3.zero);
	}

	/// <summary>
	/// A stroke is drawn into the current sketch object while it holds no path; otherwise into a
	/// new one, so that it can be merged with the earlier path on release.
	/// </summary>
	private TbSketchObject StrokeTarget()
	{
		if (m_curSketchObjScrt == null)
			m_curSketchObjScrt = NewSketchObject(TbSketchObject.TYPE.TSO_2D);

		if (HasPath(m_curSketchObjScrt))
			return NewSketchObject(m_curSketchObjScrt.Type);

		m_curSketchObjScrt.ClearLine();
		m_curSketchObjScrt.m_vDrawPositionList.Clear();
		return m_curSketchObjScrt;
	}

	private bool HasPath(TbSketchObject sketchObj)
	{
		return sketchObj != null && sketchObj.m_bLocalized && sketchObj.Count > 0;
	}

	private void EndPath(Vector2 vEndScreenPos)
	{
		TbSketchObject stroke = m_strokeObj;
		m_strokeObj = null;

		if (stroke == null)
			return;

		if (stroke.Count < m_iMinPathPoint)
		{
			DiscardStroke(stroke);
			return;
		}

		// The tutorial's rules: long enough and ending on its end mark, else it asks for a redraw.
		TbTutorialGame tutorial = CurrentEvent() as TbTutorialGame;
		if (tutorial != null)
		{
			if (stroke.Count < tutorial.m_iLimitPointCount || !tutorial.IsHitEndPoint(vEndScreenPos))
			{
				Debug.Log("Redraw path : " + stroke.Count + " points");
				DiscardStroke(stroke);
				tutorial.m_bIsRedraw = true;
				tutorial.NarrationTalking(true, tutorial.m_redrawText);
				tutorial.SetPlay();
				return;
			}
		}

		TbSketchObject prevSketchObj = m_curSketchObjScrt;
		if (stroke != prevSketchObj && HasPath(prevSketchObj))
		{
			// EditPath leaves a stroke it could not merge cut short, so the stroke is put back.
			List<Vector3> strokeList = new List<Vector3>(stroke.m_vDrawPositionList);
			if (!TbSketchObject.EditPath(prevSketchObj, stroke))
			{
				stroke.m_vDrawPositionList.Clear();
				stroke.m_vDrawPositionList.AddRange(strokeList);
			}
		}

		stroke.Localize();
		m_curSketchObjScrt = stroke;
		Debug.Log("Path drawn : " + stroke.Count + " points");

		m_sketchCameraScrt.ConnectSketchObject(stroke);

		// Connecting the character destroys the sketch object it held, so only an earlier path it
		// does not hold is destroyed here.
		TbBasicMover mover = WorldManager.CharacterManager.CurCharacter as TbBasicMover;
		if (stroke != prevSketchObj && prevSketchObj != null && (mover == null || mover.m_sketchObj != prevSketchObj))
			prevSketchObj.Destroy();

		if (mover == null)
			return;

		mover.ConnectSketchObject(stroke);
		WorldManager.TimelineManager.ArrangeAliceTrack((TbAlice)mover);

		if (tutorial != null)
		{
			m_pathTutorial = tutorial;
			tutorial.SetCharacterData();
			mover.StartMove();
			tutorial.SetStart();
			WorldManager.CameraManager.StartSketchCamera(m_sketchCameraScrt.Camera, true, 0, 0);
		}
	}

	private void DiscardStroke(TbSketchObject stroke)
	{
		if (stroke == m_curSketchObjScrt)
		{
			stroke.ClearLine();
			stroke.m_vDrawPositionList.Clear();
		}
		else
		{
			stroke.Destroy();
		}
	}
	#endregion

	#region gesture
	private void EndGesture()
	{
		float fHeight;
		string strGesture = ReadGesture(m_vStrokeList, out fHeight);
		if (strGesture == null)
		{
			Debug.Log("Unknown gesture");
			return;
		}

		Debug.Log("Gesture : " + strGesture);

		TbBasicEvent curEvent = CurrentEvent();
		if (curEvent is TbTutorialGame)
		{
			((TbTutorialGame)curEvent).GetGesture(strGesture);
		}
		else if (curEvent is TbCheshireCatGame)
		{
			((TbCheshireCatGame)curEvent).GetGesture(strGesture);
		}
		else
		{
			// Character-gesture mode: Alice performs the motion from where she stands until the
			// next touch or the end of gesture mode closes the section. Dance and shaketail are
			// recorded in place, for as long as they run.
			TbBasicMover mover = RecordingCharacter();
			if (mover != null)
				mover.AddSectionData((int)TbMotionInfo.GetMotionIndex(strGesture), fHeight, false);
		}
	}

	private void CloseCharacterSection()
	{
		TbBasicEvent curEvent = CurrentEvent();
		if (curEvent is TbTutorialGame || curEvent is TbCheshireCatGame)
			return;

		TbBasicMover mover = RecordingCharacter();
		if (mover != null)
		{
			mover.SetCurrentSectionData();
			WorldManager.TimelineManager.ArrangeAliceTrack((TbAlice)mover);
		}
	}

	/// <summary>
	/// The current character, if it has a path to record motions on.
	/// </summary>
	private TbBasicMover RecordingCharacter()
	{
		TbBasicMover mover = WorldManager.CharacterManager.CurCharacter as TbBasicMover;
		if (mover == null || mover.m_sketchObj == null || mover.m_vPositionArray == null)
			return null;

		return mover;
	}

	/// <summary>
	/// Reads a stroke (screen pixels, y up) as a motion name, or null. Strokes shorter than 5% of
	/// the screen's short side are taps. Tested in this order, with examples on a 1280x800 screen:
	/// "dance": a loop, turning at least 270 degrees one way (turns sharper than 150 degrees do not
	///   count), e.g. drag 640 250 780 310 840 400 780 490 640 550 500 490 440 400 500 310 640 250
	/// "shaketail": back and forth in place, turning back at least twice along the longer side of
	///   its box and ending less than half its length from its start,
	///   e.g. drag 560 400 720 400 560 400 720 400 560 400 720 400
	/// "run": a zigzag, swinging across the line from its start to its end and turning back at least
	///   twice (each swing more than 8% of that line), e.g. drag 200 400 350 500 500 300 650 500 800 300 950 400
	/// "jump": an arch, going out from that line by at least 20% of it and coming back once (the
	///   bulge gives the jump height, 0.5 to 2), e.g. drag 300 300 450 500 640 560 830 500 980 300
	/// "walk": a straight line, ending at least 90% of its length from its start,
	///   e.g. drag 200 400 1000 400
	/// </summary>
	private string ReadGesture(List<Vector2> stroke, out float fHeight)
	{
		fHeight = 0.0f;

		float fMinLength = Mathf.Min(Screen.width, Screen.height) * 0.05f;
		float fLength = 0.0f;
		for (int i = 1; i < stroke.Count; i++)
			fLength += (stroke[i] - stroke[i - 1]).magnitude;

		if (fLength < fMinLength)
			return null;

		List<Vector2> points = Resample(stroke, fLength, 32);
		Vector2 vStart = points[0];
		Vector2 vChord = points[points.Count - 1] - vStart;
		float fChord = vChord.magnitude;
		float fStraightness = fChord / fLength;

		float fTurn = 0.0f;
		for (int i = 1; i < points.Count - 1; i++)
		{
			Vector2 a = points[i] - points[i - 1];
			Vector2 b = points[i + 1] - points[i];
			float fAngle = Mathf.Atan2(a.x * b.y - a.y * b.x, a.x * b.x + a.y * b.y) * Mathf.Rad2Deg;
			if (Mathf.Abs(fAngle) < 150.0f)
				fTurn += fAngle;
		}
		if (Mathf.Abs(fTurn) >= 270.0f)
			return "dance";

		if (fStraightness < 0.5f && CountAxisReversals(points) >= 2)
			return "shaketail";

		if (fChord < fMinLength)
			return null;

		// Signed distances from the start-end line: a zigzag swings from side to side, an arch
		// goes out and comes back once.
		Vector2 vNormal = new Vector2(-vChord.y, vChord.x) / fChord;
		List<float> deviations = new List<float>();
		float fMaxDeviation = 0.0f;
		foreach (Vector2 p in points)
		{
			float fDeviation = Vector2.Dot(p - vStart, vNormal);
			deviations.Add(fDeviation);
			fMaxDeviation = Mathf.Max(fMaxDeviation, Mathf.Abs(fDeviation));
		}

		int iSwings = CountReversals(deviations, fChord * 0.08f);
		if (iSwings >= 2)
			return "run";

		if (fMaxDeviation >= fChord * 0.2f)
		{
			fHeight = Mathf.Clamp(fMaxDeviation / fChord * 2.0f, 0.5f, 2.0f);
			return "jump";
		}

		if (fStraightness >= 0.9f)
			return "walk";

		return null;
	}

	/// <summary>
	/// Points spaced evenly along the stroke, iSegments + 1 of them.
	/// </summary>
	private static List<Vector2> Resample(List<Vector2> stroke, float fLength, int iSegments)
	{
		float fStep = fLength / iSegments;
		List<Vector2> points = new List<Vector2>();
		points.Add(stroke[0]);

		float fAccum = 0.0f;
		Vector2 vPrev = stroke[0];
		for (int i = 1; i < stroke.Count && points.Count <= iSegments; i++)
		{
			Vector2 vCur = stroke[i];
			float fDistance = (vCur - vPrev).magnitude;
			while (fDistance > 0.0f && fAccum + fDistance >= fStep && points.Count <= iSegments)
			{
				Vector2 vPoint = vPrev + (vCur - vPrev) * ((fStep - fAccum) / fDistance);
				points.Add(vPoint);
				vPrev = vPoint;
				fDistance = (vCur - vPrev).magnitude;
				fAccum = 0.0f;
			}
			fAccum += fDistance;
			vPrev = vCur;
		}

		if (points.Count <= iSegments)
			points.Add(stroke[stroke.Count - 1]);

		return points;
	}

	/// <summary>
	/// Direction changes of the stroke along the longer side of its box; a change counts once the
	/// stroke has come back 15% of that side.
	/// </summary>
	private static int CountAxisReversals(List<Vector2> points)
	{
		float fMinX = points[0].x, fMaxX = points[0].x, fMinY = points[0].y, fMaxY = points[0].y;
		foreach (Vector2 p in points)
		{
			fMinX = Mathf.Min(fMinX, p.x);
			fMaxX = Mathf.Max(fMaxX, p.x);
			fMinY = Mathf.Min(fMinY, p.y);
			fMaxY = Mathf.Max(fMaxY, p.y);
		}

		bool bAlongX = (fMaxX - fMinX) >= (fMaxY - fMinY);
		List<float> values = new List<float>();
		foreach (Vector2 p in points)
			values.Add(bAlongX ? p.x : p.y);

		return CountReversals(values, (bAlongX ? (fMaxX - fMinX) : (fMaxY - fMinY)) * 0.15f);
	}

	/// <summary>
	/// How often a sequence turns back: a turn counts once the value has come back fThreshold from
	/// its last extreme. Up then down is one.
	/// </summary>
	private static int CountReversals(List<float> values, float fThreshold)
	{
		float fStart = values[0];
		float fExtreme = fStart;
		int iDir = 0;
		int iReversals = 0;
		foreach (float v in values)
		{
			if (iDir == 0)
			{
				if (Mathf.Abs(v - fStart) >= fThreshold)
				{
					iDir = (v > fStart) ? 1 : -1;
					fExtreme = v;
				}
			}
			else if ((v - fExtreme) * iDir > 0.0f)
			{
				fExtreme = v;
			}
			else if ((fExtreme - v) * iDir >= fThreshold)
			{
				iDir = -iDir;
				fExtreme = v;
				iReversals++;
			}
		}

		return iReversals;
	}
	#endregion

	private TbBasicEvent CurrentEvent()
	{
		TbPage page = WorldManager.BookManager.CurPageScrt;
		if (page == null)
			return null;

		return page.m_currentEvent;
	}
}
