/*
 * Places one image of the 2D illustration scene on a plane mesh and can react to touches on it.
 * Init sizes the plane to the whole viewport, to the whole illustration, or to a pixel rectangle
 * of it, using the bounds that TbIllustSceneA publishes in static fields. Update raycasts mouse
 * clicks against the object's box collider and starts the configured effects and sound.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof (TbIllustEffector))]
public class TbIllustObject : MonoBehaviour {
    [SerializeField]
    private Texture m_texObjectImage;

    [SerializeField]
    private Vector2 m_vLeftTopPixelCoords;
    [SerializeField]
    private Vector2 m_vRightBottomPixelCoords;

    public float TextureAlpha;

    public bool FillScreen;
    public bool FillIllust;

    private TbUIPlaneMesh m_illustPanel;

    protected bool m_bInitialized;

    [SerializeField]
    private List<TbIllustEffectMap> m_touchEffectList;
    private Camera m_camera;
    private BoxCollider m_objectCollider;

    private float m_fTouchTime;

    [SerializeField]
    private AudioClip m_touchSound;
	private TbSoundManager m_soundManager;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        // Touch handling needs a BoxCollider, and Init only looks for one when m_touchEffectList
        // is set.
        if (m_objectCollider != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                if (ObjectHit(Input.mousePosition))
                {
                    for (int i = 0, max = m_touchEffectList.Count; i < max; i++)
                    {
                        // Each entry needs twice its duration since the last triggering touch, or
                        // since Init, because the timer starts at 0. The timer is reset inside
                        // this loop, so later entries in the same click compare against 0. With
                        // non-negative durations, one click therefore starts at most one entry.
                        if (m_fTouchTime > (m_touchEffectList[i].EffectDuration*2.0f))
                        {
                            m_touchEffectList[i].EffectorObject.StartEffect(m_touchEffectList[i].Effect, m_touchEffectList[i].EffectDuration, m_touchEffectList[i].Loop, m_touchEffectList[i].ForceStart);
                            if (m_touchSound != null)
                            {
                                m_soundManager.Play(m_touchSound);
                            }
                            m_fTouchTime = 0.0f;
                        }
                    }
                }
            }

            m_fTouchTime += Time.deltaTime;
        }
	}

    void Reset()
    {
        TextureAlpha = 0.0f;
        FillScreen = false;
        FillIllust = false;
    }

    void Awake()
    {
        Init();
    }

    protected void Init()
    {
        m_illustPanel = gameObject.GetComponentInChildren<TbUIPlaneMesh>();

        Color color = Color.white;
        color.a = TextureAlpha;

        // Expects an object tagged 2DScene with a child named 2DScene Camera; ObjectHit casts its
        // rays from this camera.
        m_camera = GameObject.FindGameObjectWithTag("2DScene").transform.FindChild("2DScene Camera").camera;

        if (FillScreen)
        {
            Camera camera = m_camera;

            m_illustPanel.SetUIPlaneMesh(camera.ViewportToWorldPoint(new Vector2(0.0f, 1.0f)),
                camera.ViewportToWorldPoint(new Vector2(1.0f, 0.0f)), color, m_texObjectImage);
        }
        else if (FillIllust)
        {
            // These are TbIllustSceneA's static bounds, which ShowIllustScene fills from the scene
            // mesh. They have to be set before this object initializes.
            m_illustPanel.SetUIPlaneMesh(TbIllustSceneA.IllustTopLeft, TbIllustSceneA.IllustRightBottom, color, m_texObjectImage);
        }
        else
        {
            Vector2 pixelSize = TbIllustSceneA.IllustSize;
            Vector2 shiftVector = TbIllustSceneA.IllustBottomLeft * -1.0f;

            // Maps pixel coordinates of the 1024x813 illustration linearly onto its world bounds,
            // with y counted up from the bottom edge. For example, with IllustSizeWorld (10, 8)
            // and IllustBottomLeft (-5, -4), pixel (512, 406.5) gives (0, 0) and pixel (0, 813)
            // gives (-5, 4).
            Vector2 leftTopWorldCoord = new Vector2(
                TbIllustSceneA.IllustSizeWorld.x * (m_vLeftTopPixelCoords.x / pixelSize.x) - shiftVector.x,
                TbIllustSceneA.IllustSizeWorld.y * (m_vLeftTopPixelCoords.y / pixelSize.y) - shiftVector.y);
            Vector2 rightBottomWorldCoords = new Vector2(
                TbIllustSceneA.IllustSizeWorld.x * (m_vRightBottomPixelCoords.x / pixelSize.x) - shiftVector.x,
                TbIllustSceneA.IllustSizeWorld.y * (m_vRightBottomPixelCoords.y / pixelSize.y) - shiftVector.y);

            m_illustPanel.SetUIPlaneMesh(leftTopWorldCoord, rightBottomWorldCoords, color, m_texObjectImage);
        }

        if (m_touchEffectList != null)
        {
            m_objectCollider = gameObject.GetComponent<BoxCollider>();
        }

		m_soundManager = TbWorldManager.WorldManager.SoundManager;

        m_bInitialized = true;
    }

    private bool ObjectHit(Vector3 vTouch)
    {
        Ray ray = m_camera.ScreenPointToRay(vTouch);
        RaycastHit hit;
        // A hit counts only within 100 world units of the camera.
        if (m_objectCollider.Raycast(ray, out hit, 100.0f))
        {
            return true;
        }

        return false;
    }
}
