/*
 * Speech-bubble caption. The first View initializes it, lays out the text with settings chosen by
 * language and makes text and panel transparent. It then fades them in over 0.5 s, sets a 0.5 s
 * fade-out as the end event and shows the panel with the second caption texture. IsCaptionHit
 * tests a touch against the caption's collider, and destroying the object fades out its sound by
 * clip name.
 */
using UnityEngine;

public class TbIllustConversationA : TbIllustBase
{
	private Collider m_captionCollider;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	void Awake()
	{
		m_captionCollider = this.gameObject.GetComponentInChildren<Collider>();
	}

	public void View(Vector2 vIllustSize)
	{
		//check..init
		if (!IsInit)
		{
			Init();
		}

		//make text mesh
		int iNewLine = 0;
		if (!TbResourceManager.ResourceManager.m_bIsKorean)
		{
			// Text alpha starts at 0 so the fade-in brings it in; the Korean layout uses font size
			// 20 and 9 characters per line instead of 22 and 10.
			SetTextMesh(new Color(50f / 255f, 50f / 255f, 50f / 255f, 0f), 0.034f, 22, 0.8f, 10, out iNewLine);
		}
		else
		{
			SetTextMesh(new Color(50f / 255f, 50f / 255f, 50f / 255f, 0f), 0.034f, 20, 1.0f, 9, out iNewLine);
		}
		Color MatColor = Color.white;
		MatColor.a = 0f;
		SetMaterialColor(MatColor);

		//set animation..
		SetEndEvent(ILLUST_EFFECT.FADEOUT, 0.5f);
		StartEffect(ILLUST_EFFECT.FADEIN, 0.5f, false);

		//illust panel animation is only show/hide
		Vector3 vDialogSize = new Vector3(vIllustSize.x * 0.386f, vIllustSize.y * 0.46f, 1f);
		View(vDialogSize, TbResourceManager.ResourceManager.m_texCaptionList[1]);
	}

	void OnDestroy()
	{
		TbWorldManager.WorldManager.SoundManager.FadeOut(SoundSourceName);
	}

    public bool IsCaptionHit(Camera cam, Vector3 vTouchPos)
    {
        Ray ray = cam.ScreenPointToRay(vTouchPos);

        RaycastHit hit;
		// Tests only the collider cached in Awake, the first found on this object or its children,
		// up to 100 units along the ray.
		if (m_captionCollider.Raycast(ray, out hit, 100.0f))
		{
				return true;
		}
        return false;
    }

}
