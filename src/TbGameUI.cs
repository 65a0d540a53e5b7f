/*
 * Controls one fading UI quad in the 2D game UI and, for button and notice types, its touch
 * handling. StartFade sets the start colour and direction, and FadePanel, run from Update, lerps
 * the material alpha until the fade ends. A fade out ends by deactivating the object. With
 * AutoDisappear set, an idle panel starts fading out after DEFAULT_DISPLAYTIME. OnEnable
 * subscribes the interactive types to EasyTouch touch start and touch up. The handlers raycast
 * this panel's collider from the 2D scene camera, swap textures, and pass the press to
 * TbGameUIManager or the current page's event. Type must be assigned before the object is enabled,
 * because OnEnable reads it to decide whether to subscribe.
 */
using UnityEngine;

public class TbGameUI : MonoBehaviour {
    public const float DEFAULT_FADEDURATIONTIME = 0.3f;
    /// <summary>
    /// Seconds an auto-disappearing panel stays fully visible before it starts fading out; unlike
    /// the fade duration, this is an instance field.
    /// </summary>
    public float DEFAULT_DISPLAYTIME = 3.0f;


    private TbGameUIManager.PANEL_TYPE m_type;
    private Texture m_tex1;
    private Texture m_tex2;

    bool m_bPressed = false;
    bool m_bAlive = false;
    /// <summary>
    /// 0 means no fade is running; FadePanel resets it to 0 when a fade completes.
    /// </summary>
    public int m_iFade;                               //1 -> fadein, -1 -> fadeout

    private float m_fT = 0.0f;
    private float m_fTime = 0.0f;
    private float m_fFadeDuration;
    private bool m_bAutoDisappear;

    private Color m_invisibleColor;
    private Color m_visibleColor;

	void Awake () {	
        m_fT = 0.0f;
        m_fFadeDuration = DEFAULT_FADEDURATIONTIME;
        m_bAutoDisappear = false;

        m_invisibleColor = new Color(1, 1, 1, 0);
        m_visibleColor = new Color(1, 1, 1, 1);


        m_bAlive = false;
        m_bPressed = false;
	}

   

    void Update()
    {
        FadePanel();
    }

    void FadePanel()
    {
        if (m_iFade > 0)               //fade in시작해야함.
        {
            // Completion is checked before the lerp, so the final frame sets the exact visible
            // colour and resets the timer. The timer then counts display time for AutoDisappear.
            if (m_fTime > m_fFadeDuration)
            {
                m_iFade = 0;
                m_fT = 0.0f;
                m_fTime = 0.0f;
                m_bAlive = true;
                renderer.material.color = m_visibleColor;

                return;
            }

            // Fraction of the fade done, clamped to 0..1; with the default 0.3 s fade, 0.15 s in
            // gives alpha 0.5.
            m_fT = m_fTime / m_fFadeDuration;
            if (m_fT > 1)
            {
                m_fT = 1;
            }
            else if (m_fT < 0)
            {
                m_fT = 0;
            }
                

            renderer.material.color = Color.Lerp(m_invisibleColor, m_visibleColor, m_fT);
            m_fTime += Time.deltaTime;
        }
        //fadeout
        else if (m_iFade < 0)          //fade out시작
        {
            if (m_fTime > m_fFadeDuration)
            {
                m_iFade = 0;
                m_fT = 0.0f;
                m_fTime = 0.0f;
                m_bAlive = false;
                renderer.material.color = m_invisibleColor;
                // A finished fade out deactivates the panel, which also runs OnDisable and drops
                // its touch subscriptions.
                gameObject.SetActive(false);

                return;
            }

            m_fT = m_fTime / m_fFadeDuration;
            if (m_fT > 1)
            {
                m_fT = 1;
            }
            else if (m_fT < 0)
            {
                m_fT = 0;
            }


            renderer.material.color = Color.Lerp(m_visibleColor, m_invisibleColor, m_fT);
            m_fTime += Time.deltaTime;
        }
        else if (m_bAutoDisappear)
        {
            // Reached only while no fade is running; after DEFAULT_DISPLAYTIME seconds it starts a
            // fade out using the last fade duration.
            if (m_fTime > DEFAULT_DISPLAYTIME)
            {
                m_iFade = -1;
                m_fT = 0.0f;
                m_fTime = 0.0f;
            }

            m_fTime += Time.deltaTime;
        }
    }

    public void StartFade(int iFade, float fFadeDuration = DEFAULT_FADEDURATIONTIME)
    {
        if (iFade == 1)             //fadein
        {
            renderer.material.color = m_invisibleColor;
        }

        else if (iFade == -1)        // fadeout
        {
            // Interactive panels lose their collider as soon as they start fading out, so the
            // touch handlers' raycasts stop hitting them.
            if (m_type == TbGameUIManager.PANEL_TYPE.NEXT_BUTTON || 
                m_type == TbGameUIManager.PANEL_TYPE.PAGE_BUTTON || 
                m_type == TbGameUIManager.PANEL_TYPE.START_BUTTON || 
                m_type == TbGameUIManager.PANEL_TYPE.RETRY_BUTTON ||
                m_type == TbGameUIManager.PANEL_TYPE.NOTICE)
            {
                collider.enabled = false;
            }
            renderer.material.color = m_visibleColor;
        }
        m_fFadeDuration = fFadeDuration;
        m_iFade = iFade;
        // Resetting the timer restarts the fade from its beginning even if another fade was under
        // way.
        m_fTime = 0;
    }


    public void SetTexture(Texture tex1, Texture tex2)
    {
        m_tex1 = tex1;
        m_tex2 = tex2;
    }

    //버튼 이미지 변화를 위해 사용한다.
    private void On_TouchStart(Gesture gesture)
    {
        // Every subscribed panel receives every touch, so each tests the ray against its own
        // collider within 100 units.
        Ray ray = TbGameUIManager.GameUIManager.m_2dSceneCamera.ScreenPointToRay(gesture.position);
        RaycastHit hitInfo;

        if (m_type == TbGameUIManager.PANEL_TYPE.START_BUTTON)
        {
            if (this.collider.Raycast(ray, out hitInfo, 100.0f))
            {
                // Start, retry and next buttons show their pressed texture; page buttons and
                // notices only record the press.
                this.renderer.material.mainTexture = m_tex2;
                m_bPressed = true;
            }
            
        }
        else if (m_type == TbGameUIManager.PANEL_TYPE.RETRY_BUTTON)
        {
            if (this.collider.Raycast(ray, out hitInfo, 100.0f))
            {
                this.renderer.material.mainTexture = m_tex2;
                m_bPressed = true;
            }
        }
        
        else if (m_type == TbGameUIManager.PANEL_TYPE.NEXT_BUTTON)
        {
            if (this.collider.Raycast(ray, out hitInfo, 100.0f))
            {
                this.renderer.material.mainTexture = m_tex2;
                m_bPressed = true;
            }
        }
        else if (m_type == TbGameUIManager.PANEL_TYPE.PAGE_BUTTON)
        {
            if (this.GetComponent<BoxCollider>().Raycast(ray, out hitInfo, 100))
            {
                m_bPressed = true;
            }
        }
        else if (m_type == TbGameUIManager.PANEL_TYPE.NOTICE)
        {
            if (this.collider.Raycast(ray, out hitInfo, 100.0f))
            {
                m_bPressed = true;
            }
        }
    }

    private void On_TouchUp(Gesture gesture)
    {
        Ray ray = TbGameUIManager.GameUIManager.m_2dSceneCamera.ScreenPointToRay(gesture.position);
        RaycastHit hitInfo;

        // A release acts only if this panel recorded a press and the release ray still hits it;
        // the normal texture is restored either way.
        if (m_type == TbGameUIManager.PANEL_TYPE.START_BUTTON && m_bPressed)
        {
            if (this.collider.Raycast(ray, out hitInfo, 100.0f))
            {
                TbPage curPageScrt = TbWorldManager.WorldManager.BookManager.CurPageScrt;
                TbBasicEvent ev = curPageScrt.m_currentEvent;
                // Page 1 calls TbTutorialGame's GetMessage in place of SetPlay; the event is cast
                // directly, so on page 1 it must be of that type.
                if (curPageScrt.PageIndex != 1)
                {
                    ev.SetPlay();
                }
                else
                {
                    (ev as TbTutorialGame).GetMessage();
                }

                // After play starts, every panel in GUIPanelList is hidden.
                foreach (GameObject panel in TbGameUIManager.GameUIManager.GUIPanelList)
                {
                    TbGameUIManager.GameUIManager.ShowPanel(panel, false);
                }
            }
            this.renderer.material.mainTexture = m_tex1;
        }

        else if (m_type == TbGameUIManager.PANEL_TYPE.RETRY_BUTTON && m_bPressed)
        {
            if (this.collider.Raycast(ray, out hitInfo, 100.0f))
            {
                TbGameUIManager.GameUIManager.RetryBtnPressed();
            }
            this.renderer.material.mainTexture = m_tex1;
        }

        else if (m_type == TbGameUIManager.PANEL_TYPE.NEXT_BUTTON && m_bPressed)
        {
            if (this.collider.Raycast(ray, out hitInfo, 100.0f))
            {
                TbGameUIManager.GameUIManager.NextBtnPressed();
            }
            this.renderer.material.mainTexture = m_tex1;
        }

        else if (m_type == TbGameUIManager.PANEL_TYPE.PAGE_BUTTON && m_bPressed)
        {
            if (this.GetComponent<BoxCollider>().Raycast(ray, out hitInfo, 100.0f))
            {
                // The NextPage flag picks the direction: true goes forward, false goes back.
                if (m_bNextPageBtn)
                {
                    TbGameUIManager.GameUIManager.NextPage();
                }
                else
                {
                    TbGameUIManager.GameUIManager.PrevPage();
                }
            }
        }
        else if (m_type == TbGameUIManager.PANEL_TYPE.NOTICE && m_bPressed)
        {
            // A notice that is already fading out ignores the release and returns before
            // m_bPressed is cleared.
            if (m_iFade < 0)
                return;
            if(this.collider.Raycast(ray,out hitInfo,100.0f))
            {
                TbGameUIManager.GameUIManager.FadeOutNotice(this.gameObject);
            }
        }

        // Cleared after every other release, so the next action must start with a new press on
        // this panel.
        m_bPressed = false;
    }

    private bool m_bNextPageBtn;

    public TbGameUIManager.PANEL_TYPE Type
    {
        set { m_type = value; }
        get { return m_type; }
    }

    public Texture Tex1
    {
        get { return m_tex1; }

        set { m_tex1 = value; }
    }

    public Texture Tex2
    {
        get { return m_tex2; }

        set { m_tex2 = value; }
    }

    public bool NextPage
    {
        set { m_bNextPageBtn = value; }
        get { return m_bNextPageBtn; }
    }

    public bool AutoDisappear
    {
        set { m_bAutoDisappear = value; }
        get { return m_bAutoDisappear; }
    }

    void OnEnable()
    {
        if (m_type == TbGameUIManager.PANEL_TYPE.PAGE_BUTTON || 
            m_type == TbGameUIManager.PANEL_TYPE.START_BUTTON || 
            m_type == TbGameUIManager.PANEL_TYPE.RETRY_BUTTON ||
            m_type == TbGameUIManager.PANEL_TYPE.NEXT_BUTTON ||
            m_type == TbGameUIManager.PANEL_TYPE.NOTICE)
        {
            // Only button and notice types listen for touches; other panel types never subscribe.
            EasyTouch.On_TouchStart += new EasyTouch.TouchStartHandler(On_TouchStart);
            EasyTouch.On_TouchUp += new EasyTouch.TouchUpHandler(On_TouchUp);
        }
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
        if (m_type == TbGameUIManager.PANEL_TYPE.PAGE_BUTTON || 
            m_type == TbGameUIManager.PANEL_TYPE.START_BUTTON || 
            m_type == TbGameUIManager.PANEL_TYPE.RETRY_BUTTON || 
            m_type == TbGameUIManager.PANEL_TYPE.NEXT_BUTTON ||
            m_type == TbGameUIManager.PANEL_TYPE.NOTICE)
        {
            // Removing a new delegate for the same method and instance detaches the one added in
            // OnEnable. This runs from both OnDisable and OnDestroy, and removing a handler that
            // is not attached has no effect.
            EasyTouch.On_TouchStart -= new EasyTouch.TouchStartHandler(On_TouchStart);
            EasyTouch.On_TouchUp -= new EasyTouch.TouchUpHandler(On_TouchUp);
        }
    }
}
