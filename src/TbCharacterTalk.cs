using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public class TbCharacterTalk : MonoBehaviour
{
	[SerializeField]
	private Texture m_characterTexture;
    public string[] m_strMessage;

	private bool m_bStartTalk = false; //돌입단계
    public bool m_bTalking = false;  //처리 단계
    private bool m_bFinished = false; //완료 단계
    public bool m_bTalkeContinue = false;  

	//문장 출력
	public GameObject m_goCaption;
	private TextMesh m_textMesh;
	private GameObject m_viewCharacter;
	//문장 분할시 추가 되는 딜레이 타임
	public float m_fDelayBetweenTextSections;
	//각 컴포넌트에 존재하는 string 을 스크롤 재생 가능 하도록... 

	private List<string> m_linesList;
	private int m_iCnt = 0; //문자 개요
	
	private string m_strTrimScript;
	int m_iNewlineCnt;

	//텍스트 애니메이트 출력 처리
	public bool m_bDeletePreviousText = true;
	public bool m_bAnimated = true;
	public float m_fCharactersPerSecond = 20f;
	public int m_iTextWidth = 60;
	
	private string m_strAnimatedString = string.Empty; //각 언어별로, 문장 한글자별로 각캐릭터에 존재하는 string 을 스크롤 재생 가능 하도록...

	float m_fStartTime; //페이드인 아웃 효과를 위해...
	float m_fFadingTime = 0.6f; //페이드인 아웃 효과를 위해...

	public bool IsTalking {
		get { return m_bTalking; }
	}

	public bool TalkContinue {
		get { return m_bTalkeContinue; }
		set { m_bTalkeContinue = value; }
	}

	public int Counter {
		get { return m_iCnt; }
	}

	// Use this for initialization
	void Start ()
	{
		m_goCaption = TbUIManager.UIManager.m_goCaptionRoot;
		m_textMesh = m_goCaption.GetComponent<TbUIMesh> ().m_textMesh;

		m_viewCharacter = m_goCaption.GetComponent<TbUIMesh> ().m_characterPanel;

		m_bTalking = false;
		m_bFinished = false;
		m_bStartTalk = false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (m_bTalking) {
			// Fade-in: alpha is elapsed time over 0.6 s, so 0.3 s gives 0.5. The timer runs every
			// frame and is reset by StartTalk2.
			float fAlpha = m_fStartTime / m_fFadingTime;
			Color textColor = m_textMesh.color;
			textColor.a = fAlpha;
			m_textMesh.color = textColor;
		}
		m_fStartTime += Time.deltaTime;
	}

	public void SetMessage (List<string> message)
	{
		m_strMessage = message.ToArray ();
	}

	//완료 후 StartTalk... 완료 이벤트를 추가..
	void OnFinishedTween (UITweener tween)
	{
		// Shows the prepared text when a talk is starting or continuing; otherwise hides the
		// caption.
		if (m_bStartTalk) {
			Debug.Log ("Start Talking");
			StartTalk2 ();
		} else if (m_bTalkeContinue) { 
			Debug.Log ("Invoke Start Coroutine Here");
			StartTalk2 ();
		} else {
			m_goCaption.SetActive (false);
		}
	}

	void PrintTalkMessage ()
	{
		if (m_bStartTalk) {
			Debug.Log ("Start Talking");
			StartTalk2 ();
		} else if (m_bTalkeContinue) { 
			Debug.Log ("Invoke Start Coroutine Here");
			StartTalk2 ();
		} else {
			m_goCaption.SetActive (false);
		}
	}

	/// <summary>
	/// The whole text is set at alpha 0, and Update fades it in.
	/// </summary>
	void StartTalk2 ()
	{
		m_textMesh.text = m_strTrimScript;
		Color textColor = m_textMesh.color;
		textColor.a = 0;
		m_textMesh.color = textColor;

		m_bTalking = true;
		m_fStartTime = 0;
	}

	/// <summary>
	/// Messages are joined with single spaces. Line width depends on the portrait and the language:
	/// 40 or 23 with a portrait, 56 or 35 without.
	/// </summary>
	public void StartTalk () //각각의 스크립트 한문장 단위로 정리가 필요함...
	{
		m_bStartTalk = true;	
		m_goCaption.SetActive (true);

		/// <summary>
		/// 문장이 1줄을 넘어갈 경우 2줄로 처리를 하도록 합니다.
		/// </summary>
		string strTitle = string.Empty;
		for (int i = 0, length = m_strMessage.Length; i < length; i++) {
			strTitle += m_strMessage [i];
			if (i + 1 < length)
				strTitle += " ";
		}

		//캡션 이미지 관련작업.
		
		if( m_characterTexture != null) //이미지가 있으면
		{
			if (!TbResourceManager.ResourceManager.m_bIsKorean) {
				m_strTrimScript = TrimText (strTitle, 40, out m_iNewlineCnt); //40 ->한문장 내의 단어수.
			} else {
				m_strTrimScript = TrimText (strTitle, 23, out m_iNewlineCnt); //한글 tnr 폰트 때문에 23으로 변경.
			}
			
			if (!m_viewCharacter.activeInHierarchy) {
				m_viewCharacter.SetActive (true);	
			}
			
			
			m_viewCharacter.GetComponent<TbUIPlaneMesh>().SetSceneImage(m_characterTexture);
			m_goCaption.GetComponent<TbUIMesh> ().SetTextPosition(false);
		}
		else
		{
			if (!TbResourceManager.ResourceManager.m_bIsKorean) {
				m_strTrimScript = TrimText (strTitle, 56, out m_iNewlineCnt); //56 ->한문장 내의 단어수.
			} else {
				m_strTrimScript = TrimText (strTitle, 35, out m_iNewlineCnt);
			}
			
			if (m_viewCharacter.activeInHierarchy) {
				m_viewCharacter.SetActive (false);	
			}
			
			m_goCaption.GetComponent<TbUIMesh> ().SetTextPosition(true);
		}
		
		PrintTalkMessage ();
	}

	/// <summary>
	//정지... 
	/// </summary>
	public void StopTalk ()
	{
		// When TalkContinue is set, the caption stays active so the next talk can reuse it.
		m_strAnimatedString = string.Empty;
		m_textMesh.text = string.Empty;
		m_bTalking = false;
		m_bStartTalk = false;
		if (!m_bTalkeContinue && m_goCaption.activeInHierarchy) {
			m_goCaption.SetActive (false);	
		}
	}

	//글씨 각 문장별 처리 
	IEnumerator TalkMessage ()
	{
		// 진입전 초기화
		m_iCnt = 0;
		// Reveal starts at 1 + newline count + 1 characters; with 2 newlines, 4 characters. It
		// then adds one character every 1/m_fCharactersPerSecond s, which is 0.05 s at 20.
		m_strAnimatedString = string.Empty;

		if (m_strTrimScript == null || m_strTrimScript.Length == 0) {
			yield return null;
		}
		int iAnimatedIndexBefore = m_strAnimatedString.Length + 1;
		m_strAnimatedString += " " + m_strTrimScript;
		m_strAnimatedString += "\n";


		int iNewLineCnt = m_iNewlineCnt;
		string formattedText = m_strTrimScript;
		if (m_bAnimated) {
			m_bTalking = true;
			int iCurrentLength = (iAnimatedIndexBefore) + iNewLineCnt + 1;
			while (m_bTalking && iCurrentLength <= formattedText.Length) {
				m_textMesh.text = formattedText.Substring (0, iCurrentLength); 
				yield return new WaitForSeconds (1f / m_fCharactersPerSecond); //잠시 쉰다...
				iCurrentLength++;
			}
		}

		m_bFinished = true;
	}

	//글씨 분할 알고리즘
	private string FormatText (string text, out int newLineCnt)
	{
		// Lines are at most m_iTextWidth long and break after the last space. A word longer than
		// the width is cut at the width, and the last line is taken whole. newLineCnt counts
		// lines, one more than the breaks returned. Text must be non-empty for the final Remove.
		int iIndex = 0;

		m_bFinished = false;
		m_linesList = new List<string> ();
		bool bLastLine = false;
		while (iIndex < text.Length) {
			int iMaximumLength = m_iTextWidth;
			if (iIndex + iMaximumLength > text.Length) {
				iMaximumLength = text.Length - iIndex;
				bLastLine = true;
			}

			int iCurrentLength = iMaximumLength;
			for (; iCurrentLength > 0 && (!bLastLine && text [iIndex + iCurrentLength - 1] != ' '); iCurrentLength--) {
			}
			if (iCurrentLength == 0) {
				iCurrentLength = iMaximumLength;
			}

			//Stores the line.
			m_linesList.Add (text.Substring (iIndex, iCurrentLength));

			iIndex += iCurrentLength;
		}

		// Creates result text.
		newLineCnt = 0;
		StringBuilder sb = new StringBuilder ();
		foreach (string line in m_linesList) {
			sb.Append (line);
			sb.Append ("\n");
			newLineCnt++;
		}
		//Shortens the text once to take away the last new line.
		return sb.Remove (sb.Length - 1, 1).ToString ();
	}

	/// <summary>
	/// Wraps at the first space once a line holds iCharPerLine - 1 characters, so words are never
	/// split and lines can run longer. The space stays before the "\n". Width 5 turns "abcd efg hi"
	/// into "abcd \nefg hi", with 1 newline.
	/// </summary>
	private string TrimText (string strMessage, int iCharPerLine, out int iNewlineCnt)
	{
		int iIndex = 0;
		int iLineCnt = 0;

		bool bFirst = false;
		iNewlineCnt = 0;

		string strScript = string.Empty;
		string strChar = string.Empty;

		while (iIndex < strMessage.Length) {
			strScript += (strChar = strMessage [iIndex++] + string.Empty); 
			iLineCnt++;

			strChar = (strChar == " " && bFirst) ? "\n" : string.Empty; //line 단계 처리 코드...

			if (strChar == "\n") {
				iNewlineCnt++;
				// Resets the line count to 0 and clears bFirst in one statement.
				bFirst = (iLineCnt = 0) != 0;
			}
			strScript += strChar;
			bFirst = iLineCnt >= iCharPerLine - 1 ? true : bFirst;
		}
		return strScript;
	}
}
