/*
 * Builds and animates the in-game 2D overlay for a page's mini-game: a paged manual, timed notice
 * messages, a numbered countdown, a ready/go sequence, and mid and final result panels with retry
 * and next buttons. Every View method first clears the previous overlay, then creates quad panels
 * through CreatePanel, which parents them under m_goPanelParent, places them in front of
 * m_2dSceneCamera and records them in m_goPanelObjList. Update drives whichever timed sequence a
 * View method switched on, and each sequence reports its end to the current page's event through
 * TbWorldManager. The current game number selects the TbGameUITexHolder whose textures, strings
 * and timings are used.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Awake registers the instance as the static GameUIManager, so other code reaches it through that
/// property; a later Awake on another instance replaces it.
/// </summary>
public class TbGameUIManager : MonoBehaviour
{
    /// <summary>
    /// The panel type picks the camera distance in CreatePanel, and lets ChangeOnPage and
    /// ControlNotice find page buttons and notice panels in the shared list.
    /// </summary>
    public enum PANEL_TYPE : int
    {
        BACKGROUND = 0,
        PANEL_BG ,
        MANUAL_DESCRIPTION ,//=2
        NOTICE,
        MID_RESULT,
        FINAL_RESULT,
        START_BUTTON,
        PAGE_BUTTON,
        PAGENO,
        NEXT_BUTTON,
        RETRY_BUTTON,
    }

    /// <summary>
    /// Countdown textures indexed by the remaining count: ViewCounter starts at iMaxCount - 1 and
    /// ControlCounter steps down to index 0.
    /// </summary>
    public Texture[] m_counterArry = new Texture[4];
    /// <summary>
    /// Index 0 is shown first on the final result's next button, and both entries go to
    /// TbGameUI.SetTexture, so a non-empty array needs two textures.
    /// </summary>
    public Texture[] m_nextBtnArry = new Texture[2];
    /// <summary>
    /// Same layout as the next button textures: index 0 is shown first and both entries are handed
    /// to TbGameUI.
    /// </summary>
    public Texture[] m_retryBtnArry = new Texture[2];
    /// <summary>
    /// Index 1 is shown for a final success and index 0 for a final failure.
    /// </summary>
    public Texture[] m_winLoseArry = new Texture[2];
    /// <summary>
    /// Played from the highest index down: index 2 starts on the first ready panel, index 1
    /// replaces it, and index 0 sits on the second panel that ControlReady switches to.
    /// </summary>
    public Texture[] m_readyGoArry = new Texture[3];
    /// <summary>
    /// One texture holder per game, chosen by m_iCurGameNo; FadeOutNotice also rewrites its notice
    /// display times at run time.
    /// </summary>
    public TbGameUITexHolder[] m_uiTexHolder = new TbGameUITexHolder[9];

    private static TbGameUIManager m_gameUIManager;

    /// <summary>
    /// Reference screen size in the same units as the layout constants; each position is divided by
    /// it to get a viewport coordinate.
    /// </summary>
    private Vector2 m_vBaseScreen;
    /// <summary>
    /// Transparent and opaque white are the two endpoints of the countdown fade.
    /// </summary>
    private Color m_invisibleColor = new Color(1f, 1f, 1f, 0f);
    private Color m_visibleColor = new Color(1f, 1f, 1f, 1f);

    /// <summary>
    /// Created in Start; the manual's frame, description, buttons and page number are reparented
    /// under it so that one vertical scale applies to all of them.
    /// </summary>
    private GameObject m_goManualParent; 

    public GameObject m_goPanelParent;
    public Camera m_2dSceneCamera;
    public TextMesh m_textPrefab;

    /// <summary>
    /// Holds every object shown by this manager, in creation order. ControlCounter and ControlReady
    /// read index 0 and 1 directly, so they depend on that order, and ClearGameUI destroys every
    /// entry.
    /// </summary>
    private List<GameObject> m_goPanelObjList;
    /// <summary>
    /// Kept so ChangePageDescription can swap the description and page-number textures without
    /// searching the list; ViewManual sets these only when it finds a texture for them.
    /// </summary>
    private GameObject m_goManualDescription;
    private GameObject m_goPageNo;
    /// <summary>
    /// Index into m_uiTexHolder. Awake starts it at -1, so it must be set through CurrentGameNo to
    /// a valid index (0 to 8 with the default array of 9) before any View or control method runs.
    /// </summary>
    private int m_iCurGameNo;
    /// <summary>
    /// Manual pages count from 1; notice pages count from the start index given to ViewNotice.
    /// </summary>
    private int m_iCurPage;
    /// <summary>
    /// Remaining steps of the countdown or the ready/go sequence; the sequence ends when this drops
    /// below 0.
    /// </summary>
    private int m_iCurCountIndex;
    /// <summary>
    /// Inclusive last page, shared by the manual and the notice sequence.
    /// </summary>
    public int m_iTotalPage;

    /// <summary>
    /// The View methods switch these flags on, and the matching control method switches its own
    /// flag off when its sequence ends; Update polls them every frame.
    /// </summary>
    private bool m_bControlNotice;
    private bool m_bControlCounter; //count 3 -> 2 -> 1 
    private bool m_bControlReady;   //ready -> go -> off

    //Notice display time management variable //
    //previous value of display time
    private float m_fPrevValue;
    //ratio between current time of notice changing and display time
    private float m_fT;
    //current time of notice changing
    private float m_fTime;

    //Check whether game ui is showing or not.
    //if game ui is showing, sync manager cannot move to next page.
    private bool m_bShowPanel;
    /// <summary>
    /// Reflects only the most recent ShowPanel call: true after it showed a panel, false after it
    /// hid one, whichever panel that was.
    /// </summary>
    public bool IsShowPanel
    {
        get { return m_bShowPanel; }
    }

    public static TbGameUIManager GameUIManager
    {
        get { return m_gameUIManager; }
    }

    public int CurrentGameNo
    {
        get { return m_iCurGameNo; }
        set { m_iCurGameNo = value; }
    }

    public List<GameObject> GUIPanelList
    {
        get { return m_goPanelObjList; }
    }

    /// <summary>
    /// Unity runs every Awake before any Start, so the instance and the empty list are ready for
    /// other components' Start methods.
    /// </summary>
    void Awake()
    {
        m_gameUIManager = this; 
        m_iCurGameNo = -1;
        m_iCurPage = -1;
        m_goPanelObjList = new List<GameObject>();

        m_fTime = 0;
        m_fT = 0;

        m_bControlCounter = false;
        m_bControlNotice = false;

        m_bShowPanel = false;
    }

    /// <summary>
    /// ClearGameUI and ViewManual use m_goManualParent, so neither may run before this Start has
    /// created it.
    /// </summary>
    void Start()
    {
        m_vBaseScreen = TbUIManager.ms_baseScreenSize;

        m_goManualParent = new GameObject("Manual");
        m_goManualParent.transform.parent = m_goPanelParent.transform;
        m_goManualParent.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// Only flags are checked here; the View methods choose which sequence runs.
    /// </summary>
    void Update()
    {
        if (m_bControlNotice)
        {
            // A new ControlNotice run starts on each frame while the flag is on. Its code up to
            // the first yield runs inside StartCoroutine on this frame; only a page change reaches
            // the 0.3 second wait, after which that run swaps the text.
            StartCoroutine(ControlNotice());
        }

        if(m_bControlCounter)
        {
            ControlCounter();
        }

        if(m_bControlReady)
        {
            ControlReady();
        }
    }

    /// <summary>
    /// Steps the ready/go sequence built by ViewReadyGo, one step each time m_fTime passes the
    /// holder's m_fReadyTimeInterval. With m_iCurCountIndex starting at 2: at 1 the first panel
    /// shows m_readyGoArry[1]; at 0 the first panel is hidden and the second, holding
    /// m_readyGoArry[0], is activated; below 0 the page event gets OnReadyGoEnd and the second
    /// panel fades out. The end therefore comes about three intervals after ViewReadyGo.
    /// </summary>
    private void ControlReady()
    {
        if(m_fTime > m_uiTexHolder[m_iCurGameNo].m_fReadyTimeInterval)
        {
            m_fTime = 0;
            m_fT = 0;
        
            m_iCurCountIndex--;
            
            if(m_iCurCountIndex <0)
            {
                m_bControlReady = false;

                TbPage curPageScrt = TbWorldManager.WorldManager.BookManager.CurPageScrt;
                TbBasicEvent pageCurEvent = curPageScrt.m_currentEvent;
                pageCurEvent.OnReadyGoEnd();
                // Only a fade-out is started; the panel stays in m_goPanelObjList until the next
                // ClearGameUI.
                ShowPanel(m_goPanelObjList[1], false);
            }
            else if(m_iCurCountIndex == 1)
            {
                GameObject editObj = m_goPanelObjList[0];
                editObj.renderer.material.mainTexture = m_readyGoArry[1];
            }
            else
            {
                // SetActive is called directly, so this swap has no fade.
                m_goPanelObjList[0].SetActive(false);

                m_goPanelObjList[1].SetActive(true);

                for(int i=0; i<m_goPanelObjList.Count; i++)
                {
                    Debug.Log(m_goPanelObjList[i].name + " " + m_goPanelObjList[i].activeInHierarchy);
                }
            }
        }
        else
        {
            // m_fT is the fraction of the interval that has passed, clamped to 0..1; time advances
            // only in this branch, not on a stepping frame.
            m_fT = m_fTime / m_uiTexHolder[m_iCurGameNo].m_fReadyTimeInterval;
        
            if (m_fT > 1.0f) m_fT = 1.0f;
            else if (m_fT < 0.0f) m_fT = 0.0f;

            m_fTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Plays one countdown number per m_fCountTimeInterval. Within an interval the single panel
    /// fades from opaque to transparent and grows from scale 0.1 to 1.5; halfway through, m_fT is
    /// 0.5, alpha is 0.5 and scale is 0.8. When the interval passes, the index drops, the next
    /// texture is set and the scale returns to 0.1. After index 0 has played, the page event gets
    /// OnCounterEnd and the overlay is cleared.
    /// </summary>
    private void ControlCounter()
    {
        // ViewCounter creates exactly one panel after clearing, so index 0 is the counter.
        GameObject editObj = m_goPanelObjList[0];

        if (m_fTime > m_uiTexHolder[m_iCurGameNo].m_fCountTimeInterval)
        {
            m_iCurCountIndex--;
            //Change to next texture
            m_fTime = 0;

            if(m_iCurCountIndex <0)
            {
                m_bControlCounter = false;

                TbPage curPageScrt = TbWorldManager.WorldManager.BookManager.CurPageScrt;
                TbBasicEvent pageCurEvent = curPageScrt.m_currentEvent;
                pageCurEvent.OnCounterEnd();

                // m_bControlCounter is already false at this point, so Update stops reading the
                // list entry that is destroyed here.
                ClearGameUI();
            }
            else
            {
                // The colour is not reset here; on the next frame m_fTime is 0, so m_fT is 0 and
                // the lerp makes the panel opaque again.
                editObj.renderer.material.mainTexture = m_counterArry[m_iCurCountIndex];
                editObj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            }
        }
        else
        {
            //Interpolate texture
            m_fT = m_fTime / m_uiTexHolder[m_iCurGameNo].m_fCountTimeInterval;

            if (m_fT > 1.0f) m_fT = 1.0f;
            else if (m_fT < 0.0f) m_fT = 0.0f;

            editObj.renderer.material.color =
                Color.Lerp(m_visibleColor, m_invisibleColor, m_fT);
            editObj.transform.localScale =
                Vector3.Lerp(new Vector3(0.1f, 0.1f, 0.1f), new Vector3(1.5f, 1.5f, 1.5f), m_fT);

            m_fTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Fades every panel out and makes the current notice page time out. It saves that page's
    /// display time in m_fPrevValue and overwrites it with the current m_fTime, so once time grows
    /// ControlNotice treats the page as expired and advances. The overwrite changes the holder's
    /// shared array; ControlNotice writes m_fPrevValue back when it finds a panel whose m_iFade is
    /// negative.
    /// </summary>
    public void FadeOutNotice(GameObject goNoticeUI)
    {
        foreach (GameObject panel in m_goPanelObjList)
        {
            ShowPanel(panel, false);
        }

        //Store notice display time
        m_fPrevValue = m_uiTexHolder[m_iCurGameNo].m_fNoticeDisplayTimeArray[m_iCurPage];
        //To fadeout at once
        m_uiTexHolder[m_iCurGameNo].m_fNoticeDisplayTimeArray[m_iCurPage] = m_fTime;
    }

    /// <summary>
    /// Handles one notice frame. When m_fTime exceeds the current page's display time, the panels
    /// fade out, time resets and the page advances. Past m_iTotalPage the sequence stops, the page
    /// event (if there is one) gets OnNoticeEnd and the page resets to 0. Otherwise, after 0.3
    /// seconds, the text objects get the new page's string and every panel is shown again. For a
    /// start of 0 and an end of 2, pages 0, 1 and 2 are shown, and then the notice ends.
    /// </summary>
    private IEnumerator ControlNotice()
    {
        if (m_fTime > m_uiTexHolder[m_iCurGameNo].m_fNoticeDisplayTimeArray[m_iCurPage])
        {
            for (int i = 0; i < m_goPanelObjList.Count; i++)
            {
                //If The UI is not yet fade in, donnot decrease m_iCurPage,
                //just continue displaying current notice UI
                if (m_goPanelObjList[i].GetComponent<TbGameUI>().m_iFade < 0)
                {
                    m_uiTexHolder[m_iCurGameNo].m_fNoticeDisplayTimeArray[m_iCurPage] = m_fPrevValue;
                }
                else
                {
                    ShowPanel(m_goPanelObjList[i], false);
                }
            }
            
            m_fTime = 0;
            m_iCurPage++;
            
            if (m_iCurPage > m_iTotalPage)
            {
                m_bControlNotice = false;
				TbPage curPageScrt = TbWorldManager.WorldManager.BookManager.CurPageScrt;
				TbBasicEvent pageCurEvent = curPageScrt.m_currentEvent;
                // Unlike the other end callbacks, this one allows a missing current event.
                if (pageCurEvent != null) pageCurEvent.OnNoticeEnd();
                m_iCurPage = 0;
            }
            else
            {   
                // Gives the fade-out started above time to play before the text changes and the
                // panels fade back in.
                yield return new WaitForSeconds(0.3f);

                foreach (GameObject go in m_goPanelObjList)
                {
                    //Change notice UI
                    if (go.GetComponent<TextMesh>())
                    {
                        go.GetComponent<TextMesh>().text = m_uiTexHolder[m_iCurGameNo].m_strNoticeArray[m_iCurPage];
                        // The stored strings mark line breaks with a backslash followed by n;
                        // Replace turns each one into a real newline. This assignment is the one
                        // that remains.
                        go.GetComponent<TextMesh>().text = m_uiTexHolder[m_iCurGameNo].m_strNoticeArray[m_iCurPage].Replace("\\n", "\n");
                    }
                    else
                    {
                        
                        // GetComponent<TbGameUI>() is dereferenced here, so every non-text panel
                        // must carry one, which CreatePanel ensures; only a NOTICE panel gets its
                        // collider re-enabled.
                        if(go.GetComponent<TbGameUI>().Type == PANEL_TYPE.NOTICE && !go.collider.enabled)
                        {
                             go.collider.enabled = true;

                        }
                    }

                    ShowPanel(go, true);
                }
            }
        }

        // Runs on every frame's first pass, and again after the 0.3 second wait when a page has
        // changed.
        m_fTime += Time.deltaTime;
    }

    /// <summary>
    /// Shows a countdown that starts at iMaxCount. Because m_counterArry[iMaxCount - 1] is read,
    /// iMaxCount must be between 1 and the length of m_counterArry. The panel is activated at scale
    /// 0.1 without a ShowPanel fade, and ControlCounter does the fading.
    /// </summary>
    public void ViewCounter(int iMaxCount)
    {
        ClearGameUI();

        m_iCurCountIndex = iMaxCount - 1;

        //xy position
        Vector3 vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(0.5f, 558.0f / m_vBaseScreen.y));
        Vector3 vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(500.0f / m_vBaseScreen.x, 718.0f / m_vBaseScreen.y));
        Vector3 vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(780.0f / m_vBaseScreen.x, 398.0f / m_vBaseScreen.y));
        GameObject editObj = CreatePanel(PANEL_TYPE.PANEL_BG,
            "01-counter", vLeftBottom,
            vRightBottom.x - vRightTop.x,
            vRightTop.y - vRightBottom.y);
        editObj.renderer.material.mainTexture = m_counterArry[iMaxCount - 1];
        editObj.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        editObj.SetActive(true);

        m_fT = 0;
        m_fTime = 0;

        m_bControlNotice = false;
        m_bControlCounter = true;
    }

    /// <summary>
    /// Builds the two ready/go panels in list order: index 0, "01-ready", is shown with
    /// m_readyGoArry[2], and index 1, "02-go", is hidden with m_readyGoArry[0]. ControlReady
    /// depends on that order. Both panels are stretched vertically by ms_fHeightFactor.
    /// </summary>
    public void ViewReadyGo()
    {
        ClearGameUI();

        //xy position
        Vector3 vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(0.5f, 558.0f / m_vBaseScreen.y));
        Vector3 vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(357.5f / m_vBaseScreen.x, 665.0f / m_vBaseScreen.y));
        Vector3 vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(922.5f / m_vBaseScreen.x, 451.0f / m_vBaseScreen.y));
        GameObject editObj = CreatePanel(PANEL_TYPE.PANEL_BG,
            "01-ready", vLeftBottom,
            vRightBottom.x - vRightTop.x,
            vRightTop.y - vRightBottom.y);
        editObj.renderer.material.mainTexture = m_readyGoArry[2];
        editObj.transform.localScale = new Vector3(editObj.transform.localScale.x,
            editObj.transform.localScale.y * TbUIManager.ms_fHeightFactor,
            editObj.transform.localScale.z);

        ShowPanel(editObj, true);
        
        //xy position
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(0.5f, 558.0f / m_vBaseScreen.y));
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(452.5f / m_vBaseScreen.x, 644.5f / m_vBaseScreen.y));
        vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(827.5f / m_vBaseScreen.x, 471.5f / m_vBaseScreen.y));
        editObj = CreatePanel(PANEL_TYPE.PANEL_BG,
            "02-go", vLeftBottom,
            vRightBottom.x - vRightTop.x,
            vRightTop.y - vRightBottom.y);
        editObj.renderer.material.mainTexture = m_readyGoArry[0];
        editObj.transform.localScale = new Vector3(editObj.transform.localScale.x,
            editObj.transform.localScale.y * TbUIManager.ms_fHeightFactor,
            editObj.transform.localScale.z);
        editObj.SetActive(false);

        // Three steps, 2, 1 and 0, before ControlReady ends below 0.
        m_iCurCountIndex = 2;
        m_fT = 0;
        m_fTime = 0;

        m_bControlCounter = false;
        m_bControlNotice = false;
        m_bControlReady = true;
    }
    /// <summary>
    /// Shows notice pages iStartIndex through iEndIndex inclusive, each for its time in
    /// m_fNoticeDisplayTimeArray; that array and m_strNoticeArray both need entries up to
    /// iEndIndex. When the holder says the game was already played, nothing is shown and
    /// OnNoticeEnd is called at once.
    /// </summary>
    public void ViewNotice(int iStartIndex, int iEndIndex)
    {
        // Clearing happens before the early return too, so any earlier overlay is removed either
        // way.
        ClearGameUI();
        if (m_uiTexHolder[m_iCurGameNo].m_bAlreadyPlayed)
        {
            TbPage curPageScrt = TbWorldManager.WorldManager.BookManager.CurPageScrt;
            TbBasicEvent pageCurEvent = curPageScrt.m_currentEvent;
            pageCurEvent.OnNoticeEnd();
            return;
        }

        m_iCurPage = iStartIndex;

        m_iTotalPage = iEndIndex;

        //xy position
        Vector3 vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(0.5f, 558.0f / m_vBaseScreen.y));
        Vector3 vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(342.0f / m_vBaseScreen.x, 671.0f / m_vBaseScreen.y));
        Vector3 vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(938.0f / m_vBaseScreen.x, 445.0f / m_vBaseScreen.y));
        // The notice box is 596 by 226 base units, centred at y 558.
        GameObject editObj = CreatePanel(PANEL_TYPE.NOTICE,
            "01-notice", vLeftBottom,
            vRightBottom.x - vRightTop.x, 
            vRightTop.y - vRightBottom.y);
        editObj.renderer.material.mainTexture = m_uiTexHolder[m_iCurGameNo].m_noticeBackground;
        editObj.transform.localScale = new Vector3(editObj.transform.localScale.x,
            editObj.transform.localScale.y * TbUIManager.ms_fHeightFactor,
            editObj.transform.localScale.z);
        ShowPanel(editObj, true);

        //Text
        GameObject textObj = Instantiate(m_textPrefab.gameObject) as GameObject;
        textObj.transform.parent = m_goPanelParent.transform;

        TextMesh textMesh = textObj.GetComponent<TextMesh>();
        textMesh.text = m_uiTexHolder[m_iCurGameNo].m_strNoticeArray[m_iCurPage].Replace("\\n", "\n");
        // The text takes the panel's x and y but a fixed world z of 2.
        textMesh.transform.position = new Vector3(editObj.transform.position.x,
            editObj.transform.position.y, 2);
        
		ShowPanel(textObj, true);
        m_goPanelObjList.Add(textObj);

        m_bControlCounter = false;
        m_bControlReady = false;
        m_bControlNotice = true;
    }

    /// <summary>
    /// Builds the manual: a full-screen background, then a frame, a description, a start button, a
    /// page number and previous and next page buttons. Any element whose texture array is empty or
    /// whose texture is null stays inactive but listed. Pages count from 1, and ChangeOnPage needs
    /// at least iTotalPage description and page-number images.
    /// </summary>
    public void ViewManual(int iTotalPage)
    {
        // Nothing in this class turns the 3D scene skip button back on.
        TbWorldManager.WorldManager.UIManager.SetActive3DSceneSkipButton(false);

        ClearGameUI();

        m_iCurPage = 1;
        m_iTotalPage = iTotalPage;

        //Background
        //xy position
        Vector3 vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(0.5f, 0.5f));
        // Viewport points (0,1) and (1,0) are the screen corners, so the background covers the
        // whole view.
        Vector3 vRightTop = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(0f, 1));
        Vector3 vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(1, 0f));
        GameObject editObj = CreatePanel(PANEL_TYPE.BACKGROUND, "00-Background", vLeftBottom,
            vRightBottom.x - vRightTop.x, 
            vRightTop.y - vRightBottom.y);

        if ( SetTexture(editObj, m_uiTexHolder[m_iCurGameNo].m_background) )
        {
            ShowPanel(editObj, true);
        }
        else
        {
            editObj.SetActive(false);
        }

        //Frame
        //xy position
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(641.0f / m_vBaseScreen.x, 442.0f / m_vBaseScreen.y));
        // The frame spans 116 to 1166 by 189 to 695, which is 1050 by 506 base units, centred at
        // (641, 442), the midpoint of those corners.
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(116.0f / m_vBaseScreen.x, 695.0f / m_vBaseScreen.y));
        vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(1166.0f / m_vBaseScreen.x, 189.0f / m_vBaseScreen.y));
        editObj = CreatePanel(PANEL_TYPE.PANEL_BG, "01-Intro", vLeftBottom,
            vRightBottom.x - vRightTop.x, 
            vRightTop.y - vRightBottom.y);

        if ( SetTexture(editObj, m_uiTexHolder[m_iCurGameNo].m_manualBackground) )
        {
            // The background stays outside m_goManualParent; only the manual elements get its
            // vertical scale.
            editObj.transform.parent = m_goManualParent.transform;
            ShowPanel(editObj, true);
        }
        else
        {
            editObj.SetActive(false);
        }

        //Manual
        //xy position
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(663.0f / m_vBaseScreen.x, 386.0f / m_vBaseScreen.y));
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(485.0f / m_vBaseScreen.x, 456.0f / m_vBaseScreen.y));
        vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(841.0f / m_vBaseScreen.x, 270.0f / m_vBaseScreen.y));
        editObj = CreatePanel(PANEL_TYPE.MANUAL_DESCRIPTION, "02-Description", vLeftBottom,
            vRightBottom.x - vRightTop.x,
            vRightTop.y - vRightBottom.y);

        if (m_uiTexHolder[m_iCurGameNo].m_descriptionArry.Length == 0)
        {
            editObj.SetActive(false);
        }
        else if ( SetTexture(editObj, m_uiTexHolder[m_iCurGameNo].m_descriptionArry[0]) )
        {
            m_goManualDescription = editObj;
            editObj.transform.parent = m_goManualParent.transform;
            ShowPanel(editObj, true);
        }
        else
        {
            editObj.SetActive(false);
        }

        //Start button
        //xy position
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(988.0f / m_vBaseScreen.x, 233.0f / m_vBaseScreen.y));
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(868.0f / m_vBaseScreen.x, 283.0f / m_vBaseScreen.y));
        vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(1108.0f / m_vBaseScreen.x, 183.0f / m_vBaseScreen.y));
        editObj = CreatePanel(PANEL_TYPE.START_BUTTON, "02-startBtn", vLeftBottom,
            vRightBottom.x - vRightTop.x,
            vRightTop.y - vRightBottom.y);

        if (m_uiTexHolder[m_iCurGameNo].m_startBtnArry.Length == 0)
        {
            editObj.SetActive(false);
        }
        else if ( SetTexture(editObj, m_uiTexHolder[m_iCurGameNo].m_startBtnArry[0]) )
        {
            // The start button array needs at least two entries when it is non-empty, because both
            // go to TbGameUI.
            editObj.GetComponent<TbGameUI>().SetTexture(m_uiTexHolder[m_iCurGameNo].m_startBtnArry[0],
                m_uiTexHolder[m_iCurGameNo].m_startBtnArry[1]);
            editObj.transform.parent = m_goManualParent.transform;
            ShowPanel(editObj, true);
        }
        else
        {
            editObj.SetActive(false);
        }
        
        //pageNo
        //xy position
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(656.0f / m_vBaseScreen.x, 274.0f / m_vBaseScreen.y));
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(614.5f / m_vBaseScreen.x, 290.0f / m_vBaseScreen.y));
        vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(697.5f / m_vBaseScreen.x, 258.0f / m_vBaseScreen.y));
        editObj = CreatePanel(PANEL_TYPE.PAGENO, "03-pageNo1", vLeftBottom,
            vRightBottom.x - vRightTop.x,
            vRightTop.y - vRightBottom.y);

        if (m_uiTexHolder[m_iCurGameNo].m_pageNumberArry.Length == 0)
        {
            editObj.SetActive(false);
        }
        else if ( SetTexture(editObj, m_uiTexHolder[m_iCurGameNo].m_pageNumberArry[0]) )
        {
            m_goPageNo = editObj;
            editObj.transform.parent = m_goManualParent.transform;
            ShowPanel(editObj, true);
        }
        else
        {
            editObj.SetActive(false);
        }
        
        //Page button
        //Previous
        //xy position
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(601.0f / m_vBaseScreen.x, 274.0f / m_vBaseScreen.y));
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(591.0f / m_vBaseScreen.x, 290.0f / m_vBaseScreen.y));
        vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(611.0f / m_vBaseScreen.x, 258.0f / m_vBaseScreen.y));
        editObj = CreatePanel(PANEL_TYPE.PAGE_BUTTON, "04-pageBtn1", vLeftBottom,
            vRightBottom.x - vRightTop.x,
            vRightTop.y - vRightBottom.y);

        if (m_uiTexHolder[m_iCurGameNo].m_pageBtnArry.Length == 0)
        {
            editObj.SetActive(false);
        }
        else if ( SetTexture(editObj, m_uiTexHolder[m_iCurGameNo].m_pageBtnArry[1]) )
        {
            editObj.GetComponent<TbGameUI>().SetTexture(m_uiTexHolder[m_iCurGameNo].m_pageBtnArry[0], 
                m_uiTexHolder[m_iCurGameNo].m_pageBtnArry[1]);
            // NextPage false marks this as the previous button for ChangeOnPage.
            editObj.GetComponent<TbGameUI>().NextPage = false;
            
            // Only the two page buttons get a BoxCollider here, with a fixed local size.
            BoxCollider collider = editObj.AddComponent<BoxCollider>();
            collider.size = new Vector3(0.27f, 0.27f, 0.14f);
            editObj.transform.parent = m_goManualParent.transform;
            ShowPanel(editObj, true);
        }
        else
        {
            editObj.SetActive(false);
        }

        //Next
        //xy position
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(711.0f / m_vBaseScreen.x, 274.0f / m_vBaseScreen.y));
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(701.0f / m_vBaseScreen.x, 290.0f / m_vBaseScreen.y));
        vRightBottom = m_2dSceneCamera.ViewportToWorldPoint(new Vector2(721.0f / m_vBaseScreen.x, 258.0f / m_vBaseScreen.y));
        editObj = CreatePanel(PANEL_TYPE.PAGE_BUTTON, "04-pageBtn2", vLeftBottom,
            vRightBottom.x - vRightTop.x,
            vRightTop.y - vRightBottom.y);

        if(m_uiTexHolder[m_iCurGameNo].m_pageBtnArry.Length == 0)
        {
            editObj.SetActive(false);
        }
        else if ( SetTexture(editObj, m_uiTexHolder[m_iCurGameNo].m_pageBtnArry[2]) )
        {
            editObj.GetComponent<TbGameUI>().SetTexture(m_uiTexHolder[m_iCurGameNo].m_pageBtnArry[2],
                m_uiTexHolder[m_iCurGameNo].m_pageBtnArry[3]);
            editObj.GetComponent<TbGameUI>().NextPage = true;
            
            BoxCollider collider = editObj.AddComponent<BoxCollider>();
            collider.size = new Vector3(0.27f, 0.27f, 0.14f);
            editObj.transform.parent = m_goManualParent.transform;
            ShowPanel(editObj, true);
        }
        else
        {
            editObj.SetActive(false);
        }

        //reduce/enlarge object
        m_goManualParent.transform.localScale = new Vector3(1.0f, TbUIManager.ms_fHeightFactor, 1.0f);

    }

    /// <summary>
    /// Each result panel hides itself after fDisappearTime seconds through AutoDisappear.
    /// </summary>
    public void ViewMidResult(bool bSuccess, float fDisappearTime)
    {
        ClearGameUI();

        // The centre is mid-screen horizontally at y 400 base units; success uses a 682 by 214 box
        // and failure a 375 by 173 box.
        Vector3 vPanelCenter = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(0.5f, 400.0f / m_vBaseScreen.y));

        if(bSuccess)
        {
            Vector3 vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
                new Vector2(299.0f / m_vBaseScreen.x, 507.0f / m_vBaseScreen.y));
            Vector3 vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
                new Vector2(981.0f / m_vBaseScreen.x, 293.0f / m_vBaseScreen.y));
            GameObject editObj = CreatePanel(PANEL_TYPE.PANEL_BG,
                "01-success", vPanelCenter, vRightTop.x - vLeftBottom.x,
                vLeftBottom.y - vRightTop.y);
            editObj.transform.localScale = new Vector3(editObj.transform.localScale.x, 
                editObj.transform.localScale.y * TbUIManager.ms_fHeightFactor,
                editObj.transform.localScale.z);
            editObj.renderer.material.mainTexture = m_uiTexHolder[m_iCurGameNo].m_success;

            TbGameUI gameUI = editObj.GetComponent<TbGameUI>();
            // AutoDisappear and the display time are set before ShowPanel starts the fade-in.
            gameUI.AutoDisappear = true;
            gameUI.DEFAULT_DISPLAYTIME = fDisappearTime;
            ShowPanel(editObj, true);
        }
        else
        {
            Vector3 vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
                new Vector2(452.5f / m_vBaseScreen.x, 486.5f / m_vBaseScreen.y));
            Vector3 vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
                new Vector2(827.5f / m_vBaseScreen.x, 313.5f / m_vBaseScreen.y));
            GameObject editObj = CreatePanel(PANEL_TYPE.PANEL_BG, 
                "01-fail", vPanelCenter,
                vRightTop.x - vLeftBottom.x,
                vLeftBottom.y - vRightTop.y);
            editObj.transform.localScale = new Vector3(editObj.transform.localScale.x,
                editObj.transform.localScale.y * TbUIManager.ms_fHeightFactor,
                editObj.transform.localScale.z);
            editObj.renderer.material.mainTexture = m_uiTexHolder[m_iCurGameNo].m_fail;

            TbGameUI gameUI = editObj.GetComponent<TbGameUI>();
            gameUI.AutoDisappear = true;
            gameUI.DEFAULT_DISPLAYTIME = fDisappearTime;
            ShowPanel(editObj, true);
        }
    }

    /// <summary>
    /// Shows a win or lose panel plus retry and next buttons. Each button is shown only when its
    /// texture array is non-empty with a non-null first entry, and it needs a second entry for
    /// TbGameUI.
    /// </summary>
    public void ViewFinalResult(bool bSuccess)
    {
        ClearGameUI();

        //Result panel
        GameObject editObj = null;

        Vector3 vPanelCenter = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(0.5f, 400.0f / m_vBaseScreen.y));
        Vector3 vLeftBottom = Vector3.zero;
        Vector3 vRightTop = Vector3.zero;

        if(bSuccess)
        {
            vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
                new Vector2(422.5f / m_vBaseScreen.x, 520.0f / m_vBaseScreen.y));
            vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
                new Vector2(857.5f / m_vBaseScreen.x, 280.0f / m_vBaseScreen.y));
            editObj = CreatePanel(PANEL_TYPE.PANEL_BG,
                "01-success", vPanelCenter, vRightTop.x - vLeftBottom.x,
                vLeftBottom.y - vRightTop.y);
            editObj.renderer.material.mainTexture = m_winLoseArry[1];
        }
        else
        {
            vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
                new Vector2(452.5f / m_vBaseScreen.x, 486.5f / m_vBaseScreen.y));
            vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
                new Vector2(827.5f / m_vBaseScreen.x, 313.5f / m_vBaseScreen.y));
            editObj = CreatePanel(PANEL_TYPE.PANEL_BG,
                "01-fail", vPanelCenter,
                vRightTop.x - vLeftBottom.x,
                vLeftBottom.y - vRightTop.y);
            editObj.renderer.material.mainTexture = m_winLoseArry[0];
        }

        editObj.transform.localScale = new Vector3(editObj.transform.localScale.x,
                editObj.transform.localScale.y * TbUIManager.ms_fHeightFactor,
                editObj.transform.localScale.z);

        ShowPanel(editObj, true);

        //Retry button
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(348.0f / m_vBaseScreen.x, 112.0f / m_vBaseScreen.y * TbUIManager.ms_fHeightFactor));
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(640.0f / m_vBaseScreen.x, 0.0f / m_vBaseScreen.y));
        // CreatePanel takes a centre, so the midpoint of the two corners is computed here.
        vPanelCenter = new Vector3(vLeftBottom.x + (vRightTop.x - vLeftBottom.x) / 2.0f,
            vRightTop.y + (vLeftBottom.y - vRightTop.y) / 2.0f, vLeftBottom.z);
        editObj = CreatePanel(PANEL_TYPE.RETRY_BUTTON, 
            "02-retrybtn", vPanelCenter, vRightTop.x - vLeftBottom.x,
            vLeftBottom.y - vRightTop.y);
        // The && short-circuits, so an empty array never reaches m_retryBtnArry[0]; on failure the
        // button stays inactive but still listed.
        if (m_retryBtnArry.Length > 0 &&
             SetTexture(editObj, m_retryBtnArry[0]))
        {
            editObj.GetComponent<TbGameUI>().SetTexture(m_retryBtnArry[0], m_retryBtnArry[1]);
            ShowPanel(editObj, true);
        }
        
        //Next button
        vLeftBottom = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(640.0f / m_vBaseScreen.x, 112.0f / m_vBaseScreen.y * TbUIManager.ms_fHeightFactor));
        vRightTop = m_2dSceneCamera.ViewportToWorldPoint(
            new Vector2(932.0f / m_vBaseScreen.x, 0.0f / m_vBaseScreen.y));
        vPanelCenter = new Vector3(vLeftBottom.x + (vRightTop.x - vLeftBottom.x) / 2.0f,
            vRightTop.y + (vLeftBottom.y - vRightTop.y) / 2.0f, vLeftBottom.z);
        editObj = CreatePanel(PANEL_TYPE.NEXT_BUTTON, 
            "03-nextbtn", vPanelCenter, vRightTop.x - vLeftBottom.x,
            vLeftBottom.y - vRightTop.y);
        if(m_nextBtnArry.Length > 0 &&
            SetTexture(editObj, m_nextBtnArry[0]))
        {
            editObj.GetComponent<TbGameUI>().SetTexture(m_nextBtnArry[0], m_nextBtnArry[1]);
            ShowPanel(editObj, true);
        }
    }

    //If texture is not valid, do not change texture
    private bool SetTexture(GameObject go, Texture tex)
    {
        // The return value tells the View methods whether to show the panel or leave it inactive.
        if (tex != null)
        {
            go.renderer.material.mainTexture = tex;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Creates an inactive quad with a TbUIPlaneMesh and a TbGameUI of the given type, sized fWidth
    /// by fHeight. It places the quad at vCenter's x and y at a depth that depends on the type, and
    /// appends it to m_goPanelObjList. Callers show it through ShowPanel or SetActive.
    /// </summary>
    private GameObject CreatePanel(PANEL_TYPE type, string strName, Vector3 vCenter, 
        float fWidth, float fHeight)
    {
        GameObject go = new GameObject(strName);
        go.layer = LayerMask.NameToLayer("2DScene Layer");
        TbUIPlaneMesh uiPlane = go.AddComponent<TbUIPlaneMesh>();
        TbGameUI scirptUI = go.AddComponent<TbGameUI>();
        scirptUI.Type = type;
        go.transform.parent = m_goPanelParent.transform;

        // Distance past the camera's near plane: descriptions, page numbers and result buttons sit
        // at 2, start and page buttons at 4, PANEL_BG and NOTICE at 4.5, and the background and
        // every other type at 5.
        float fDistance = 5.0f;
        if(type == PANEL_TYPE.BACKGROUND)
        {
            fDistance = 5.0f;
        }
        else if(type == PANEL_TYPE.PANEL_BG ||
            type == PANEL_TYPE.NOTICE)
        {
            fDistance = 4.5f;
        }
        else if(type == PANEL_TYPE.MANUAL_DESCRIPTION ||
            type == PANEL_TYPE.PAGENO)
        {
            fDistance = 2.0f;
        }
        else if(type == PANEL_TYPE.START_BUTTON ||
            type == PANEL_TYPE.PAGE_BUTTON)
        {
            fDistance = 4.0f;
        }
        else if(type == PANEL_TYPE.NEXT_BUTTON ||
            type == PANEL_TYPE.RETRY_BUTTON)
        {
            fDistance = 2.0f;
        }

        vCenter.z = m_2dSceneCamera.transform.position.z + m_2dSceneCamera.nearClipPlane + fDistance;
        // A new GameObject starts at the world origin, and assigning transform.parent keeps its
        // world position. These corners therefore lie half the width and half the height either
        // side of zero before the object moves to vCenter.
        Vector3 LeftBottom = new Vector3(go.transform.position.x - fWidth / 2.0f,
            go.transform.position.y + fHeight / 2.0f, 0.0f);
        Vector3 RightTop = new Vector3(go.transform.position.x + fWidth / 2.0f,
            go.transform.position.y - fHeight / 2.0f, 0.0f);

        Color uiColor = Color.white;

        uiPlane.SetUIPlaneMesh(LeftBottom, RightTop, uiColor, false);
        uiPlane.transform.position = vCenter;

        // The panel stays hidden until the caller shows it, and it is listed so that ClearGameUI
        // destroys it even after reparenting.
        go.SetActive(false);
        m_goPanelObjList.Add(go);

        return go;
    }

    // each game UI's fading Function
    public void ShowPanel(GameObject goPanel, bool bShow = true)
    {
        // Showing activates the object before fading it in; hiding only starts the fade toward -1
        // and does not deactivate the object here.
        if (bShow)
        {
            m_bShowPanel = true;
            goPanel.SetActive(true);
            goPanel.GetComponent<TbGameUI>().StartFade(1, TbGameUI.DEFAULT_FADEDURATIONTIME);
        }
        else
        {
            m_bShowPanel = false;
            goPanel.GetComponent<TbGameUI>().StartFade(-1, TbGameUI.DEFAULT_FADEDURATIONTIME);
        }
    }

    // for UI control
    public void NextPage()
    {
        // Keeps the manual page within 1..m_iTotalPage; at the last page the call does nothing,
        // and PrevPage does the same at page 1.
        if(m_iCurPage < m_iTotalPage)
        {
            m_iCurPage++;
            ChangeOnPage();
        }
    }

    public void PrevPage()
    {
        if(m_iCurPage > 1)
        {
            m_iCurPage--;
            ChangeOnPage();
        }
    }

    /// <summary>
    /// Reports a finished game to the page event with GameOver(true) and then clears;
    /// RetryBtnPressed clears first and passes false.
    /// </summary>
    public void NextBtnPressed()
    {
        TbPage curPageScrt = TbWorldManager.WorldManager.BookManager.CurPageScrt;
        TbBasicEvent pageCurEvent = curPageScrt.m_currentEvent;
        pageCurEvent.GameOver(true);
        ClearGameUI();
    }

    public void RetryBtnPressed()
    {
        ClearGameUI();
        TbPage curPageScrt = TbWorldManager.WorldManager.BookManager.CurPageScrt;
        TbBasicEvent pageCurEvent = curPageScrt.m_currentEvent;
        pageCurEvent.GameOver(false);
    }

    /// <summary>
    /// Gives each page button its end-of-range texture: Tex2 on the next button at the last page
    /// and on the previous button at page 1, and Tex1 otherwise. With 3 pages and page 3 current,
    /// next shows Tex2 and previous shows Tex1. It then updates the description and the page
    /// number.
    /// </summary>
    public void ChangeOnPage()
    {
        for(int i=0; i<m_goPanelObjList.Count; i++)
        {
            TbGameUI scriptUI = m_goPanelObjList[i].GetComponent<TbGameUI>();

            if(scriptUI.Type == PANEL_TYPE.PAGE_BUTTON)
            {
                if(scriptUI.NextPage)
                {
                    if(m_iCurPage == m_iTotalPage)
                    {
                        scriptUI.renderer.material.mainTexture = scriptUI.Tex2;
                    }
                    else
                    {
                        scriptUI.renderer.material.mainTexture = scriptUI.Tex1;
                    }
                }
                else
                {
                    if(m_iCurPage == 1)
                    {
                        scriptUI.renderer.material.mainTexture = scriptUI.Tex2;
                    }
                    else
                    {
                        scriptUI.renderer.material.mainTexture = scriptUI.Tex1;
                    }
                }
            }
        }

        ChangePageDescription();
    }

    /// <summary>
    /// Pages are 1-based, so page n reads entry n - 1; ViewManual must have set both stored
    /// objects.
    /// </summary>
    private void ChangePageDescription()
    {
        m_goManualDescription.renderer.material.mainTexture =
            m_uiTexHolder[m_iCurGameNo].m_descriptionArry[m_iCurPage - 1];
        m_goPageNo.renderer.material.mainTexture =
            m_uiTexHolder[m_iCurGameNo].m_pageNumberArry[m_iCurPage - 1];
    }

    /// <summary>
    /// Hides by moving m_goPanelParent 300 units away on each axis instead of deactivating it.
    /// Panels and running sequences keep their state, and restoring is just a move back to zero.
    /// </summary>
    public void SetGameUIPanelActive(bool bActive)
    {
        if (bActive)
        {
            m_goPanelParent.transform.localPosition = Vector3.zero;
        }
        else
        {
            m_goPanelParent.transform.localPosition = new Vector3(-300, -300, -300);            
        }
    }

    /// <summary>
    /// In Unity, Destroy takes effect at the end of the frame, while the list is emptied at once,
    /// so later code in the same frame sees an empty list. The control flags are left as they are.
    /// </summary>
    public void ClearGameUI()
    {
        Debug.Log("ClearGameUI()");
        foreach (GameObject go in m_goPanelObjList)
        {
            Destroy(go);
        }

        // Undoes the vertical scale that ViewManual applies to the manual parent.
        if (m_goManualParent.transform.localScale != Vector3.one)
        {
            m_goManualParent.transform.localScale = Vector3.one;
        }

        m_goPanelObjList.Clear();
    }
}
