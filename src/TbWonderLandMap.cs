/*
 * Builds and runs a page-selection map drawn on the 2DScene layer. Awake creates one animated
 * plane-mesh button for each page texture, plus option and exit buttons and a title, and sets
 * m_bAwoken only if its checks pass. View starts ViewCo, which waits for that flag, lays
 * everything out from base-screen pixel coordinates, and picks each page's look from the book
 * manager's preferences. Clicks come back to SceneSelectHandler by button name: a first click
 * selects a page and a second click on it moves the book there and fades the map out.
 * FadeOutInactive and FadeInActive later hide and re-show the map, re-reading the current page,
 * inactive pages and mushroom counts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TbWonderLandMap : MonoBehaviour
{
    //bool variables
    private static TbWonderLandMap ms_wonderLandMap;        //wonderlandmap 스크립트를 가진 gameobject에 들어있는 컴포넌트 캐싱
    private bool    m_bAwoken           ;                   //Awake가 호출됐으면 true
    private bool    m_bInitialized      ;                   //View(wonderlandmap이 화면에 보여지는 단계)가 호출됐으면 true
    private bool    m_bGoToThePage      ;                   //선택된 page로 이동할것이면 true. 처음부터 선택된 page라면 이동하지 않는다
    private bool    m_bEnable           ;                   //누를수 있는 단계면 true
    private bool    m_bViewing          ;                   //보여지는 상태면 true

    //component variables
    private Camera  m_camera            ;                   //map을 보여주는 카메라(2dscene그려주는 카메라)
    private TbWonderLandMapResource m_mapResource;
    private TbBookManager   m_bookManagerScrt              ;
    //버튼과 mushroom을 만들때 사용하는 texture, 이는 awake에서 모두 설정됨. imgui로 보여질때는 맵 버튼 render transition을 이용
    private Texture m_texMap                ;               // map texture
    private Texture m_texMushroom           ;               // mushroom texture
    private List<Texture>    m_texNormalPageList    ;       // page normal state
    private List<Texture>    m_texSelectedPageList  ;       // page selected state
    private List<Texture>    m_texTabEffectList     ;       // page button animation
    private List<Texture>    m_texInactivePageList  ;       // impassable page texture
    private List<Texture>    m_texCurrentPageList   ;       // current page texture

    //map objects
    private TbUIPlaneMesh   m_map                   ;       //배경 map, scenecontrol object layer에 넣기 위해 유니티 UI 시스템 사용하지 않음
    private TbPlaneMeshButton[] m_buttonArray       ;       //선택가능한 page list
    /// <summary>
    /// Holds each page's preference value; negative values mark inactive pages. AddMushroom reads
    /// the old value to decide how many mushrooms are still missing.
    /// </summary>
    private int[] m_iMushroomCntArray               ;       //버섯 개수 list

        //layer에 렌더링하는 버튼들
    private TbPlaneMeshButton m_optionButton;                //설정창으로 넘어가는 버튼
    private Texture m_texOptionBtnNormal    ;               //설정창 버튼 normal texture
    private Texture m_texOptionBtnSelected  ;               //설정창 버튼 selected texture

    private TbPlaneMeshButton m_exitButton  ;               //story book으로 넘어가는 버튼
    private Texture m_texExitBtnNormal      ;               //누를수없는 texture
    private Texture m_texExitBtnSelected    ;               //누를수 있는 텍스쳐
    private Texture m_texMapTitle           ;
    private TbUIPlaneMesh   m_mapTitle              ;

    //variables
    private int m_iFirstPageAtFirstTime     ;                   //처음으로 맵을 누르고 들어왔을 때 막혀있지 않은 최근 페이지
    private List<int> m_iInactiveButtonList ;                   //막혀있는 페이지
    private int m_iCurSelectedPage          ;                   //선택된 page index
    private int m_iPrevSelectedPage         ;                   //이전에 선택한 page index



    /// <summary>
    /// Newest entry at index 0; FadeInActive reads index 1 as the page before the latest one.
    /// </summary>
    private List<int> m_pageHistoryStack    ;                   //page index history 처음에 map스크립트로 들어가면 책이 보여지고있는 index가 0으로 들어감


    /// <summary>
    /// Caps the mushrooms drawn on one button, whatever the preference value.
    /// </summary>
    private readonly int m_iLimitMushroom   = 3;
    /// <summary>
    /// Pixel sizes of the mushroom and page-button artwork; AddMushroom divides by them to scale
    /// offsets to the real button size.
    /// </summary>
    private readonly Vector2 m_vMushroomPixelSize   = new Vector2(23.0f, 24.0f);
    private readonly Vector2 m_vPageButtonPixelSize = new Vector2(182.0f, 254.0f);

    /// <summary>
    /// Used both as the Resources path of the clip and as the clip name on every button, so Play
    /// and Stop by name find it.
    /// </summary>
    private string m_strSelectAnimationName = "TickTock";
    public bool IsViewing { get { return m_bViewing; } }
    public int SelectedPage {get{ return m_iCurSelectedPage; }}
    /// <summary>
    /// Lazily finds the object under either of two names and caches its component.
    /// </summary>
    public static TbWonderLandMap WonderLandMap
    {
        get
        {
            if (ms_wonderLandMap == null)
            {
                GameObject goMap = GameObject.Find("WonderLandMap");
                if (goMap == null)
                    goMap = GameObject.Find("WonderLandMap_eng");
                ms_wonderLandMap = goMap.GetComponent<TbWonderLandMap>();
            }
            return ms_wonderLandMap;
        }
    }

    // Use this for initialization
	void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
    }

    /// <summary>
    /// If the resource component is absent, returns before m_bAwoken is set, so ViewCo keeps
    /// polling.
    /// </summary>
    void Awake()
    {
        //texture, layer, transform 설정
        m_mapResource = gameObject.GetComponent<TbWonderLandMapResource>();
        if (m_mapResource == null)
            return;

        
        // The count of normal-state page textures decides how many buttons and mushroom slots
        // exist.
        int n = m_mapResource.NumberOfPage();
        m_buttonArray = new TbPlaneMeshButton[n];
        m_iMushroomCntArray = new int[n];
        AnimationClip selectAnimationClip = Resources.Load<AnimationClip>(m_strSelectAnimationName);

        for (int i = 0; i < n; i++)
        {
            // The name is the page index as text; ViewCo and SceneSelectHandler parse it back, so
            // it must stay a plain integer.
            GameObject newObj = new GameObject(i.ToString(), new System.Type[] { typeof(TbPlaneMeshButton) });
            newObj.transform.parent = transform;
            newObj.transform.localPosition = Vector3.zero;
            newObj.transform.localRotation = Quaternion.identity;
            m_buttonArray[i] = newObj.GetComponent<TbPlaneMeshButton>();
            // The select clip is registered under m_strSelectAnimationName so later calls by that
            // name reach it.
            Animation anim = newObj.AddComponent<Animation>();
            anim.AddClip(selectAnimationClip, m_strSelectAnimationName);
            // Must match the layer m_camera draws, or the buttons would not be seen.
            newObj.layer = LayerMask.NameToLayer("2DScene Layer");
        }

        m_optionButton = new GameObject("OptionBtn", new System.Type[] { typeof(TbPlaneMeshButton) }).GetComponent<TbPlaneMeshButton>();
        m_optionButton.transform.parent = transform;
        m_optionButton.transform.localPosition = Vector3.zero;
        m_optionButton.transform.localRotation = Quaternion.identity;

        m_exitButton = new GameObject("ExitBtn", new System.Type[] { typeof(TbPlaneMeshButton) }).GetComponent<TbPlaneMeshButton>();
        m_exitButton.transform.parent = transform;
        m_exitButton.transform.localPosition = Vector3.zero;
        m_exitButton.transform.localRotation = Quaternion.identity;

        m_mapTitle = new GameObject("MapTitle", new System.Type[] { typeof(TbUIPlaneMesh) }).GetComponent<TbUIPlaneMesh>();
        m_mapTitle.transform.parent = transform;
        m_mapTitle.transform.localPosition = Vector3.zero;
        m_mapTitle.transform.localRotation = Quaternion.identity;
        m_exitButton.gameObject.layer = m_optionButton.gameObject.layer = m_mapTitle.gameObject.layer = LayerMask.NameToLayer("2DScene Layer");

        //variables 초기화
        m_bAwoken = false;
        m_bInitialized = false;
        // ViewCo clears this when the saved page gets the current-page button.
        m_bGoToThePage = true;
        m_bEnable = false;
        m_bViewing = false;

        ms_wonderLandMap = this;
        // -1 means no page is selected; later code checks >= 0 before indexing the button array.
        m_iCurSelectedPage = -1;
        m_iInactiveButtonList = new List<int>();


        m_texMap = m_mapResource.MapTexture;
        m_texMushroom = m_mapResource.MushroomTexture;
        m_texNormalPageList = m_mapResource.PageNormalStateTextureList;
        m_texSelectedPageList = m_mapResource.PageSelectedStateTextureList;
        m_texTabEffectList = m_mapResource.PageTabEffectTextureList;
        m_texInactivePageList = m_mapResource.PageInactiveTextureList;
        m_texCurrentPageList = m_mapResource.PageCurrentTextureList;
        m_texOptionBtnNormal = m_mapResource.OptionBtnNormalTexture;
        m_texOptionBtnSelected = m_mapResource.OptionBtnSelectedTexture;
        m_texExitBtnNormal = m_mapResource.ExitBtnNormalTexture;
        m_texExitBtnSelected = m_mapResource.ExitBtnSelectedTexture;
        m_texMapTitle = m_mapResource.MapTitleTexture;

        //page history stack initialize
        m_pageHistoryStack = new List<int>();

        //2dScene camera 찾기
        m_camera = GameObject.FindWithTag("2DScene").transform.FindChild("2DScene Camera").camera;

        if (m_buttonArray == null || 
            m_camera == null || 
            m_texNormalPageList == null||
            m_exitButton == null)
        {
            Debug.Log("TbWonderLandMap initialize error");
        }
        else
        {
            m_bAwoken = true;
        }
    }

    /// <summary>
    /// Public entry that shows the map; the actual work is delayed in ViewCo until Awake has
    /// succeeded.
    /// </summary>
    public void View(bool bFading, float fFadeTime = 1.0f)
    {
        StartCoroutine(ViewCo(bFading, fFadeTime));
    }

    IEnumerator ViewCo(bool bFading, float fFadeTime)
    {
        //awake에서 initialized 체크

        while (!m_bAwoken)
        {
            // Polls every 0.1 s until Awake has passed its checks.
            yield return new WaitForSeconds(0.1f);
        }

        // The background mesh lives on this object itself and is reused if already present.
        m_map = gameObject.GetComponent<TbUIPlaneMesh>();
        if (!m_map)
        {
            m_map = gameObject.AddComponent<TbUIPlaneMesh>();
        }

        // Pixel positions below are divided by this base size to get viewport coordinates from 0
        // to 1.
        Vector3 vBase = TbUIManager.ms_baseScreenSize;
        Vector3 vTopLeftViewport = Vector3.zero;
        Vector3 vBottomRightViewport = Vector3.zero;

        m_bookManagerScrt = TbWorldManager.WorldManager.BookManager;

        // Preferences hold 1-based page numbers; subtracting one gives a button index, clamped to
        // 0. A saved 3 becomes index 2; a saved 0 becomes 0.
        int iSavePageNumber = m_bookManagerScrt.GetCurrentPagePreference() - 1;
        if (iSavePageNumber < 0)
            iSavePageNumber = 0;
        
        m_iFirstPageAtFirstTime = m_iPrevSelectedPage = iSavePageNumber;


        //배경과 배경의 page 버튼 생성
        Color buttonColor = Color.white;
        // With fading, everything starts fully transparent.
        if (bFading)
            buttonColor.a = 0.0f;

        // Viewport (0,1) to (1,0) covers the whole screen; depth 2.8 puts the background behind
        // the buttons and title at depth 1.
        m_map.SetUIPlaneMesh(m_camera.ViewportToWorldPoint(new Vector3(0.0f, 1.0f, 2.8f)),
                             m_camera.ViewportToWorldPoint(new Vector3(1.0f, 0.0f, 2.8f)),
                             buttonColor, m_texMap, false);

        //Title
        m_mapTitle.SetUIPlaneMesh(m_camera.ViewportToWorldPoint(new Vector3(821.0f / vBase.x, 226.0f / vBase.y, 1.0f)),
                            m_camera.ViewportToWorldPoint(new Vector3(1167.0f / vBase.x, 17.0f / vBase.y, 1.0f)),
                            buttonColor, m_texMapTitle, true);

        // Y scale is multiplied by the UI height factor; every button below gets the same
        // correction.
        Vector3 vScaleTemp = m_mapTitle.transform.localScale;
        vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
        m_mapTitle.transform.localScale = vScaleTemp;


        Color colorGray = Color.gray;
        colorGray.a = 0.0f;
        // Converted to an index like the saved page; the saved page is shown as current only when
        // its index is below this.
        int iMaxPage = m_bookManagerScrt.LastPageNumber - 1;
        for (int i = 0, n = m_buttonArray.Length; i < n; i++)
        {
            // Each case gives a button's top-left and bottom-right in base pixels, all 182 by 254
            // pixels to match m_vPageButtonPixelSize; case 0 gives 341 - 159 = 182 and 772 - 518 =
            // 254.
            int iPageNumber = int.Parse(m_buttonArray[i].gameObject.name);
            switch (iPageNumber)
            {
                case 0:
                    vTopLeftViewport = new Vector3(159.0f / vBase.x, 772.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(341.0f / vBase.x, 518.0f / vBase.y, 1.0f);
                    break;
                case 1:
                    vTopLeftViewport = new Vector3(437.0f / vBase.x, 754.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(619.0f / vBase.x, 500.0f / vBase.y, 1.0f);
                    break;
                case 2:
                    vTopLeftViewport = new Vector3(539.0f / vBase.x, 592.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(721.0f / vBase.x, 338.0f / vBase.y, 1.0f);
                    break;
                case 3:
                    vTopLeftViewport = new Vector3(282.0f / vBase.x, 476.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(464.0f / vBase.x, 222.0f / vBase.y, 1.0f);
                    break;
                case 4:
                    vTopLeftViewport = new Vector3(483.0f / vBase.x, 305.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(665.0f / vBase.x, 51.0f / vBase.y, 1.0f);
                    break;
                case 5:
                    vTopLeftViewport = new Vector3(683.0f / vBase.x, 412.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(865.0f / vBase.x, 158.0f / vBase.y, 1.0f);
                    break;
                case 6:
                    vTopLeftViewport = new Vector3(994.0f / vBase.x, 539.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(1176.0f / vBase.x, 285.0f / vBase.y, 1.0f);
                    break;
                case 7:
                    vTopLeftViewport = new Vector3(748.0f / vBase.x, 722.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(930.0f / vBase.x, 468.0f / vBase.y, 1.0f);
                    break;
                case 8:
                    vTopLeftViewport = new Vector3(943.0f / vBase.x, 794.0f / vBase.y, 1.0f);
                    vBottomRightViewport = new Vector3(1125.0f / vBase.x, 540.0f / vBase.y, 1.0f);
                    break;
            }
            // Every button, including option and exit, reports clicks to the same handler, which
            // tells them apart by name.
            m_buttonArray[i].SetEventReceiver(gameObject, "SceneSelectHandler");

            // Page numbers are 1-based here. A negative value makes the page inactive; any other
            // value is its mushroom count.
            int iPagePreferenceValue = m_bookManagerScrt.GetPagePreference(i + 1);
            // The saved page gets the current-page texture, starts its animation, becomes the
            // selection and goes first into the history. m_bGoToThePage is cleared so its first
            // click only arms it.
            if (iSavePageNumber == i && i < iMaxPage)
            {
                m_buttonArray[i].MakeButton(vTopLeftViewport, vBottomRightViewport, m_camera, buttonColor, true,
                                m_texCurrentPageList[iPageNumber], m_texSelectedPageList[iPageNumber], false, true);
                m_buttonArray[i].animation.Play(m_strSelectAnimationName);
                m_iCurSelectedPage = i;
                m_bGoToThePage = false;
                AddMushroom(i, iPagePreferenceValue);
                m_pageHistoryStack.Insert(0, i);
            }
            else if (iPagePreferenceValue >= 0)
            {
                m_buttonArray[i].MakeButton(vTopLeftViewport, vBottomRightViewport, m_camera, buttonColor, true,
                                m_texNormalPageList[iPageNumber], m_texSelectedPageList[iPageNumber], false, true);
                AddMushroom(i, iPagePreferenceValue);
            }
            else
            {
                // Inactive pages get no selected texture and are listed so SetEnable and
                // FadeInActive leave them alone.
                m_buttonArray[i].MakeButton(vTopLeftViewport, vBottomRightViewport, m_camera, buttonColor, true,
                                m_texInactivePageList[iPageNumber], null, false, false);
                m_iInactiveButtonList.Add(i);
            }
            vScaleTemp = m_buttonArray[i].transform.localScale;
            vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
            m_buttonArray[i].transform.localScale = vScaleTemp;
            // Stores the raw value, negative for inactive pages; AddMushroom treats a negative old
            // count as zero.
            m_iMushroomCntArray[i] = iPagePreferenceValue;
        }

        m_exitButton.SetEventReceiver(gameObject, "SceneSelectHandler");
        // Sits at x 279–414 in base pixels, next to the option button at 144–279 in the same
        // 13–107 band, and starts with transparent gray.
        m_exitButton.MakeButton(m_camera.ViewportToWorldPoint(new Vector3(279.0f / vBase.x, 107.0f / vBase.y, 1.0f)),
                                m_camera.ViewportToWorldPoint(new Vector3(414.0f / vBase.x, 13.0f / vBase.y, 1.0f)), colorGray, false,
                                m_texExitBtnNormal,
                                m_texExitBtnSelected,
                                false, false);
        vScaleTemp = m_exitButton.transform.localScale;
        vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
        m_exitButton.transform.localScale = vScaleTemp;

        m_optionButton.SetEventReceiver(gameObject, "SceneSelectHandler");

        m_optionButton.MakeButton(m_camera.ViewportToWorldPoint(new Vector3(144.0f / vBase.x, 107.0f / vBase.y, 1.0f)),
                                m_camera.ViewportToWorldPoint(new Vector3(279.0f / vBase.x, 13.0f / vBase.y, 1.0f)), buttonColor, false,
                                m_texOptionBtnNormal,
                                m_texOptionBtnSelected,
                                false, true);
        vScaleTemp = m_optionButton.transform.localScale;
        vScaleTemp.y *= TbUIManager.ms_fHeightFactor;
        m_optionButton.transform.localScale = vScaleTemp;

        // Adds a new effector; FadeInActive and FadeOutInactive fetch it with GetComponent, so
        // View must have completed before either is called.
        gameObject.AddComponent<TbIllustEffector>().StartEffect(ILLUST_EFFECT.FADEIN, fFadeTime, false, false);
            
        // Set only after layout is finished; until then SceneSelectHandler ignores every click.
        m_bEnable = true;
        m_bInitialized = true;
        m_bViewing = true;
    }

    /// <summary>
    /// Names that parse as integers are page buttons; otherwise the name picks the option or exit
    /// button.
    /// </summary>
    private void SceneSelectHandler(GameObject goButton)
    {
        if (m_bEnable)
        {
            int iIndex;
            if (int.TryParse(goButton.name, out iIndex))
            {
                // Second click on an armed selection: shows the tab effect, then either just
                // closes the map if the book is already on that page (CurPage is 1-based, hence
                // iIndex + 1) or navigates there.
                if ((m_iCurSelectedPage == iIndex) && m_bGoToThePage)//이미 선택된 페이지로 이동하기
                {
                    m_buttonArray[m_iCurSelectedPage].SetSelected(true);
                    m_buttonArray[m_iCurSelectedPage].DisposableSelectEffect(m_texTabEffectList[m_iCurSelectedPage], 0.2f);
                    if (m_bookManagerScrt.CurPage == iIndex + 1)
                    {
                        FadeOutInactive(1.0f);
                    }
                    else
                    { 
                        // With a page already loaded, GoToPage is enough. Otherwise the book is
                        // opened from scratch: interactive mode, page set and turned, the camera
                        // interpolated from position 0 over a 2-second unit time, and a 2D sketch
                        // object created.
                        if (m_bookManagerScrt.CurPageScrt)
                        {
                            TbGameUIManager.GameUIManager.ClearGameUI(); 
                            m_bookManagerScrt.GoToPage(m_iCurSelectedPage + 1);
                        }
                        else
                        {
                            TbGameUIManager.GameUIManager.ClearGameUI(); 
                            TbCameraManager cameraManager = TbWorldManager.WorldManager.CameraManager;
                            TbWorldManager.WorldManager.WorldState = TBWORLD_STATE.TWS_INTERACTIVE_MODE;
                            m_bookManagerScrt.IsOpen = true;
                            m_bookManagerScrt.CurPage = m_iCurSelectedPage + 1;
                            m_bookManagerScrt.TurnPage(true, false);
                            cameraManager.CurCameraPos = 0;
                            cameraManager.CamTime = 0.0f;
                            cameraManager.UnitTime = 2.0f;
                            cameraManager.m_bFinishToInterpolate = false;
                            cameraManager.CameraState = CAMERA_STATE.INTERPOLATE;
                            TbWorldManager.WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
                            TbWorldManager.WorldManager.SketchManager.CreateSketchObject(TbSketchObject.TYPE.TSO_2D);
                        }
                        // Navigation records the page at the front of the history and fades out
                        // more slowly than the stay-on-page case.
                        m_pageHistoryStack.Insert(0, m_iCurSelectedPage);
                        FadeOutInactive(1.5f);
                    }
                }
                else
                {
                    // Clicking the page that was already current when the map opened only arms it;
                    // the next click navigates.
                    if (m_iCurSelectedPage == iIndex && !m_bGoToThePage)//돌아온 페이지 누르기
                    {
                        m_bGoToThePage = true;
                    }
                    else
                    {
                        // Switching pages: the old button is deselected and its animation frozen
                        // at the start, and the new button's clip is stopped so the check below
                        // restarts it from time 0.
                        if (m_iCurSelectedPage >= 0)
                        {
                            m_buttonArray[m_iCurSelectedPage].SetSelected(false);
                            m_buttonArray[m_iCurSelectedPage].animation[m_strSelectAnimationName].speed = 0.0f;
                            m_buttonArray[m_iCurSelectedPage].animation[m_strSelectAnimationName].normalizedTime = 0.0f;

                            m_buttonArray[iIndex].animation.Stop(m_strSelectAnimationName);
                        }

                        if(!m_buttonArray[iIndex].animation.IsPlaying(m_strSelectAnimationName))
                        {
                            m_buttonArray[iIndex].animation[m_strSelectAnimationName].speed = 1.0f;
                            m_buttonArray[iIndex].animation[m_strSelectAnimationName].normalizedTime = 0.0f;
                            m_buttonArray[iIndex].animation.Play(m_strSelectAnimationName);
                        }
                        if (!m_bGoToThePage)
                            m_bGoToThePage = true;
                    }
                    // Both branches record the previous and new selection.
                    m_iPrevSelectedPage = m_iCurSelectedPage;
                    m_iCurSelectedPage = iIndex;
                }
            }
            else if (goButton.name == "OptionBtn")
            {
                Debug.Log("Optionbtn");
                // Map input is disabled while the settings window is shown.
                SetEnable(false);
                TbWorldManager.WorldManager.SettingManager.ShowSetting(true);
            }
            else if (goButton.name == "ExitBtn")
            {
                Debug.Log("exitbtn");
                // Exit closes the map without changing the book page.
                FadeOutInactive(1.0f);
            }
        }
    }

    /// <summary>
    /// Reactivates the map. It uses m_bookManagerScrt and the effector that ViewCo sets up, so
    /// ViewCo must have run first.
    /// </summary>
    public void FadeInActive(float fFadeTime)
    {
        // Must come before SetEnable, which does nothing while the object is inactive in the
        // hierarchy.
        gameObject.SetActive(true);
        m_bViewing = true;
        // The inactive list is refreshed before SetEnable so the new set of locked pages is
        // skipped.
        ResetInactivePageList();
        SetEnable(true);
        // CurPage is 1-based; its button index is curPage - 1.
        int curPage     = m_bookManagerScrt.CurPage;
        int lastCurPage = curPage - 1;
        if (m_pageHistoryStack.Count > 1)
            lastCurPage = m_pageHistoryStack[1];
        int listCount   = m_iInactiveButtonList.Count;
        int n = m_buttonArray.Length;
        for (int i = 0; i < n; i++)
        {
            // Every active button other than the current page gets its normal textures back.
            if (!m_iInactiveButtonList.Contains(i) && i != curPage - 1)
            {
                m_buttonArray[i].ResetButtonTexture(m_texNormalPageList[i], m_texSelectedPageList[i]);
            }
        }

        for (int i = 0; i < n; i++)
        {
            int iPagePreferenceValue = m_bookManagerScrt.GetPagePreference(i + 1);
            // AddMushroom only adds mushrooms beyond each page's previous count.
            AddMushroom(i, iPagePreferenceValue);
        }

        // When the book now shows a different page, the previously selected button (if any) returns
        // to its normal look.
        if (curPage - 1 != m_iCurSelectedPage && m_iCurSelectedPage >= 0)
        {
            m_buttonArray[m_iCurSelectedPage].ResetButtonTexture(m_texNormalPageList[m_iCurSelectedPage], m_texSelectedPageList[m_iCurSelectedPage]);
            m_buttonArray[m_iCurSelectedPage].animation[m_strSelectAnimationName].speed = 1.0f;
            m_buttonArray[m_iCurSelectedPage].animation[m_strSelectAnimationName].normalizedTime = 0.0f;
            m_buttonArray[m_iCurSelectedPage].animation.Stop(m_strSelectAnimationName);
            m_buttonArray[m_iCurSelectedPage].SetSelected(false);
        }
        // Skipped when curPage is 0 or past the last button, leaving no current-page button.
        if (curPage > 0 && m_buttonArray.Length > curPage - 1)
        {
            m_buttonArray[curPage - 1].ResetButtonTexture(m_texCurrentPageList[curPage - 1], m_texSelectedPageList[curPage - 1]);

            m_buttonArray[curPage - 1].animation[m_strSelectAnimationName].speed = 1.0f;
            m_buttonArray[curPage - 1].animation[m_strSelectAnimationName].normalizedTime = 0.0f;

            m_buttonArray[curPage - 1].animation.Play(m_strSelectAnimationName);
            m_iFirstPageAtFirstTime = m_iCurSelectedPage = curPage - 1;
        }

        if (curPage > 0 && m_buttonArray.Length > curPage - 1)
        {
            m_buttonArray[curPage - 1].SetSelected(false);
        }
        // Like ViewCo, the current page must be clicked twice before the map moves to it.
        m_bGoToThePage = false;

        Color buttonColor = Color.white;
        buttonColor.a = 0.0f;
        // The exit button is enabled and set to transparent white.
        m_exitButton.SetEnable = true;
        m_exitButton.SetButtonColor(buttonColor);
        // The map view button stays hidden while the map is shown; SetActiveAfterTime turns it
        // back on.
        TbWorldManager.WorldManager.UIManager.SetActiveMapViewButton(false);

        TbIllustEffector illustEffector = gameObject.GetComponent<TbIllustEffector>();
        illustEffector.ResetRenderers();
        illustEffector.StartEffect(ILLUST_EFFECT.FADEIN, fFadeTime, false, false);
    }

    /// <summary>
    /// Freezes the clip at its first frame at once, then stops it after 0.5 s.
    /// </summary>
    private void StopAnimation(int iIndex)
    {
        m_buttonArray[iIndex].animation[m_strSelectAnimationName].speed = 0.0f;
        m_buttonArray[iIndex].animation[m_strSelectAnimationName].normalizedTime = 0.0f;
        StartCoroutine(StopAnimationCo(iIndex));
    }

    IEnumerator StopAnimationCo(int iIndex)
    {
        yield return new WaitForSeconds(0.5f);
        m_buttonArray[iIndex].animation.Stop(m_strSelectAnimationName);
    }

    /// <summary>
    /// Input stops immediately; the object is deactivated only after the fade plus 0.2 s, so a 1.5
    /// s fade deactivates it at 1.7 s.
    /// </summary>
    public void FadeOutInactive(float fFadeTime)
    {
        m_bViewing = false;
        SetEnable(false);
        // -1 (no page selected, as when the saved page has no button) has no animation to stop.
        if (m_iCurSelectedPage >= 0)
        {
            m_buttonArray[m_iCurSelectedPage].animation[m_strSelectAnimationName].speed = 0.0f;
            m_buttonArray[m_iCurSelectedPage].animation[m_strSelectAnimationName].normalizedTime = 0.0f;
        }
        TbIllustEffector illustEffector = gameObject.GetComponent<TbIllustEffector>();
        illustEffector.StartEffect(ILLUST_EFFECT.FADEOUT, fFadeTime, false, false);
        StartCoroutine(SetActiveAfterTime(fFadeTime + 0.2f));
    }
    /// <summary>
    /// After the wait the map hides and the game UI panel, the map view button and the current
    /// page's 3D scene come back.
    /// </summary>
    IEnumerator SetActiveAfterTime(float fTime)
    {
        yield return new WaitForSeconds(fTime);
        gameObject.SetActive(false);
        TbGameUIManager.GameUIManager.SetGameUIPanelActive(true);
        TbWorldManager.WorldManager.UIManager.SetActiveMapViewButton(true);
        TbWorldManager.WorldManager.BookManager.CurPageScrt.SetThreeDSceneActive(true);
    }

    /// <summary>
    /// Ignored while the object is inactive or before ViewCo has finished, so m_bEnable keeps its
    /// old value in those cases.
    /// </summary>
    public void SetEnable(bool bEnable)
    {
        if (!gameObject.activeInHierarchy || !m_bInitialized)
        {
            return;
        }

        m_bEnable = bEnable;

        for (int i = 0, n = m_buttonArray.Length; i < n; i++)
        {
            // Buttons of inactive pages keep whatever enable state they already have.
            if (!m_iInactiveButtonList.Contains(i))
                m_buttonArray[i].SetEnable = bEnable;
        }
        // The exit button follows the book's page (enabled when CurPage >= 0), not bEnable.
        m_exitButton.SetEnable = (m_bookManagerScrt.CurPage >= 0 ? true : false);
        m_optionButton.SetEnable = bEnable;
    }

    /// <summary>
    /// Adds mushroom meshes under a page button from the old stored count up to iNumber, capped at
    /// m_iLimitMushroom. Old count 1, new 3 creates mushrooms 1 and 2; new 5 stops after mushroom
    /// 2. It only creates mushrooms and never removes existing ones.
    /// </summary>
    private void AddMushroom(int iIndex, int iNumber)
    {
        Vector2 vPivot = m_vPageButtonPixelSize;
        Vector2 vMushroom = m_vMushroomPixelSize;
        Vector3 vBase = TbUIManager.ms_baseScreenSize;
        Vector2 vButtonSize = m_buttonArray[iIndex].ButtonSize();
        // The first mushroom sits at (-29.5, -91) artwork pixels from the button centre, and each
        // next one moves one mushroom width (23 pixels) right, all scaled by ButtonSize over the
        // 182 by 254 artwork; a button 182 units wide gives fX -29.5 and a step of 23.
        float fX = vButtonSize.x * (-29.5f / vPivot.x);
        float fY = vButtonSize.y * (-91.0f / vPivot.y);
        float fXOffset = vButtonSize.x * (vMushroom.x / vPivot.x);

        // Negative stored values (inactive pages) count as zero mushrooms.
        int iMushroom = m_iMushroomCntArray[iIndex];
        if (iMushroom < 0)
            iMushroom = 0;

        //renew mushroom count
        m_iMushroomCntArray[iIndex] = iNumber;

        for (; iMushroom < iNumber && iMushroom < m_iLimitMushroom; iMushroom++)
        {
            GameObject goMushroom = new GameObject("mushroom", new System.Type[] { typeof(TbUIPlaneMesh) });
            goMushroom.layer = LayerMask.NameToLayer("2DScene Layer");
            TbUIPlaneMesh uiPlaneMesh = goMushroom.GetComponent<TbUIPlaneMesh>();

            goMushroom.transform.parent = m_buttonArray[iIndex].transform;
            goMushroom.transform.localPosition = Vector3.zero;

            // Builds a 23 by 24 pixel quad centred on the viewport (±11.5 and ±12 are half of 23
            // and 24), then moves it under the button.
            uiPlaneMesh.SetUIPlaneMesh(
                m_camera.ViewportToWorldPoint(new Vector3(0.5f - 11.5f / vBase.x, 0.5f + 12.0f / vBase.y, 0.0f)),
                m_camera.ViewportToWorldPoint(new Vector3(0.5f + 11.5f / vBase.x, 0.5f - 12.0f / vBase.y, 0.0f)),
                Color.white, m_texMushroom, true);
            goMushroom.transform.localPosition = new Vector3(fX + fXOffset * iMushroom, fY, 0f);
        }
    }

    /// <summary>
    /// The book reports 1-based page numbers; each is stored as a button index.
    /// </summary>
    private void ResetInactivePageList()
    {
        m_iInactiveButtonList.Clear();
        int[] arrPage = TbWorldManager.WorldManager.BookManager.GetInactivePageArray();
        for (int i = 0, n = arrPage.Length; i < n; i++)
        {
            m_iInactiveButtonList.Add(arrPage[i] - 1);
        }
    }
}
