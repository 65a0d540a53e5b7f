using UnityEngine;

public class TbStoryBook : MonoBehaviour {

	private TbUIPlaneMesh m_storyBookPlane;
	public Vector2 m_vPosition = new Vector2(-0.9f, -0.19f);
	private Vector2 m_vStorybookSize;

	private GameObject m_go2DSceneCam;

	public TbStoryPage m_headPage;
	public TbStoryPage m_currentStoryPage;

	public bool m_bStartStoryBook;
	public bool m_bFinishedStoryBook;
	public bool m_bDeleteStoryBook;

	float m_fTime;

	public Texture m_illustration;

	Vector3 m_vPos;
	Vector3 m_vScale;
	float m_fFadeValue;
	bool m_bFadeIn;
	float m_fFadeTime = 0.5f;

	// Update is called once per frame
	void Update () {
		if (m_bStartStoryBook)
		{
			if (m_bFadeIn)
			{
				m_fFadeValue = m_fTime / m_fFadeTime;
				if (m_fFadeValue > 1.0f)
				{
					m_fFadeValue = 1.0f;
					m_bFadeIn = false;
				}
				m_storyBookPlane.SetAlpha(m_fFadeValue);
			}

			if (m_currentStoryPage != null && m_currentStoryPage.m_bStartPage == false)
			{
				if (m_fTime > m_currentStoryPage.m_fDelayToPlay)
				{
					m_currentStoryPage.StartPage();
				}
			}

			if (m_bFinishedStoryBook && m_bDeleteStoryBook)
			{
				m_fFadeValue = 1.0f - m_fTime / m_fFadeTime;
				if (m_fFadeValue < 0.0f)
				{
					m_fFadeValue = 0.0f;
					m_bStartStoryBook = false;
					TbWorldManager.WorldManager.BookManager.CurPageScrt.m_storyBook = null;
					Destroy(this.gameObject);
				}
				m_storyBookPlane.SetAlpha(m_fFadeValue);
			}

			m_fTime += Time.deltaTime;
		}
	}

	public void StartStory()
	{
		m_bStartStoryBook = true;
		m_bFadeIn = true;
		m_fTime = 0;

		m_currentStoryPage = m_headPage;
		m_currentStoryPage.gameObject.SetActive(true);
		TbWorldManager.WorldManager.UIManager.m_goSkipButton.SetActive(true);
	}

	public void SkipPage()
	{
		if (m_currentStoryPage)
			m_currentStoryPage.SkipPage();
		else if (m_bFinishedStoryBook)
		{
			TbWorldManager.WorldManager.BookManager.SetPageCreated(false);
			DeleteStoryBook();
			TbWorldManager.WorldManager.BookManager.CurPageScrt.End = true;
			TbWorldManager.WorldManager.BookManager.PageEnd = true;
		}
	}

	public void SetNextPage()
	{
		if (m_currentStoryPage.m_nextPage != null)
		{
			m_fTime = 0;
			m_currentStoryPage = m_currentStoryPage.m_nextPage;
			m_currentStoryPage.gameObject.SetActive(true);
		}
		else
		{
			m_currentStoryPage.m_bFadeOut = false;
			m_currentStoryPage = null;
			m_bFinishedStoryBook = true;
			Debug.Log("Finish 2D Story");
		}
	}

	public void ShowStoryBook()
	{
		GameObject goCam = GameObject.FindGameObjectWithTag("2DScene");
		m_storyBookPlane = goCam.transform.FindChild("2DStoryBook").GetComponent<TbUIPlaneMesh>();
		m_vPos = m_storyBookPlane.transform.position;
		m_vScale = m_storyBookPlane.transform.localScale;
		
		m_go2DSceneCam = goCam.transform.FindChild("2DScene Camera").gameObject;
		Camera cam2DScene = m_go2DSceneCam.GetComponent<Camera>();

		Vector3 vCam2DSceneLB = cam2DScene.ViewportToWorldPoint(new Vector3(0.15f, 0.5f, 3.0f));
		Vector3 vCam2DSceneRT = cam2DScene.ViewportToWorldPoint(new Vector3(0.85f, 0.05f, 3.0f));
		
		Color color = Color.white;
		color.a = 0.0f;
		m_storyBookPlane.SetUIPlaneMesh(vCam2DSceneLB, vCam2DSceneRT, color, false);
		m_storyBookPlane.SetSceneImage(m_illustration);
		m_vStorybookSize = m_storyBookPlane.Size();

		this.transform.parent = m_storyBookPlane.transform;
		this.transform.localPosition = new Vector3(m_vPosition.x, m_vPosition.y, 1.0f);
		StartStory();
	}

	public void DeleteStoryBook()
	{
		m_bDeleteStoryBook = true;
		// The fade-out counts from here.
		m_fTime = 0;
		TbWorldManager.WorldManager.UIManager.m_goSkipButton.SetActive(false);
	}
}
