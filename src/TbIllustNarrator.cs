/*
 * Shows the narrator caption of the 2D illustration scene. View lays out the caption text and its
 * background plane in the conversation camera's viewport, using base-screen pixel heights. It
 * starts them transparent, fades them in and schedules a fade-out. Destroying the object fades its
 * sound out.
 */
using UnityEngine;

public class TbIllustNarrator : TbIllustBase {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
    }

    void Awake()
    {
        Init();
    }

    public void View(Camera conversationCam)
    {
        // Initializes on demand, so View works whether or not Awake has already set the object up.
        if (!IsInit)
            Init();

        int iLineCnt = 0;

        // Heights are given in base-screen pixels: dividing by ms_baseScreenSize.y turns them into
        // a viewport fraction, which is then scaled by ms_fHeightFactor.
        if (TbResourceManager.ResourceManager.m_bIsKorean)
        {
            SetTextMesh(new Color(50/255.0f, 50/255.0f, 50/255.0f, 0), 0.033f, 22, 1.100f, 25, out iLineCnt);
            if (iLineCnt > 0)
                SetTextMeshPosition(conversationCam.ViewportToWorldPoint(new Vector3(0.5f, (108.5f / TbUIManager.ms_baseScreenSize.y) * TbUIManager.ms_fHeightFactor, 0.9f)));
            else
                SetTextMeshPosition(conversationCam.ViewportToWorldPoint(new Vector3(0.5f, (108.5f / TbUIManager.ms_baseScreenSize.y) * TbUIManager.ms_fHeightFactor, 0.9f)));
        }        
        else
        {
            SetTextMesh(new Color(50/255.0f, 50/255.0f, 50/255.0f, 0), 0.035f, 22, 0.800f, 47, out iLineCnt);
            // A positive line count from SetTextMesh places the text at 118.5 base pixels up
            // instead of 128.5.
            if (iLineCnt > 0)
                SetTextMeshPosition(conversationCam.ViewportToWorldPoint(new Vector3(0.5f, (118.5f / TbUIManager.ms_baseScreenSize.y) * TbUIManager.ms_fHeightFactor, 0.9f)));
            else
                SetTextMeshPosition(conversationCam.ViewportToWorldPoint(new Vector3(0.5f, (128.5f / TbUIManager.ms_baseScreenSize.y) * TbUIManager.ms_fHeightFactor, 0.9f)));
        }        

        Color texColor = Color.white;
        texColor.a = 0;
        SetMaterialColor(texColor);

        SetEndEvent(ILLUST_EFFECT.FADEOUT, 1.10f);
        StartEffect(ILLUST_EFFECT.FADEIN, 0.4f, false);

        Vector3 UL = conversationCam.ViewportToWorldPoint(Vector3.zero);
        Vector3 UR = conversationCam.ViewportToWorldPoint(Vector2.right);
        Vector3 LL = conversationCam.ViewportToWorldPoint(Vector2.up);

        // The width spans the whole viewport, and the height is 223 base pixels as a fraction of
        // the viewport height, both measured between viewport corners sampled at depth 0.
        Vector3 size = new Vector3(Vector3.Distance(UL, UR), Vector3.Distance(UL, LL) * (223/TbUIManager.ms_baseScreenSize.y), 1.0f);
        size.y *= TbUIManager.ms_fHeightFactor;

        View(size, TbResourceManager.ResourceManager.m_texCaptionList[0], 
            conversationCam.ViewportToWorldPoint(new Vector3(0.5f, 0.13375f * TbUIManager.ms_fHeightFactor, 1.0f)));
    }

    void OnDestroy()
    {
        // Stops this item's sound by name through the shared sound manager.
        TbWorldManager.WorldManager.SoundManager.FadeOut(SoundSourceName);
    }
}
