/*
 * Sizes and places an NGUI interface for the actual screen and switches its panels on and off for
 * the rest of the game. The single instance registers itself in Awake, so other scripts reach it
 * through the static UIManager property. Start then runs Init, which turns pixel sizes written for
 * a 1280x800 layout into local positions, scales and collider sizes for the real screen. The
 * remaining methods are called from outside to show or hide title, result, tutorial, map, skip and
 * purchase panels, and to build and tear down the timing and stepping-stone controllers. Short
 * visual feedback runs in coroutines that undo their change after a fixed delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Overrides Init and sets m_bInitialized, both taken from TbBasic. Each Awake overwrites
/// ms_UIManager, so if several instances exist, the last one woken is the one UIManager returns.
/// </summary>
public class TbUIManager : TbBasic {
	static private TbUIManager ms_UIManager = null;
	/// <summary>
	/// Reference resolution that the layout numbers are written for. A size of n pixels on the x
	/// axis becomes Screen.width * n / 1280, so 170 becomes 255 on a 1920-wide screen.
	/// </summary>
	static public readonly Vector2 ms_baseScreenSize = new Vector2(1280.0f, 800.0f);

	/// <summary>
	/// Extra factor on heights, set by Init. It stays 0 until Init runs, so any height scaled by it
	/// before then comes out as zero.
	/// </summary>
	static public float ms_fHeightFactor = 0.0f;
	
	/// <summary>
	/// The values double as indices into m_goGameResultSpriteList and m_goGameResultBtnList, so
	/// both lists must hold the SUCCESS entry at 0 and the FAIL entry at 1.
	/// </summary>
	public enum GAME_RESULT {
		SUCCESS,
		FAIL
	}

	/// <summary>
	/// Used as indices into m_goTutorialGameScoreList, so that list must hold GOOD at 0 and RETRY
	/// at 1.
	/// </summary>
	public enum TUTORIAL_RESULT {
		GOOD,
		RETRY
	}
	
	public UISprite			m_copyRightSprite = null;
	public UIRoot			m_GUILayerRoot = null;
	public UIRoot			m_trackLayerRoot = null;
	public UIRoot			m_tickLayerRoot = null;
	public UIRoot			m_sectionLayerRoot = null;
	public UIRoot			m_settingLayerRoot = null;
	public UIRoot			m_rhythmLayerRoot = null;
	public Camera			m_UICamera = null;
	public Camera           m_tickCamera = null;
	public Camera           m_trackCamera = null;
	public Camera           m_sectionCamera = null;
	public Camera			m_2DSceneCamera = null;
	public GameObject		m_goStoryAnchor = null;
	public GameObject		m_goStoryPanelPrefab = null;
	/// <summary>
	/// Holds only the most recently created story panel, and SetManualboardDeactive destroys only
	/// that one.
	/// </summary>
	private GameObject		m_goStoryPanel = null;
	public GameObject		m_goTimingControllerPanel = null;
	public GameObject		m_goTimingSpriteLeft = null;
	public GameObject		m_goTimingSpriteRight = null;
	
	public UISprite			m_timingBtnSpriteLeft = null;
	public UISprite			m_timingBtnSpriteRight = null;

	public UISprite			m_jumpBtnSpriteLeft = null;
	public UISprite			m_jumpBtnSpriteRight = null;

	public GameObject		m_goSteppingStoneGamePanel = null;
	public GameObject		m_goSteppingStoneGuidePrefab = null;
	/// <summary>
	/// Filled by InstantiateSteppingStoneGameController with the TimingGuide child of each spawned
	/// guide, in the order of the positions passed in. It is null until then.
	/// </summary>
	private GameObject[]	m_goSteppingStoneGuideArray = null;
	/// <summary>
	/// The spawned guide roots themselves, with the same indices. These are the objects that get
	/// shown, hidden and destroyed.
	/// </summary>
	private GameObject[]	m_goSteppingStoneHandlerArray = null;
	
	/// <summary>
	/// Indexed by the score value passed to DrawTimingScore. Init sizes every entry.
	/// </summary>
	public List<GameObject>	m_goTimingScoreList = null;
	public List<GameObject>	m_goTutorialGameScoreList = null;
	public List<GameObject>	m_goGameResultSpriteList = null;
	public List<GameObject>	m_goGameResultBtnList = null;
	public GameObject		m_goMapButton = null;
	public GameObject		m_go2DSceneSkipButton = null;
	public GameObject		m_go3DSceneSkipButton = null;
	public GameObject		m_goTitlePanel = null;
	
	private float			m_fStoryboardWidth = 0.0f;
	private float			m_fStoryboardHeight = 0.0f;

	public GameObject		m_goConversationRoot = null;
	public GameObject		m_goSkipButton = null;
	public GameObject		m_goCaptionRoot = null;
	public GameObject		m_go2DSceneButtonPanel = null;
	public GameObject		m_goPopupPanel = null;
	public GameObject		m_goCroquetBtn = null;
	public GameObject		m_goOnEscapePanel = null;
	public GameObject		m_goTheEnd = null;
	public GameObject		m_goBuyFullVersionPanel = null;
	
	static public TbUIManager UIManager {
		get {
			return ms_UIManager;
		}
	}

	public GameObject ConversationRoot {
		get {
			return m_goConversationRoot;
		}
	}																		
		
	public UIRoot GUILayerRoot {
		get {
			return m_GUILayerRoot;
		}
	}

	public UIRoot TrackLayerRoot {
		get {
			return m_trackLayerRoot;
		}
	}

	public UIRoot TickLayerRoot {
		get {
			return m_tickLayerRoot;
		}
	}

	public UIRoot RhythmLayerRoot {
		get {
			return m_rhythmLayerRoot;
		}
	}

	public UIRoot SectionLayerRoot {
		get {
			return m_sectionLayerRoot;
		}
	}

	public UIRoot SettingLayerRoot {
		get {
			return m_settingLayerRoot;
		}
	}
	
	public Camera UICamera {
		get {
			return m_UICamera;
		}
	}

	public Camera TickCamera {
		get {
			return m_tickCamera;
		}
	}

	public Camera TrackCamera {
		get {
			return m_trackCamera;
		}
	}

	public Camera SectionCamera {
		get {
			return m_sectionCamera;
		}
	}
	
	/// <summary>
	/// Awake runs before any Start, so other scripts can read UIManager from their own Start.
	/// Nothing else is set up here.
	/// </summary>
	void Awake ( ) {
		ms_UIManager = this;
	}
	
	/// <summary>
	/// Init needs the Inspector references and the real screen size. m_bInitialized is raised only
	/// after Init returns.
	/// </summary>
	void Start ( ) {
		Init ( );
		
		m_bInitialized = true;
	}
	
	void Update () {
	}
	
	/// <summary>
	/// Every size below is an authored pixel value multiplied by the screen-to-base ratio, and
	/// heights are also multiplied by ms_fHeightFactor, so that factor must be computed first. It
	/// equals (W*800)/(1280*H): 1 at 1280x800, about 1.111 at 1920x1080, and about 0.889 at
	/// 1280x900.
	/// </summary>
	public override void Init ( ) {
		// 스크린 비율
		ms_fHeightFactor = (Screen.width * ms_baseScreenSize.y) / (ms_baseScreenSize.x * Screen.height);

		// 타이밍 스코어 그림
		int iTimingScoreCount = m_goTimingScoreList.Count;
		// Every timing score sprite is centered horizontally, a quarter of the screen height up,
		// until DrawTimingScore moves it. At 1920x1080 the scale comes out 255 by about 118.5,
		// from 1080*79/800 = 106.65 times 1.111.
		for(int i = 0; i < iTimingScoreCount; i++) {
			Transform timingScoreTransform = m_goTimingScoreList[i].transform;
			timingScoreTransform.localPosition = new Vector3(0.0f, Screen.height*0.25f, 0.0f);
			timingScoreTransform.localScale = new Vector3(Screen.width*(170.0f/ms_baseScreenSize.x), Screen.height*(79.0f/ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);
		}

		// 2D 씬의 3D 씬으로 버튼
		GameObject goGo3DButton = m_go2DSceneButtonPanel.transform.FindChild ("BtnGo3D").gameObject;
		// One vector sizes both the collider and the Background child, so the clickable area
		// matches the drawn button.
		Vector3 vGo3DButtonScale = new Vector3(Screen.width*(54/ms_baseScreenSize.x), Screen.height*(55/ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);

		// Offset from the panel center, which is (421, -264) at 1280x800.
		goGo3DButton.transform.localPosition = new Vector3(Screen.width*(421/ms_baseScreenSize.x), Screen.height*-(264/ms_baseScreenSize.y), 0.0f);
		goGo3DButton.GetComponent<BoxCollider>().size = vGo3DButtonScale;
		goGo3DButton.transform.FindChild("Background").localScale = vGo3DButtonScale;

		// 타이틀 패널
		GameObject goTitle = m_goTitlePanel.transform.FindChild ("TitleSprite").gameObject;
		goTitle.transform.localPosition = new Vector3(0.0f, Screen.height*(107/ms_baseScreenSize.y), 0.0f);
		float fTitleWidth = Screen.width*(762/ms_baseScreenSize.x);
		// The title's height follows its width through a fixed ratio instead of ms_fHeightFactor,
		// which keeps the sprite's proportions. At 1280 wide it is 762 by about 335.
		goTitle.transform.localScale = new Vector3(fTitleWidth, fTitleWidth*0.4398907f, 1.0f);

		// The border is scaled to the full screen size in pixels.
		m_goTitlePanel.transform.FindChild ("BorderSprite").localScale = new Vector3(Screen.width, Screen.height, 1.0f);

		GameObject goCredit = m_goTitlePanel.transform.FindChild ("CreditBtn").gameObject;
		Vector3 vCreditButtonScale = new Vector3(Screen.width*(87/ms_baseScreenSize.x), Screen.height*(56/ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);
		// The credit button sits right of and above the center, at (532.5, 327) on the base
		// layout.
		goCredit.transform.localPosition = new Vector3(Screen.width*532.5f/ms_baseScreenSize.x, Screen.height*(327/ms_baseScreenSize.y), 0.0f);
		goCredit.transform.FindChild ("Background").localScale = vCreditButtonScale;
		goCredit.GetComponent<BoxCollider>().size = vCreditButtonScale;

		// 지도 보기 버튼
		Vector3 vMapButtonScale = new Vector3(Screen.width*(280/ms_baseScreenSize.x), Screen.height*(126/ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);
		m_goMapButton.transform.FindChild("Background").localScale = vMapButtonScale;
		m_goMapButton.transform.FindChild("Background").localPosition = Vector3.zero;
		m_goMapButton.GetComponent<BoxCollider>().size = vMapButtonScale;
		// Pins the map button to the left screen edge with x = -W/2 + width/2. At 1280x800 that
		// gives -640 + 140 = -500, and y lowers it by half its height, to -63.
		m_goMapButton.transform.localPosition = new Vector3(Screen.width*-0.5f+vMapButtonScale.x*0.5f, -vMapButtonScale.y*0.5f, 0.0f);

		m_go2DSceneSkipButton.transform.FindChild("Background").localScale = vMapButtonScale;
		m_go2DSceneSkipButton.transform.FindChild("Background").localPosition = Vector3.zero;
		m_go2DSceneSkipButton.GetComponent<BoxCollider>().size = vMapButtonScale;
		// Both skip buttons mirror the map button onto the right edge, at 640 - 140 = 500 on the
		// base size. Their Background children are re-centered so the sprite sits on the collider.
		m_go2DSceneSkipButton.transform.localPosition = new Vector3(Screen.width*0.5f-vMapButtonScale.x*0.5f, -vMapButtonScale.y*0.5f, 0.0f);

		m_go3DSceneSkipButton.transform.FindChild("Background").localScale = vMapButtonScale;
		m_go3DSceneSkipButton.transform.FindChild("Background").localPosition = Vector3.zero;
		m_go3DSceneSkipButton.GetComponent<BoxCollider>().size = vMapButtonScale;
		m_go3DSceneSkipButton.transform.localPosition = new Vector3(Screen.width*0.5f-vMapButtonScale.x*0.5f, -vMapButtonScale.y*0.5f, 0.0f);
		
		// 튜토리얼 실행 버튼
		m_goTutorialGameScoreList [(int)TUTORIAL_RESULT.GOOD].transform.localPosition = m_goTutorialGameScoreList [(int)TUTORIAL_RESULT.RETRY].transform.localPosition = new Vector3(0.0f, Screen.height * (158.0f / ms_baseScreenSize.y), 0.0f);
		m_goTutorialGameScoreList [(int)TUTORIAL_RESULT.GOOD].transform.localScale = new Vector3(Screen.width * (565.0f / ms_baseScreenSize.x), Screen.height * (190.0f / ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);
		m_goTutorialGameScoreList [(int)TUTORIAL_RESULT.RETRY].transform.localScale = new Vector3(Screen.width * (565.0f / ms_baseScreenSize.x), Screen.height * (190.0f / ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);
		
		// 게임 결과 창
		m_goGameResultSpriteList [(int)GAME_RESULT.SUCCESS].transform.localPosition = m_goGameResultSpriteList [(int)GAME_RESULT.FAIL].transform.localPosition = new Vector3(0.0f, Screen.height * (158.0f / ms_baseScreenSize.y), 0.0f);
		// The SUCCESS and FAIL sprites share a position but differ in size: 581x174 and 450x164 at
		// the base resolution.
		m_goGameResultSpriteList [(int)GAME_RESULT.SUCCESS].transform.localScale = new Vector3(Screen.width * (581.0f / ms_baseScreenSize.x), Screen.height * (174.0f / ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);
		m_goGameResultSpriteList [(int)GAME_RESULT.FAIL].transform.localScale = new Vector3(Screen.width * (450.0f / ms_baseScreenSize.x), Screen.height * (164.0f / ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);
		
		// 게임 결과 버튼
		Vector3 vResultButtonScale = new Vector3(Screen.width * (216.0f / ms_baseScreenSize.x), Screen.height * (95.0f / ms_baseScreenSize.y)*ms_fHeightFactor, 1.0f);
		// One size goes to both buttons' backgrounds and colliders, so the drawn areas and the hit
		// areas stay equal.
		m_goGameResultBtnList [(int)GAME_RESULT.SUCCESS].transform.FindChild ("Background").localScale = m_goGameResultBtnList[(int)GAME_RESULT.SUCCESS].GetComponent<BoxCollider>().size = m_goGameResultBtnList [(int)GAME_RESULT.FAIL].transform.FindChild ("Background").localScale = m_goGameResultBtnList [(int)GAME_RESULT.FAIL].GetComponent<BoxCollider>().size = vResultButtonScale;
		// y is measured up from the layout's bottom edge. At 800 high the SUCCESS button sits at
		// 257 - 400 = -143, and the FAIL button at 156 - 400 = -244, slightly left of it (x -37
		// against 38).
		m_goGameResultBtnList [(int)GAME_RESULT.SUCCESS].transform.localPosition = new Vector3(Screen.width * (38.0f / ms_baseScreenSize.x), Screen.height * ((257.0f - ms_baseScreenSize.y*0.5f) / ms_baseScreenSize.y), 0.0f);
		m_goGameResultBtnList [(int)GAME_RESULT.FAIL].transform.localPosition = new Vector3(Screen.width * (-37.0f / ms_baseScreenSize.x), Screen.height * ((156.0f - ms_baseScreenSize.y*0.5f) / ms_baseScreenSize.y), 0.0f);
	}

	/// <summary>
	/// Shows or hides only the sprite for the given result and leaves the other sprite as it is.
	/// Both result buttons are toggled together whatever the result.
	/// </summary>
	public void SetActiveGameResultScreen(GAME_RESULT result, bool bActive) {
		int iIndex = (int)result;
		
		m_goGameResultSpriteList [iIndex].SetActive (bActive);
		m_goGameResultBtnList [0].SetActive (bActive);
		m_goGameResultBtnList [1].SetActive (bActive);
	}
	
	/// <summary>
	/// Shows or hides the chosen tutorial sprite, hides any other one that is active, then always
	/// starts a 2-second timer that hides the chosen one, even when bActive is false. Each call
	/// starts its own timer, so an earlier timer can hide a sprite that a later call has just
	/// shown.
	/// </summary>
	public void SetActiveTutorialGameScore(TUTORIAL_RESULT result, bool bActive) {
		
		int iIndex = (int)result;
		int iScoreListCount = m_goTutorialGameScoreList.Count;
		
		m_goTutorialGameScoreList [iIndex].SetActive (bActive);
		for (int i = 0; i < iScoreListCount; ++i) {
			if (iIndex != i && m_goTutorialGameScoreList[i].activeInHierarchy)
				m_goTutorialGameScoreList [i].SetActive (false);
		}
		
		StartCoroutine (TutorialGameScoreDeactivateCo (iIndex));
	}
	
	private IEnumerator TutorialGameScoreDeactivateCo(int iIndex) {
		yield return new WaitForSeconds (2.0f);
		m_goTutorialGameScoreList [iIndex].SetActive (false);
	}
	
	/// <summary>
	/// ContinueBtn follows bContinueBtn separately, so it can stay hidden while the panel shows.
	/// When the panel is hidden, the default false turns it off as well.
	/// </summary>
	public void SetActiveGameTitle(bool bActive, bool bContinueBtn=false) {
		m_goTitlePanel.SetActive (bActive);
		m_goTitlePanel.transform.FindChild ("ContinueBtn").gameObject.SetActive (bContinueBtn);
	}
	
	/// <summary>
	/// Only page 1 is handled; any other page number leaves everything untouched.
	/// </summary>
	public void SetActiveGameManual(int iPageNumber, bool bActive) {
		switch(iPageNumber) {
		case 1:
			m_goPopupPanel.transform.FindChild("Background").gameObject.SetActive (bActive);
			m_goPopupPanel.transform.FindChild("RabbitRun").gameObject.SetActive (bActive);
			m_goPopupPanel.transform.FindChild("BtnStart").gameObject.SetActive (bActive);
			
			break;
		}
	}
	
	/// <summary>
	/// A higher camera depth draws later in Unity. With the buttons shown, the 2D scene camera
	/// drops to depth 2; otherwise it rises to 10.
	/// </summary>
	public void SetActive2DSceneButtons(bool bActive) {
		m_go2DSceneButtonPanel.SetActive (bActive);
		m_2DSceneCamera.depth = (bActive) ? 2 : 10;
	}
	
	/// <summary>
	/// Uses the first TbStoryPanel found under the story anchor, so a panel must already exist
	/// there, created by SetManualboardActive, or the lookup returns null.
	/// </summary>
	public void WriteASectionOnStoryboard() {
		m_goStoryAnchor.GetComponentInChildren<TbStoryPanel>().PlayASection ();
	}
	
	/// <summary>
	/// The flag is inverted: accelerating the typing means the panel no longer waits for outside
	/// input between sections.
	/// </summary>
	public void SetTypingAccelerating(bool bSet) {
		m_goStoryAnchor.GetComponentInChildren<TbStoryPanel>().SetWaitForExternalInputBetweenSections(!bSet);
	}
	
	/// <summary>
	/// Reads the Counter of the first Typewriter found under the story anchor.
	/// </summary>
	public int GetCurrentSectionIndex() {
		return m_goStoryAnchor.GetComponentInChildren<Typewriter>().Counter;
	}

	/// <summary>
	/// Each call spawns a new story panel under the anchor and remembers only that one. Scale and
	/// position are reset after parenting because assigning transform.parent keeps the world
	/// transform by default. The panel's button then sends strHandler to goTarget through its
	/// UIButtonMessage.
	/// </summary>
	public void SetManualboardActive(string strEventName, GameObject goTarget, string strHandler) {
		GameObject goNewPanel = Instantiate (m_goStoryPanelPrefab) as GameObject;
		goNewPanel.transform.parent = m_goStoryAnchor.transform;
		goNewPanel.transform.localScale = Vector3.one;
		goNewPanel.transform.localPosition = Vector3.zero;
		m_goStoryPanel = goNewPanel;

		TbStoryPanel storyPanel = goNewPanel.GetComponent<TbStoryPanel> ();
		
		string[] str = {"T", "E", "S", "T"};
		storyPanel.Ready(Screen.width, Screen.height, str);

		storyPanel.m_goButton.GetComponent<UIButtonMessage>().target = goTarget;
		storyPanel.m_goButton.GetComponent<UIButtonMessage>().functionName = strHandler;
	}

	public void SetManualboardDeactive() {
		Destroy (m_goStoryPanel);
		m_goStoryPanel = null;
	}

	/// <summary>
	/// Chooses the action by the clicked object's name; any other name skips both cases.
	/// StartGameBtn also hides the pressed button after starting the page.
	/// </summary>
	private void ButtonHandler(GameObject go) {
		string strName = go.name;
		switch (strName) {
			case "StoryOKBtn":
				WorldManager.BookManager.StartPage ();
			break;

			case "StartGameBtn":
				WorldManager.BookManager.StartPage ();
				go.SetActive(false);
			break;
		}
		Debug.Log ("Dumping");
	}
	
	/// <summary>
	/// Turns on the timing panel, shows the jump handler again in case SetJumpCrouchHide turned it
	/// off, and lays out two timing buttons and two jump buttons. Every button's background and
	/// collider get fBtnSize so the hit area matches the image. All four send ButtonHandler to
	/// goEvent, so that object needs a method of that name.
	/// </summary>
	public void SetTimingControllerActive(GameObject goEvent, float fBtnSize, float fSpriteSize) {
		m_goTimingControllerPanel.SetActive (true);
		m_goTimingSpriteLeft.transform.localScale = m_goTimingSpriteRight.transform.localScale = new Vector3 (fSpriteSize, fSpriteSize);
				
		GameObject goLeftTimingHandler = m_goTimingControllerPanel.transform.FindChild ("LeftHandler").gameObject;
		GameObject goRightTimingHandler = m_goTimingControllerPanel.transform.FindChild ("RightHandler").gameObject;
		GameObject goJumpHandler = m_goTimingControllerPanel.transform.FindChild ("JumpHandler").gameObject;
		
		if(goJumpHandler.activeInHierarchy == false) {
			goJumpHandler.SetActive (true);
		}
		
		float fHalfScreenWidth = Screen.width / 2.0f;
		// 타이밍 맞추기 버튼
		
		goLeftTimingHandler.transform.localPosition = new Vector3 ((-Screen.width)*(323/ms_baseScreenSize.x), (-Screen.height)*(115/ms_baseScreenSize.y), 0.0f);
		// Mirrors the left handler; at 1280x800 the two sit at x = ±323, y = -115.
		goRightTimingHandler.transform.localPosition = new Vector3 (Screen.width*(323/ms_baseScreenSize.x), (-Screen.height)*(115/ms_baseScreenSize.y), 0.0f);
		
		// 점프 버튼
		goJumpHandler.transform.Find ("JumpLeftButton").localPosition = new Vector3 ((-Screen.width)*(486/ms_baseScreenSize.x), Screen.height*(171.1112f/ms_baseScreenSize.y), 0.0f);
		// The jump buttons mirror each other at x = ±486, y = 171.1 on the base size, above the
		// timing buttons.
		goJumpHandler.transform.Find ("JumpRightButton").localPosition = new Vector3 (Screen.width * (486 / ms_baseScreenSize.x), Screen.height * (171.1112f / ms_baseScreenSize.y), 0.0f);
		
		// 버튼 사이즈, 백그라운드 설정
		goLeftTimingHandler.transform.Find ("LeftButton/Background").localScale = goRightTimingHandler.transform.Find ("RightButton/Background").localScale = (new Vector3 (fBtnSize, fBtnSize, 1.0f));
		// GetComponentInChildren takes the first collider and the first button message under each
		// handler, so each handler is expected to hold a single button.
		goLeftTimingHandler.GetComponentInChildren<BoxCollider> ().size = goRightTimingHandler.GetComponentInChildren<BoxCollider> ().size = (new Vector3 (fBtnSize, fBtnSize, 0.0f));
		goLeftTimingHandler.GetComponentInChildren<UIButtonMessage>().target = goRightTimingHandler.GetComponentInChildren<UIButtonMessage>().target = goEvent;
		goLeftTimingHandler.GetComponentInChildren<UIButtonMessage>().functionName = goRightTimingHandler.GetComponentInChildren<UIButtonMessage>().functionName = "ButtonHandler";

		goJumpHandler.transform.Find ("JumpLeftButton/Background").localScale = goJumpHandler.transform.Find ("JumpRightButton/Background").localScale = (new Vector3 (fBtnSize, fBtnSize, 1.0f));
		// Needs at least two colliders under the jump handler. Both get the same size, so their
		// order does not matter.
		BoxCollider[] bcArray = goJumpHandler.GetComponentsInChildren<BoxCollider> ();
		bcArray [0].size = (new Vector3 (fBtnSize, fBtnSize, 1.0f));
  		bcArray[1].size = (new Vector3 (fBtnSize, fBtnSize, 1.0f));

		// Also needs at least two UIButtonMessage components; both get the same target and method.
		UIButtonMessage[] uibtnmsgArray = goJumpHandler.GetComponentsInChildren<UIButtonMessage> ();
		uibtnmsgArray [0].target = uibtnmsgArray [1].target = goEvent;
		uibtnmsgArray [0].functionName = uibtnmsgArray [1].functionName = "ButtonHandler";
	}
	
	/// <summary>
	/// Hides only the jump part; the next SetTimingControllerActive shows it again.
	/// </summary>
	public void SetJumpCrouchHide() {
		GameObject goJumpHandler = m_goTimingControllerPanel.transform.FindChild ("JumpHandler").gameObject;
		goJumpHandler.SetActive (false);
	}

	public void SetTimingControllerDeactive() {
		m_goTimingControllerPanel.SetActive(false);
	}

	/// <summary>
	/// The two-argument Vector3 leaves z at 0.
	/// </summary>
	public void SetTimingSpriteSize(bool bLeftHandle, float fSize) {
		if(bLeftHandle) {
			m_goTimingSpriteLeft.transform.localScale = new Vector3(fSize, fSize);
		}
		
		else {
			m_goTimingSpriteRight.transform.localScale = new Vector3(fSize, fSize);
		}
	}
	
	/// <summary>
	/// Started by method name, so the coroutine must remain a method of this class with exactly
	/// that name and one parameter.
	/// </summary>
	public void SetJumpButtonBackgroundSprite(bool bLeftHand) {
		StartCoroutine ("ChangeSpriteJumpBtn", bLeftHand);
	}
	
	/// <summary>
	/// Switches the left or right jump button to its focus sprite for 0.6 s, then restores the
	/// previous name only if the focus sprite is still set, so a change made in between is kept.
	/// With two quick calls, the second records the focus name as its previous value. When it
	/// wakes, the first call has already restored the original, so its check fails and the original
	/// stays.
	/// </summary>
	private IEnumerator ChangeSpriteJumpBtn(bool bLeftHand) {
		if(bLeftHand) {
			string strFormer = m_jumpBtnSpriteLeft.spriteName;
			m_jumpBtnSpriteLeft.spriteName = "game_btn02_left_foc";

			yield return new WaitForSeconds(0.6f);
		
			if(m_jumpBtnSpriteLeft.spriteName == "game_btn02_left_foc") {
				m_jumpBtnSpriteLeft.spriteName = strFormer;
			}
		}
		
		else {
			string strFormer = m_jumpBtnSpriteRight.spriteName;
			m_jumpBtnSpriteRight.spriteName = "game_btn02_right_foc";

			yield return new WaitForSeconds(0.6f);

			if(m_jumpBtnSpriteRight.spriteName == "game_btn02_right_foc") {
				m_jumpBtnSpriteRight.spriteName = strFormer;
			}			
		}
	}
	
	/// <summary>
	/// Started by name like SetJumpButtonBackgroundSprite, with the same constraint on the
	/// coroutine's name and parameter.
	/// </summary>
	public void SetTimingButtonBackgroundSprite(bool bLeftHand) {
		StartCoroutine ("ChangeSprite", bLeftHand);
	}
	
	/// <summary>
	/// Same pattern as ChangeSpriteJumpBtn, applied to the timing buttons' sprites.
	/// </summary>
	private IEnumerator ChangeSprite(bool bLeftHand) {
		if(bLeftHand) {
			string strFormer = m_timingBtnSpriteLeft.spriteName;
			m_timingBtnSpriteLeft.spriteName = "game_btn01_left_foc";

			yield return new WaitForSeconds(0.6f);
		
			if(m_timingBtnSpriteLeft.spriteName == "game_btn01_left_foc") {
				m_timingBtnSpriteLeft.spriteName = strFormer;
			}
		}
		
		else {
			string strFormer = m_timingBtnSpriteRight.spriteName;
			m_timingBtnSpriteRight.spriteName = "game_btn01_right_foc";

			yield return new WaitForSeconds(0.6f);

			if(m_timingBtnSpriteRight.spriteName == "game_btn01_right_foc") {
				m_timingBtnSpriteRight.spriteName = strFormer;
			}			
		}
	}
	
	/// <summary>
	/// iScore picks which score sprite to show and must be a valid index into m_goTimingScoreList.
	/// The sprite takes the x of the pressed side's handler and a fixed y of -22/800 of the screen
	/// height (-22 at 800 high), then shows for 0.8 s.
	/// </summary>
	public void DrawTimingScore(int iScore, bool bLeftBtn) {
		Vector3 vTargetPosition;

		if(bLeftBtn) {
			vTargetPosition = m_goTimingControllerPanel.transform.FindChild("LeftHandler").localPosition;
		}
		
		else {
			vTargetPosition = m_goTimingControllerPanel.transform.FindChild("RightHandler").localPosition;
		}

		vTargetPosition.y = Screen.height*(-22.0f/ms_baseScreenSize.y);
		
		m_goTimingScoreList[iScore].transform.localPosition = vTargetPosition;
		StartCoroutine(DrawTimingScoreCo(iScore));
	}
	
	private IEnumerator DrawTimingScoreCo(int iIndex) {
		m_goTimingScoreList[iIndex].SetActive (true);
		yield return new WaitForSeconds(0.8f);
		
		m_goTimingScoreList[iIndex].SetActive (false);
	}
	
	/// <summary>
	/// Builds one guide per entry in vControllerPos and replaces both arrays, so it must run before
	/// any of the index-based stepping-stone methods. Guides are parented to the stepping-stone
	/// panel and left inactive until SetSteppingStoneGameHandlerActive turns one on.
	/// </summary>
	public void InstantiateSteppingStoneGameController(Vector3[] vControllerPos, GameObject goTarget, string strTargetMethod, float fButtonSize, float fTimerSize) {
		int iHandlerCount = vControllerPos.Length;
		
		m_goSteppingStoneGuideArray = new GameObject[iHandlerCount];
		m_goSteppingStoneHandlerArray = new GameObject[iHandlerCount];
		for(int i = 0; i < iHandlerCount; i++) {
			GameObject goGuide = Instantiate(m_goSteppingStoneGuidePrefab) as GameObject;
			BoxCollider guideBoxCollider = goGuide.GetComponentInChildren<BoxCollider>();
			guideBoxCollider.size = new Vector3(fButtonSize, fButtonSize, 1.0f);
			
			guideBoxCollider.gameObject.transform.Find("Background").localScale = new Vector3(fButtonSize, fButtonSize, 1.0f);
			
			m_goSteppingStoneGuideArray[i] = goGuide.transform.Find("TimingGuide").gameObject;
			m_goSteppingStoneGuideArray[i].transform.localScale = new Vector3(fTimerSize, fTimerSize, 1.0f);
			
			UIButtonMessage uimsg = goGuide.GetComponentInChildren<UIButtonMessage>();
			uimsg.target = goTarget;
			uimsg.functionName = strTargetMethod;
			// Names each button object by its index ("0", "1" and so on), so receivers of the
			// message can tell the buttons apart by name.
			uimsg.gameObject.name = string.Empty + i;
			
			// Parenting happens after sizing, and position and scale are then set in the panel's
			// local space.
			goGuide.transform.parent = m_goSteppingStoneGamePanel.transform;
			goGuide.transform.localPosition = vControllerPos[i];
			goGuide.transform.localScale = Vector3.one;
			
			goGuide.SetActive(false);
			
			m_goSteppingStoneHandlerArray[i] = goGuide;
		}
	}
	
	public void SetSteppingStoneGameControllerActive() {
		m_goSteppingStoneGamePanel.SetActive(true);
	}
	
	/// <summary>
	/// Destroys every guide from the last build and hides the panel. The arrays keep their
	/// references until the next build.
	/// </summary>
	public void SetSteppingStoneGameControllerDeactive() {
		int iHandlerCount = m_goSteppingStoneHandlerArray.Length;
		for(int i = 0; i < iHandlerCount; i++) {
			Destroy(m_goSteppingStoneHandlerArray[i]);
		}
		
		m_goSteppingStoneGamePanel.SetActive(false);
	}
	
	/// <summary>
	/// iIndex follows the order of the positions passed to InstantiateSteppingStoneGameController.
	/// </summary>
	public void SetSteppingStoneGameTimerSize(int iIndex, float fNewSize) {
		m_goSteppingStoneGuideArray[iIndex].transform.localScale = new Vector3(fNewSize, fNewSize);
	}
	
	public void SetSteppingStoneGameHandlerActive(int iIndex, bool bSet) {
		m_goSteppingStoneHandlerArray[iIndex].SetActive(bSet);
	}
	
	public bool IsOnTheGameHandler(Vector3 vPos) {
		Debug.Log("mouse Pos: " + vPos);
		
		int iHandlerCount = m_goSteppingStoneHandlerArray.Length;
		
		for(int i = 0; i < iHandlerCount; i++) {
			Debug.Log (m_goSteppingStoneHandlerArray[i].transform.position.x);
			Debug.Log (m_goSteppingStoneHandlerArray[i].transform.position.y);
			Debug.Log (m_goSteppingStoneHandlerArray[i].transform.position.z);
		}
		
		return true;
	}
	
	/// <summary>
	/// Showing waits in a coroutine and starts only when the map button is not already active.
	/// Hiding is immediate and also hides the 3D skip button.
	/// </summary>
	public void SetActiveMapViewButton(bool bActive) {
		if(bActive && !m_goMapButton.activeInHierarchy) {
			StartCoroutine(SetActiveMapViewButtonCo());
		}
		
		else if(!bActive) {
			m_goMapButton.SetActive(false);
			m_go3DSceneSkipButton.SetActive(false);
		}
	}
	
	private IEnumerator SetActiveMapViewButtonCo() {
		TbBookManager bookManager = WorldManager.BookManager;
		
		// Polls every 0.1 s until the current page has started. Leaving page 1 clears the current
		// page until the next one is created.
		while(bookManager.CurPageScrt == null || bookManager.CurPageScrt.IsStart == false) {
			yield return new WaitForSeconds(0.1f);
		}
		
		// The 3D skip button joins the map button only when the book manager reports a next-page
		// preference above -1 or its last-page flag is set, and the game UI panel is not showing.
		m_goMapButton.SetActive(true);
		if(WorldManager.BookManager.GetNextPagePreference() > -1 || WorldManager.BookManager.DidAliceGoToLastPage) {
			if(TbGameUIManager.GameUIManager.IsShowPanel == false) {
				m_go3DSceneSkipButton.SetActive(true);
			}
		}
	}
	
	public void SetActiveOnEscapePanel(bool bActive) {
		m_goOnEscapePanel.SetActive(bActive);
	}

	public void TheEnd () {
			m_goTheEnd.SetActive(true);
	}
	
	/// <summary>
	/// Both showing and hiding are skipped unless there is a next-page preference above -1 or the
	/// last-page flag is set, so otherwise the button keeps its current state.
	/// </summary>
	public void SetActive2DSceneSkipButton(bool bActive) {
		if(WorldManager.BookManager.GetNextPagePreference() > -1 || WorldManager.BookManager.DidAliceGoToLastPage) {
			m_go2DSceneSkipButton.SetActive(bActive);
		}
	}
	
	public void SetActive3DSceneSkipButton(bool bActive) {
		m_go3DSceneSkipButton.SetActive(bActive);
	}
	
	public void SetActiveBuyFullVersion(bool bActive) {
		m_goBuyFullVersionPanel.SetActive(bActive);
	}

	/// <summary>
	/// Hides the purchase panel before asking the application to quit.
	/// </summary>
	public void OnBtnClose() {
		SetActiveBuyFullVersion(false);
		UnityEngine.Application.Quit();
	}

	/// <summary>
	/// The store page that opens depends on the resource manager's Korean-language flag.
	/// </summary>
	public void OnBtnRate() {
		if(TbResourceManager.ResourceManager.m_bIsKorean) {
			UnityEngine.Application.OpenURL("market://details?id=com.example.alice3dlite");
		}
		
		else {
			UnityEngine.Application.OpenURL("market://details?id=com.sample.aliceinwllite");
		}
	}

	/// <summary>
	/// Chooses the store page by the same Korean-language flag as OnBtnRate.
	/// </summary>
	public void OnBtnDownloadFull() {
		if(TbResourceManager.ResourceManager.m_bIsKorean) {
	        UnityEngine.Application.OpenURL("market://details?id=com.example.alice3d");
		}

		else {
			UnityEngine.Application.OpenURL("market://details?id=com.sample.aliceinwl");
		}
	}
}
