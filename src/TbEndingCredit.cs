/*
 * Plays the ending credits by gliding a camera between marker objects inside a language-specific
 * credit set, fading the text out and in between stops. Awake starts InitCo, which waits for
 * TbResourceManager, collects and sorts the markers, attaches fade effectors and then hides the
 * object. ViewCredit shows the object again, and once InitCo has finished it starts the Update
 * state machine. That machine cycles between viewing and moving until the last marker has been
 * shown or a key is pressed, then fades out and hides the object. EndingCredit returns the last
 * instance to run Awake.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TbEndingCredit : MonoBehaviour {

    private enum CREDIT_STATE { VIEW_STATE, MOVE_NEXT, DISABLE }

    private static TbEndingCredit ms_this = null;
    public static TbEndingCredit EndingCredit
    {
        get { return ms_this; }
    }
	//워터마크 유무
	public bool WATERMARK = false;

    private CREDIT_STATE m_state = CREDIT_STATE.DISABLE;
    /// <summary>
    /// Seconds each stop is shown, and seconds the camera takes to glide to the next stop.
    /// </summary>
    private readonly float m_fTimeForEachState = 3.0f;
    private readonly float m_fTimeForMovingNextState = 1.0f;
    /// <summary>
    /// Every camera placement overrides y with this height, so only the markers' x and z are used.
    /// </summary>
    private readonly float m_fCameraYPosition = 3.27736f;

    [SerializeField]
    private GameObject m_goCamera = null;
    private List<Transform> m_transformCamPosList = null;

    private TbIllustEffector m_effector = null;
    private GameObject m_goText = null;
    private TbIllustEffector m_textEffector = null;

    private bool m_bInit = false;
    private bool m_bView = false;
    private int m_iCounter = 0;
    private float m_fTime = 0.0f;
    
    public bool ISViewing
    {
        get { return m_bView; }
    }

    void Start()
    {
    }

	// Update is called once per frame
	void Update ()
    {
        if (m_bView)
        {
            if (Input.anyKeyDown)
            {
                // While the game is paused (timeScale near zero), a key press is ignored and this
                // frame's timer update is skipped.
                if (Time.timeScale < 0.01f)
                    return;

                m_bView = false;
                float fTime = 1.0f;
                m_effector.StartEffect(ILLUST_EFFECT.FADEOUT, fTime, false, false);
                StartCoroutine(Deactivate(fTime));
                return;
            }

            // m_iCounter indexes the marker last reached; once VIEW_STATE moves it past the last
            // marker, the else branch ends the credits. Example with three markers: view 0, move
            // to 1, view, move to 2, view, then the counter becomes 3 and the fade out begins.
            if (m_transformCamPosList.Count > m_iCounter)
            {
                switch (m_state)
                {
                    case CREDIT_STATE.DISABLE:
                        m_effector.StartEffect(ILLUST_EFFECT.FADEIN, 1.0f, false, false);
                        m_state = CREDIT_STATE.VIEW_STATE;
                        m_fTime = 0.0f;
                        break;

                    case CREDIT_STATE.VIEW_STATE:
                        {
                            if (m_fTime < m_fTimeForEachState)
                                break;

                            m_fTime = 0.0f;
                            m_state = CREDIT_STATE.MOVE_NEXT;
                            m_textEffector.StartEffect(ILLUST_EFFECT.FADEOUT, 0.5f, false, false);
                            // Incrementing here, before MOVE_NEXT, makes m_iCounter - 1 the marker
                            // being left and m_iCounter the one being reached.
                            ++m_iCounter;
                        }
                        break;

                    case CREDIT_STATE.MOVE_NEXT:
                        {
                            if (m_fTime < m_fTimeForMovingNextState)
                            {
                                float t = m_fTime / m_fTimeForMovingNextState;
                                // With the 1 s move, at 0.5 s the camera is halfway between the
                                // two markers.
                                Vector3 vCamPos = Vector3.Lerp(m_transformCamPosList[m_iCounter - 1].position, m_transformCamPosList[m_iCounter].position, t);
                                vCamPos.y = m_fCameraYPosition;
                                m_goCamera.transform.position = vCamPos;
                            }
                            else
                            {
                                // Snapping to the marker once time is up puts the camera exactly
                                // on it, whatever the frame timing.
                                Vector3 vCamPos = m_transformCamPosList[m_iCounter].position;
                                vCamPos.y = m_fCameraYPosition;
                                m_goCamera.transform.position = vCamPos;

                                m_fTime = 0.0f;
                                m_state = CREDIT_STATE.VIEW_STATE;
                                m_textEffector.StartEffect(ILLUST_EFFECT.FADEIN, 1.7f, false, false);
                            }
                        }
                        break;
                }
            }
            else
            {
                m_bView = false;
                float fTime = 1.0f;
                m_effector.StartEffect(ILLUST_EFFECT.FADEOUT, fTime, false, false);
                StartCoroutine(Deactivate(fTime));
            }

            m_fTime += Time.deltaTime;
        }
    }

    void Awake()
    {
        StartCoroutine(InitCo());

    }

    IEnumerator InitCo()
    {
        ms_this = this;

        // Polls every 0.1 s until the resource manager exists, since it decides which language set
        // is used.
        while (TbResourceManager.ResourceManager == null)
            yield return new WaitForSeconds(0.1f);

        Transform transformCreditSet;

        if(TbResourceManager.ResourceManager.m_bIsKorean)
            transformCreditSet = transform.FindChild("credit_set_kor");
        else
            transformCreditSet = transform.FindChild("credit_set_eng");

        m_goText = transformCreditSet.FindChild("text").gameObject;
        m_goText.AddComponent<TbIllustEffector>();
        m_transformCamPosList = new List<Transform>();

        int iCount = transformCreditSet.childCount;

        for (int i = 0; i < iCount; ++i)
        {
            Transform transformChild = transformCreditSet.GetChild(i);

            if (transformChild.name.Contains("credit_camera"))
            {
                m_transformCamPosList.Add(transformChild);
            }
            else if(transformChild.name.CompareTo("text") == 0)
            {
                m_goText = transformChild.gameObject; 
            }
        }

		//워터마크 오브젝트
		Transform transformWatermark = transformCreditSet.FindChild("credit_zenrolio");
		if(transformWatermark)
		{
			transformWatermark.gameObject.SetActive(WATERMARK == true ? true : false);
		}

        if (m_goText)
        {
            m_textEffector = m_goText.AddComponent<TbIllustEffector>();
        }

        // Markers are ordered by string comparison of their names, so credit_camera10 would sort
        // before credit_camera2. At least one marker must exist, because index 0 is read next.
        m_transformCamPosList.Sort(SortByName);
        Vector3 vCamPos = m_transformCamPosList[0].transform.position;
        vCamPos.y = m_fCameraYPosition;
        m_goCamera.transform.position = vCamPos;

        m_effector = gameObject.AddComponent<TbIllustEffector>();

        m_bInit = true;

        gameObject.SetActive(false);
    }
    
    static int SortByName(Transform t1, Transform t2)
    {
        return t1.name.CompareTo(t2.name);
    }

    public void ViewCredit()
    {
        gameObject.SetActive(true);

        Vector3 vCamPos = m_transformCamPosList[0].transform.position;
        vCamPos.y = m_fCameraYPosition;
        m_goCamera.transform.position = vCamPos;

        StartCoroutine(ViewCreditCo());
    }

    IEnumerator ViewCreditCo()
    {
        // Waits for m_bInit, then resets the state machine so each viewing starts at the first
        // marker with a fresh fade in.
        while (!m_bInit)
            yield return new WaitForSeconds(0.1f);
        
        m_state = CREDIT_STATE.DISABLE;
        m_goCamera.SetActive(true);
        m_iCounter = 0;
        m_fTime = 0.0f;
        m_bView = true;
    }

    IEnumerator Deactivate(float fTime)
    {
        yield return new WaitForSeconds(fTime + 0.2f);
        gameObject.SetActive(false);
    }
}
