using UnityEngine;

public class TbStory : MonoBehaviour
{
	public bool m_bStartStory;

	/* Character */
	// 0 : Narrator
	public int m_iCharacter;

	public AudioClip m_audioClip;
	public string m_strText;
	public float m_fDelayToPlay;
	public float m_fDuration;

	public TbStory m_next;
}

public class TbStoryPage : MonoBehaviour
{
	public TbStoryBook m_storyBook;
	public TbStoryPage m_nextPage;

	public TbStory m_headStory;
	public TbStory m_currentStory;

	public TextMesh m_textMesh;
	Color m_textColor;

	public bool m_bStartPage;

	public float m_fTotalPlayTime;
	public float m_fGlobalTime;
	public float m_fTime;

	public float m_fDelayToPlay;
	[HideInInspector]
	public float m_fCurrentStoryTime;

	bool m_bTrim;
	bool m_bFadeIn;
	public bool m_bFadeOut;

	float m_fFadeValue;
	float m_fFadeTime = 0.3f;
	bool m_bSkipped = false;

	void Update()
	{
		if (m_bStartPage)
		{
			if (m_bFadeIn)
			{
				m_fFadeValue = m_fTime / m_fFadeTime;

				if (m_fFadeValue > 1.0f)
				{
					m_bFadeIn = false;
					m_fFadeValue = 1.0f;
				}
				
				m_textColor.a = m_fFadeValue;
				m_textMesh.color = m_textColor;
			}

			if (m_bSkipped || m_fTime > m_fCurrentStoryTime)
			{
				if (m_currentStory.m_next != null) 
					SetNextStory();
				else 
				{
					PageEnd();
					return;
				}
			}

			if (m_currentStory.m_bStartStory == false)
			{
				if (m_fTime > m_currentStory.m_fDelayToPlay)
					PlayStory();
			}

			m_fTime += Time.deltaTime;
			m_fGlobalTime += Time.deltaTime;
		}

		if (m_bFadeOut)
		{
			m_fFadeValue = m_fTime / m_fFadeTime;
			if (m_fFadeValue > 1.0f)
			{
				m_bFadeOut = false;
				this.gameObject.SetActive(false);
			}
			else
			{
				m_textColor.a = 1.0f - m_fFadeValue;
				m_textMesh.color = m_textColor;
				m_fTime += Time.deltaTime;
			}
		}
	}

	public void StartPage()
	{
		m_bStartPage = true;

		m_fTime = 0;
		m_fGlobalTime = 0;

		m_bFadeIn = true;
		m_bFadeOut = false;
		m_textColor = new Color(0.196f, 0.196f, 0.196f, 0.0f);

		m_currentStory = m_headStory;
		if (m_currentStory.m_audioClip != null)
			m_fCurrentStoryTime = m_currentStory.m_audioClip.length + m_currentStory.m_fDelayToPlay;
		else
			m_fCurrentStoryTime = m_currentStory.m_fDuration + m_currentStory.m_fDelayToPlay;

		PrintText();
	}

	public void PlayStory()
	{
		if (m_currentStory != null)
		{
			m_currentStory.gameObject.SetActive(true);
			m_currentStory.m_bStartStory = true;

			if (m_currentStory.m_audioClip != null)
				TbWorldManager.WorldManager.SoundManager.Play(m_currentStory.m_audioClip, false);
		}
	}

	private void SetNextStory()
	{
		m_fTime = 0;
		m_currentStory.m_bStartStory = false;
		m_currentStory.gameObject.SetActive(false);

		m_currentStory = m_currentStory.m_next;
		if (m_currentStory.m_audioClip != null)
			m_fCurrentStoryTime = m_currentStory.m_audioClip.length + m_currentStory.m_fDelayToPlay;
		else
			m_fCurrentStoryTime = m_currentStory.m_fDuration + m_currentStory.m_fDelayToPlay;
	}

	private void PageEnd()
	{
		m_bStartPage = false;
		m_bSkipped = false;
		m_bFadeOut = true;
		m_fTime = 0;
		
		m_currentStory.m_bStartStory = false;
		m_currentStory.gameObject.SetActive(false);

		m_storyBook.SetNextPage();
	}

	public void PrintText()
	{
		TbStory tmpStory = m_headStory;
		string strFinal = null;
		while (tmpStory != null)
		{
			if (tmpStory.m_strText != string.Empty)
			{
				if (m_bTrim == false)
					TrimText(ref tmpStory.m_strText, 33);

				if (tmpStory.m_iCharacter == 0)
				{
					if (tmpStory == m_headStory)
						strFinal = tmpStory.m_strText + "\n\n";
					else
						strFinal += "\n" + tmpStory.m_strText + "\n\n";
				}
				else
					strFinal += "\"" + tmpStory.m_strText + "\"" + "\n";
			}

			tmpStory = tmpStory.m_next;
		}

		m_textMesh.color = m_textColor;
		m_textMesh.characterSize = 0.04f;
		m_textMesh.fontSize = 20;
		m_textMesh.lineSpacing = 0.8f;
		m_textMesh.text = strFinal;

		m_bTrim = true;
	}
	
	private void TrimText(ref string strScript, int iCharPerLine)
	{
		int i = 0, iCount = 0;
		bool bBlankFound = false;

		string strOrigin = strScript;
		string strTmp = string.Empty;
		string strChar = string.Empty;

		while (i < strOrigin.Length)
		{
			strTmp += (strChar = strOrigin[i++] + string.Empty);

			++iCount;

			strChar = strChar == " " && bBlankFound ? "\n" : string.Empty;

			if (strChar == "\n")
				bBlankFound = (iCount = 0) != 0;

			strTmp += strChar;

			bBlankFound = iCount >= iCharPerLine - 1 || bBlankFound;
		}

		strScript = strTmp;
	}

	public void SkipPage()
	{
		if (m_bStartPage && !m_bSkipped)
		{
			if (m_currentStory.m_bStartStory)
			{
				m_bSkipped = true;

				m_currentStory.m_bStartStory = false;
				m_currentStory.gameObject.SetActive(false);

				if (m_currentStory.m_audioClip != null)
					TbWorldManager.WorldManager.SoundManager.FadeOut(m_currentStory.m_audioClip);

				while (m_currentStory.m_next != null)
				{
					m_currentStory = m_currentStory.m_next;
					m_currentStory.m_bStartStory = false;
					m_currentStory.gameObject.SetActive(false);
				}
			}
		}
	}
}
