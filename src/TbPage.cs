using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Joins the book to one page instance. TbBookManager.CreatePage adds it to the page's root, whose
/// direct children are "Scene_0N", the event object and the story objects "StoryMove_start",
/// "StoryMove", "StoryMove_sub1".."_sub4" and "StoryMove_end". Each story object holds a
/// TbTalkingController, a TbCameraSceneControl and TbNPCStartPoint children with their
/// TbNPCControlPoint chains. The page shows its 2D intro, starts its 3D part once, plays its story
/// events and its game, and ends once.
/// </summary>
public class TbPage : MonoBehaviour
{
	/// <summary>
	/// The lite levels download pages 1 and 2 only (TbAssetManager), so they never turn past this
	/// page.
	/// </summary>
	private const int m_iLiteLastPage = 2;

	public TbBasicEvent m_currentEvent;

	/// <summary>
	/// Set by TbBookManager.StartPage. The next Update consumes it once: the page counts as started
	/// and its TbCameraSceneControl moves the camera onto the page.
	/// </summary>
	public bool m_bStartCamera;

	/// <summary>
	/// The way the book turns when the page ends; it is DeletePage's argument.
	/// </summary>
	public bool m_bIsNext = true;

	public TbStoryBook m_storyBook;

	/// <summary>
	/// Start points of the current story event, each with its character created.
	/// </summary>
	public List<TbNPCStartPoint> m_startPointList = new List<TbNPCStartPoint>();

	/// <summary>
	/// Crowd control points of the page in hierarchy order (page 1: [0] is hidden by the tutorial,
	/// [1] is the rabbit of the race).
	/// </summary>
	public List<TbNPCControlPoint> m_crowdNPCList = new List<TbNPCControlPoint>();

	/// <summary>
	/// Name of the story event before the current one; null until a second SetEvent.
	/// </summary>
	public string m_strPrevEventName = null;

	private int m_iPageIndex;

	private bool m_bEnd;
	private bool m_bEndDone;
	private bool m_bIsStart;
	private bool m_bFinishedStory;
	private bool m_bCharHasKey;
	private bool m_bView3DScene;
	private bool m_bEventStarted;

	private GameObject m_curStoryObj;
	private TbCameraSceneControl m_startCameraScrt;

	private TbIllustSceneA m_illustScene;
	private bool m_bIllustShown;
	private bool m_bShowIllust;

	private bool m_bSceneHidden;
	private TBSKETCH_STATE m_hiddenSketchState;

	private List<string> m_sceneList = new List<string>();

	public int PageIndex
	{
		get { return m_iPageIndex; }
	}

	/// <summary>
	/// A page with a game (its current event) is a single event page; the others are story pages,
	/// where paths are drawn.
	/// </summary>
	public PAGE_PROPERTY PageProperty
	{
		get
		{
			if (m_currentEvent != null)
				return PAGE_PROPERTY.SINGLE_EVENT_PAGE;
			return PAGE_PROPERTY.STORY_PAGE;
		}
	}

	/// <summary>
	/// Setting it ends the page on the next Update, once: the page camera goes back, the intro is
	/// hidden and the book deletes the page and turns toward m_bIsNext.
	/// </summary>
	public bool End
	{
		get { return m_bEnd; }
		set { m_bEnd = value; }
	}

	/// <summary>
	/// True once every character of the current story event has finished its waypoints. The book
	/// also sets it when it leaves the page.
	/// </summary>
	public bool FinishedStory
	{
		get { return m_bFinishedStory; }
		set { m_bFinishedStory = value; }
	}

	/// <summary>
	/// True once the 3D part of the page has started.
	/// </summary>
	public bool IsStart
	{
		get { return m_bIsStart; }
	}

	/// <summary>
	/// Gates the page-4 story triggers. Nothing in the game gives the key.
	/// </summary>
	public bool CharHasKey
	{
		get { return m_bCharHasKey; }
		set { m_bCharHasKey = value; }
	}

	/// <summary>
	/// The story object of the current event; null before the first SetEvent.
	/// </summary>
	public GameObject CurrentStoryObj
	{
		get { return m_curStoryObj; }
	}

	public List<string> SceneList
	{
		get { return m_sceneList; }
		set { m_sceneList = value; }
	}

	private TbBookManager BookManager
	{
		get { return TbWorldManager.WorldManager.BookManager; }
	}

	void Awake()
	{
		foreach (TbNPCControlPoint point in GetComponentsInChildren<TbNPCControlPoint>())
		{
			if (point.m_bCrowd)
				m_crowdNPCList.Add(point);
		}
	}

	void Update()
	{
		if (m_bEnd)
		{
			if (!m_bEndDone)
			{
				m_bEndDone = true;
				EndPage();
			}
			return;
		}

		if (m_bStartCamera)
		{
			m_bStartCamera = false;
			m_bIsStart = true;

			m_startCameraScrt = GetComponentInChildren<TbCameraSceneControl>();
			if (m_startCameraScrt != null)
				m_startCameraScrt.StartCamera(m_iPageIndex);

			// A story page without a game that has not started a story yet (page 3) plays its
			// opening story.
			if (m_currentEvent == null && m_curStoryObj == null && transform.FindChild("StoryMove_start") != null)
				SetEvent("StoryMove_start");
		}

		if (m_curStoryObj != null && !m_bFinishedStory)
		{
			CheckFinishedStory();
		}

		if (m_bIsStart && !m_bEventStarted && m_currentEvent != null)
		{
			// A game opened by a story (page 7) waits for that story to finish; the others wait
			// until the page camera has arrived.
			bool bReady;
			if (m_curStoryObj != null)
				bReady = m_bFinishedStory;
			else
				bReady = (m_startCameraScrt == null || m_startCameraScrt.CheckFinishToInterpolate());

			if (bReady)
				StartEvent();
		}
	}

	public void SetIndex(int iPageIndex)
	{
		m_iPageIndex = iPageIndex;
	}

	/// <summary>
	/// Starts the story event held by the child of that name: its start points create their
	/// characters, which start their waypoints after m_fStartTime, and its object chains start.
	/// "StoryMove_end" ends the page once its characters have finished (at once if the page has no
	/// such child).
	/// </summary>
	public void SetEvent(string strEventName)
	{
		if (m_bEnd)
			return;

		Transform storyTrans = transform.FindChild(strEventName);
		if (storyTrans == null)
		{
			Debug.Log("No story event : " + strEventName);
			if (strEventName == "StoryMove_end")
			{
				End = true;
				BookManager.PageEnd = true;
			}
			return;
		}

		Debug.Log("Set Event : " + strEventName);

		m_strPrevEventName = (m_curStoryObj != null) ? m_curStoryObj.name : null;

		GameObject storyObj = storyTrans.gameObject;
		storyObj.SetActive(true);
		m_curStoryObj = storyObj;
		m_bFinishedStory = false;

		TbCameraSceneControl cameraScrt = storyObj.GetComponent<TbCameraSceneControl>();
		if (cameraScrt == null)
			cameraScrt = GetComponentInChildren<TbCameraSceneControl>();

		m_startPointList.Clear();
		foreach (TbNPCStartPoint startPoint in storyObj.GetComponentsInChildren<TbNPCStartPoint>())
		{
			startPoint.CameraControlScrt = cameraScrt;
			startPoint.CreateStartPointCharacter();

			TbNPCharacter character = startPoint.m_character;
			foreach (TbNPCControlPoint point in startPoint.GetComponentsInChildren<TbNPCControlPoint>())
			{
				point.m_character = character;
			}

			// StartMove puts the parent on the start point and the character at its origin; it
			// waits there until its start time.
			character.transform.parent.position = startPoint.transform.position;
			character.transform.localPosition = Vector3.zero;

			m_startPointList.Add(startPoint);
			StartCoroutine(StartMoveCo(startPoint, storyObj));
		}

		foreach (TbObjectControl objectControl in storyObj.GetComponentsInChildren<TbObjectControl>())
		{
			objectControl.StartMove();
		}

		TbTalkingController talkingController = storyObj.GetComponent<TbTalkingController>();
		if (talkingController != null)
			talkingController.ResetTalkingLIst();
	}

	/// <summary>
	/// Page 1: places the crowd characters on their points, shows those visible at start and
	/// starts them after m_fCrowdStartTime.
	/// </summary>
	public void SetNPCToMap()
	{
		foreach (TbNPCControlPoint point in m_crowdNPCList)
		{
			if (point.m_character == null)
				continue;

			point.m_character.SetStartPositionInCrowd(point.transform, point);
			point.SetVisibleCharacter(point.m_bOnVisibleCharAtStart);
			StartCoroutine(StartCrowdMoveCo(point));
		}
	}

	public void SetIllustScene(TbIllustSceneA illustScene)
	{
		m_illustScene = illustScene;
	}

	/// <summary>
	/// Shows the 2D intro once; the book may ask twice in one frame when it goes back to page 1. A
	/// page without an intro goes to its 3D part.
	/// </summary>
	public void ShowIllustScene()
	{
		if (m_bIllustShown)
			return;

		if (m_illustScene == null)
		{
			View3DScene();
			return;
		}

		m_bIllustShown = true;
		m_bShowIllust = true;
		m_illustScene.ShowIllustScene();
	}

	/// <summary>
	/// A shown intro closes its scroll and destroys itself; one never shown (it sits at the scene
	/// root) is destroyed here. An intro already destroyed is passed over.
	/// </summary>
	public void HideIllustScene()
	{
		if (m_illustScene != null)
		{
			if (m_bIllustShown)
				m_illustScene.HideIllustScene(true);
			else
				Destroy(m_illustScene.gameObject);
		}

		m_illustScene = null;
		m_bShowIllust = false;
	}

	/// <summary>
	/// True while the 2D intro is up.
	/// </summary>
	public bool GetShowIllust()
	{
		return m_bShowIllust;
	}

	/// <summary>
	/// Leaves the intro for the 3D part. TbIllustSceneA calls it every frame once its auto-advance
	/// fires, so only the first call acts.
	/// </summary>
	public void View3DScene()
	{
		if (m_bView3DScene || m_bStartCamera || m_bIsStart || m_bEnd)
			return;

		m_bView3DScene = true;
		HideIllustScene();
		BookManager.StartPage();
	}

	public void Skip3DScene()
	{
		BookManager.SkipPage(true);
	}

	/// <summary>
	/// Stops (false) or resumes (true) drawing on the page while the map is up. Returns whether the
	/// 3D part is running.
	/// </summary>
	public bool SetThreeDSceneActive(bool bActive)
	{
		if (!m_bIsStart || m_bEnd)
			return false;

		TbSketchManager sketchManager = TbWorldManager.WorldManager.SketchManager;
		if (!bActive && !m_bSceneHidden)
		{
			m_bSceneHidden = true;
			m_hiddenSketchState = sketchManager.SketchState;
			sketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
		}
		else if (bActive && m_bSceneHidden)
		{
			m_bSceneHidden = false;
			sketchManager.SketchState = m_hiddenSketchState;
		}

		return true;
	}

	public void SetReady()
	{
		TbWorldManager.WorldManager.CharacterManager.StartCharacter(true);
	}

	public void AddScene(string strSceneName)
	{
		m_sceneList.Add(strSceneName);
	}

	public void SetPageObjectInMap(int iIndex)
	{
	}

	/// <summary>
	/// Starts the page's game once: the four page games run their Init through StartInit, the
	/// tutorial starts its flow with SetPlay. The other events start themselves.
	/// </summary>
	private void StartEvent()
	{
		m_bEventStarted = true;

		if (m_currentEvent is TbCaucusGame)
			((TbCaucusGame)m_currentEvent).StartInit = true;
		else if (m_currentEvent is TbChefGame)
			((TbChefGame)m_currentEvent).StartInit = true;
		else if (m_currentEvent is TbCheshireCatGame)
			((TbCheshireCatGame)m_currentEvent).StartInit = true;
		else if (m_currentEvent is TbCroquetGameNew)
			((TbCroquetGameNew)m_currentEvent).StartInit = true;
		else if (m_currentEvent is TbTutorialGame)
			m_currentEvent.SetPlay();
	}

	private void CheckFinishedStory()
	{
		foreach (TbNPCStartPoint startPoint in m_startPointList)
		{
			if (startPoint.m_character != null && !startPoint.m_character.m_bFinished)
				return;
		}

		m_bFinishedStory = true;
		Debug.Log("Finished Story : " + m_curStoryObj.name);

		if (m_curStoryObj.name == "StoryMove_end")
		{
			End = true;
			BookManager.PageEnd = true;
		}
	}

	private void EndPage()
	{
		if (m_startCameraScrt != null)
			m_startCameraScrt.EndCamera(m_iPageIndex);

		HideIllustScene();

		if (m_bIsNext && TbResourceManager.ResourceManager.m_bIsLiteVersion && m_iPageIndex >= m_iLiteLastPage)
		{
			BookManager.CloseBook();
		}
		else
		{
			BookManager.DeletePage(m_bIsNext);
		}
	}

	private IEnumerator StartMoveCo(TbNPCStartPoint startPoint, GameObject storyObj)
	{
		// Waiting at least one frame lets a story object just activated run its Start first.
		yield return new WaitForSeconds(startPoint.m_fStartTime);

		if (m_bEnd || m_curStoryObj != storyObj || startPoint.m_character == null)
			yield break;

		startPoint.m_character.StartMove();
	}

	private IEnumerator StartCrowdMoveCo(TbNPCControlPoint point)
	{
		yield return new WaitForSeconds(point.m_fCrowdStartTime);

		if (m_bEnd || point.m_character == null)
			yield break;

		point.m_character.StartMove();
	}
}
