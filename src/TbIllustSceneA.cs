/*
 * Runs one 2D illustration sequence. ShowIllustScene finds the scene objects, opens the scroll,
 * publishes the illustration bounds in static fields and spreads the layers in depth. Update then
 * shows the linked items from m_head one by one on a timer. SkipCurrentSpeech jumps ahead to the
 * next item with sound. After the last item, EndOf2DScene switches the skip button and starts a
 * countdown to the 3D view. HideIllustScene closes the scroll and destroys this object.
 */
using UnityEngine;
using System.Collections;

public class TbIllustSceneA : MonoBehaviour {
    /// <summary>
    /// Pixel size of the illustration image; TbIllustObject divides its pixel coordinates by it.
    /// </summary>
    public static readonly Vector2 IllustSize = new Vector2(1024.0f, 813.0f);
    /// <summary>
    /// ShowIllustScene fills these from the scene mesh bounds. Being static, they hold the values
    /// of the most recently shown scene.
    /// </summary>
    public static Vector2 IllustSizeWorld;
    public static Vector2 IllustBottomLeft;
    public static Vector2 IllustRightTop;
    public static Vector2 IllustTopLeft;
    public static Vector2 IllustRightBottom;

    private Camera m_2DSceneCam;
    private float m_fCameraDepth;

    private GameObject m_goScroll;
    private TbIllustEffector m_scrollEffector1;
    private TbIllustEffector m_scrollEffector2;
    private TbIllustEffector m_sceneEffector;
    private SkinnedMeshRenderer m_sceneRenderer;
    private MeshRenderer m_scrollRenderer1;
    private MeshRenderer m_scrollRenderer2;
    private GameObject m_goSkipBtn;

    [SerializeField]
    private Texture m_texBaseImage;
    private Vector2 m_vBaseImageSize;

    private GameObject m_goConversationCam;

    [SerializeField]
    private TbIllustBase m_head;
    /// <summary>
    /// Next item to show, not the one on screen, which is m_current.Prev once Update has linked it.
    /// </summary>
    private TbIllustBase m_current;
    private TbIllustBase m_last;
    [SerializeField]
    private TbIllustLayer m_layerHead;
    private int m_iLayerCnt;

    /// <summary>
    /// The conversation on screen, the only kind that accepts caption clicks; it is null for
    /// narrator items and after the end.
    /// </summary>
    private TbIllustConversationA m_viewing;

    private bool m_bEnabled;
    private bool m_bScrollOpened;

    private float m_fTime;
    /// <summary>
    /// Value of m_fTime at which the next item appears; each shown item adds its ViewingTime to it.
    /// </summary>
    private float m_fConversationTime;

    private float m_fOpenAnimaTime = 1.0f;

    /// <summary>
    /// Seconds after the end of the sequence before Update switches to the 3D scene by itself.
    /// </summary>
    private readonly float m_fWhyDidntYouPushTheGoTo3DSceneButtonToThisTime = 5.0f;
    /// <summary>
    /// Set once the skip button's first image has been applied, by ShowScrollCo or by the first
    /// narrator, so it is not applied again.
    /// </summary>
    private bool m_bBeSetBtnTex;
    private bool m_bGoTo3DScene = false;

    void Start()
    {
    }

    void Update()
    {
        if (m_bEnabled)
        {
            // The first pass also activates every layer, and only once.
            if (m_fTime > m_fConversationTime)
            {
                if (!m_bScrollOpened)
                {
                    m_bScrollOpened = true;
                    for (TbIllustLayer layer = m_layerHead; layer != null; layer = layer.Next)
                        layer.gameObject.SetActive(true);
                }

                if (m_current != null)
                {
                    m_current.gameObject.SetActive(true);

                    // Only an object whose exact type is TbIllustNarrator takes this branch; every
                    // other item is handled as a conversation.
                    if (m_current.GetType() == typeof(TbIllustNarrator))
                    {
                        m_viewing = null;
                        ((TbIllustNarrator)m_current).View(m_goConversationCam.camera);
                        m_goSkipBtn.GetComponent<TbIllustButton>().SetActive(true);

                        if (m_bBeSetBtnTex == false)
                        {
                            m_bBeSetBtnTex = true;
                            m_goSkipBtn.GetComponent<TbIllustButton>().SetButtonImage(TbResourceManager.ResourceManager.m_tex2DIllustButtonList[0], true);
                        }
                    }
                    else
                    {
                        m_viewing = m_current as TbIllustConversationA;
                        ((TbIllustConversationA)m_current).View(m_vBaseImageSize);
                        m_goSkipBtn.GetComponent<TbIllustButton>().SetActive(false);
                    }
                    // The next time is counted from the planned time, not the actual one. For
                    // example, a 3 s item planned at 2 s makes the next item appear on the first
                    // frame past 5 s.
                    m_fConversationTime += m_current.ViewingTime;
                    // Back links are built only as items are shown, so Prev always points at the
                    // item on screen. SkipCurrentSpeech relies on this to stop it.
                    if (m_current.Next != null)
                        m_current.Next.Prev = m_current;
                    else
                        m_last = m_current;
                    m_current = m_current.Next;
                }
                else
                {
                    m_viewing = null;
                    EndOf2DScene();
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                if (m_viewing && m_viewing.IsCaptionHit(m_2DSceneCam, Input.mousePosition))
                {
                    SkipCurrentSpeech();
                }
            }

            // EndOf2DScene resets m_fTime to 0. From 5 s after the end, View3DScene is then called
            // on each frame for as long as the scene stays enabled.
            if (m_fTime > m_fWhyDidntYouPushTheGoTo3DSceneButtonToThisTime)
            {
                if (m_bGoTo3DScene == true)
                    TbWorldManager.WorldManager.BookManager.CurPageScrt.View3DScene();
            }

            m_fTime += Time.deltaTime;
        }
    }

    private void EndOf2DScene()
    {
        // Runs once; later calls do nothing. Resetting m_fTime starts the countdown checked in
        // Update, and the skip button changes to its second image.
        if (!m_bGoTo3DScene)
        {
			Debug.Log("Endof2DScene");
            m_bGoTo3DScene = true;

            m_fTime = 0.0f;

            if (!m_goSkipBtn.activeInHierarchy)
            {
                m_goSkipBtn.SetActive(true);
            }
            m_goSkipBtn.GetComponent<TbIllustButton>().SetButtonImage(TbResourceManager.ResourceManager.m_tex2DIllustButtonList[1], false);

            if (m_last != null)
                m_last.Stop();
        }
    }    

    public void ShowIllustScene()
    {
        // Expects a 2DScene-tagged root with children 2DScene Camera, 2DSceneSkipBtn and scroll,
        // and a scroll with Scene, Scroll01 and Scroll02.
        GameObject illustScene2D = GameObject.FindGameObjectWithTag("2DScene");
        m_2DSceneCam = illustScene2D.transform.FindChild("2DScene Camera").camera;
        m_fCameraDepth = m_2DSceneCam.depth;

        m_goSkipBtn = illustScene2D.transform.FindChild("2DSceneSkipBtn").gameObject;
        m_goSkipBtn.GetComponent<TbIllustButton>().IllustScene = this;

        m_goScroll = illustScene2D.transform.FindChild("scroll").gameObject;
        m_goScroll.SetActive(true);

        GameObject sceneObj = m_goScroll.transform.FindChild("Scene").gameObject;        
        m_sceneEffector = sceneObj.GetComponent<TbIllustEffector>();

        GameObject scrollObj1 = m_goScroll.transform.FindChild("Scroll01").gameObject;
        GameObject scrollObj2 = m_goScroll.transform.FindChild("Scroll02").gameObject;

        m_scrollEffector1 = scrollObj1.GetComponent<TbIllustEffector>();
        m_scrollEffector2 = scrollObj2.GetComponent<TbIllustEffector>();
        m_scrollRenderer1 = scrollObj1.GetComponent<MeshRenderer>();
        m_scrollRenderer2 = scrollObj2.GetComponent<MeshRenderer>();

        m_sceneRenderer = sceneObj.GetComponent<SkinnedMeshRenderer>();
        // The base image starts fully transparent and is faded in by the scene effector over twice
        // the open time.
        m_sceneRenderer.material.mainTexture = m_texBaseImage;
        Color color = Color.white;
        color.a = 0.0f;
        m_sceneRenderer.material.color = color;

        m_goScroll.animation["open"].time = 0.0f;
        m_goScroll.animation["open"].speed = m_fOpenAnimaTime;
        m_goScroll.animation.Play("open");
        m_scrollEffector1.SetAlphaAll(1.0f);
        m_scrollEffector2.SetAlphaAll(1.0f);
        m_sceneEffector.StartEffect(ILLUST_EFFECT.FADEIN, m_fOpenAnimaTime*2.0f, false, false);

        m_goConversationCam = m_2DSceneCam.gameObject;

        transform.parent = illustScene2D.transform;

        SkinnedMeshRenderer smr = sceneObj.GetComponent<SkinnedMeshRenderer>();
        // These bounds come from the shared mesh in its local space and are published through the
        // statics for TbIllustObject.
        Vector3 max = smr.sharedMesh.bounds.max;
        Vector3 min = smr.sharedMesh.bounds.min;
        IllustBottomLeft = new Vector3(min.x, min.y, 0.0f);
        IllustRightTop = new Vector3(max.x, max.y, 0.0f);
        IllustTopLeft = new Vector3(min.x, max.y, 0.0f);
        IllustRightBottom = new Vector3(max.x, min.y, 0.0f);
        IllustSizeWorld = smr.sharedMesh.bounds.size;

        m_current = m_head;
        m_current.Prev = null;
        // Unlike the statics above, this size comes from the renderer's world-space bounds and is
        // passed to each conversation's View.
        m_vBaseImageSize = smr.renderer.bounds.size;

        m_iLayerCnt = 0;
        TbIllustLayer layer = m_layerHead;
        for (; layer != null; layer = layer.Next)
        {
            m_iLayerCnt++;
        }

        float fNearClip = m_goConversationCam.camera.nearClipPlane;
        float fFarClip = m_goConversationCam.camera.farClipPlane;
        // Splits the camera's clip range into equal steps, with the scroll at the far plane and
        // the layers in front of it. For example, with near 0, far 100 and 3 layers, the step is
        // 25, and the layers get local z 75, 50 and 25 in list order.
        float fPosDepth = (fFarClip - fNearClip) / (m_iLayerCnt + 1.0f);

        layer = m_layerHead;
        m_goScroll.transform.localPosition = new Vector3(0, 0, fFarClip);

        for (int i = 0; i < m_iLayerCnt; i++)
        {
            layer.transform.localPosition = new Vector3(0, 0, fFarClip - (fPosDepth * (i + 1.0f)));
            layer = layer.Next;
        }

        m_fTime = 0.0f;
        // The first item appears once m_fTime passes 2 s (open time 1 plus 1), after the scroll
        // has opened.
        m_fConversationTime = m_fOpenAnimaTime + 1.0f;

        m_bEnabled = true;
        m_bScrollOpened = false;

        StartCoroutine(ShowScrollCo());
    }

    public void HideIllustScene(bool bTo3D = true)
    {
        // Repeated calls do nothing once the scene has been disabled.
        if (!m_bEnabled) return;

        // Stops a pending ShowScrollCo, so the skip button is not turned back on after hiding.
        StopAllCoroutines();

        m_bEnabled = false;

        for (TbIllustBase illust = m_head; illust != null; illust = illust.Next)
        {
            if (illust.gameObject.activeInHierarchy)
                illust.Stop();
        }

        for (TbIllustLayer layer = m_layerHead; layer != null; layer = layer.Next)
        {
            layer.gameObject.SetActive(false);
        }

        m_goSkipBtn.GetComponent<TbIllustButton>().SetActive(false);

        TbWorldManager.WorldManager.UIManager.SetActive2DSceneSkipButton(false);

        // Setting normalizedTime to 1 puts the clip at its end. The speed -length/m_fOpenAnimaTime
        // then plays it back to the start in m_fOpenAnimaTime seconds, so a 2 s clip gets speed -2
        // and closes in 1 s. Without the 3D transition, only the sound is stopped: the scroll
        // stays open and this object is kept.
        if (bTo3D == true)
        {
            m_goScroll.animation["open"].normalizedTime = 1.0f;
            m_goScroll.animation["open"].speed = -(m_goScroll.animation["open"].time / m_fOpenAnimaTime);
            m_goScroll.animation.Play("open");
            m_scrollEffector1.StartEffect(ILLUST_EFFECT.FADEOUT, m_fOpenAnimaTime, false, true);
            m_scrollEffector2.StartEffect(ILLUST_EFFECT.FADEOUT, m_fOpenAnimaTime, false, true);
            m_sceneEffector.StartEffect(ILLUST_EFFECT.FADEOUT, m_fOpenAnimaTime, false, true);

            // Destroys this object only after the closing animation and fades have had
            // m_fOpenAnimaTime to finish.
            StartCoroutine(HideScrollCo());
        }
        else
            TbWorldManager.WorldManager.SoundManager.StopLastSound();
    }

    private IEnumerator HideScrollCo()
    {
        yield return new WaitForSeconds(m_fOpenAnimaTime);

        ScrollColorBackToOrigin();
        m_goScroll.SetActive(false);

        Destroy(this.gameObject);
    }

    private IEnumerator ShowScrollCo()
    {
        yield return new WaitForSeconds(m_fOpenAnimaTime * 2.0f);

        TbWorldManager.WorldManager.UIManager.SetActive2DSceneSkipButton(true);

        if (m_goSkipBtn.activeInHierarchy)
        {
            m_bBeSetBtnTex = true;
            m_goSkipBtn.GetComponent<TbIllustButton>().SetButtonImage(TbResourceManager.ResourceManager.m_tex2DIllustButtonList[0], true);
        }
    }

    /// <summary>
    /// Undoes the fade-out on the scroll materials. The scroll stays under the 2D scene root after
    /// this object is destroyed.
    /// </summary>
    private void ScrollColorBackToOrigin()
    {
        m_sceneEffector.StopEffect();

        Material material = m_scrollRenderer1.material;
        Color color = Color.white;

        m_scrollRenderer2.material.color = color;

        material.color = color;
    }

    /// <summary>
    /// Stops the item on screen (m_current.Prev) and calls StartEffectMap on each item from
    /// m_current up to and including the first that has sound. That item becomes m_current, and
    /// both timers are zeroed so Update shows it on a following frame. If no item has sound, the
    /// scene ends.
    /// </summary>
    public void SkipCurrentSpeech()
    {
        bool bDone = false;

        TbIllustBase current = m_current;

        TbWorldManager.WorldManager.SoundManager.StopLastSound();

        if (m_current != null && m_current.Prev != null)
        {
            m_current.Prev.Stop();
        }

        for (; current != null; current = current.Next)
        {
            current.StartEffectMap();

            if (current.HasSoundResource)
            {
                m_current = current;
                m_fConversationTime = m_fTime = 0;

                bDone = true;
                break;
            }
        }

        if (!bDone)
        {
            m_current = null;
            EndOf2DScene();
        }
    }
}
