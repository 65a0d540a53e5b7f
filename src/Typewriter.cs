using UnityEngine;

/// <summary>
/// Types a list of text sections into a label, one character at a time. Each section is appended
/// to what is already written, with no separator, so sections carry their own spaces and line
/// breaks ({"T", "E", "S", "T"} writes "TEST"). After a section it either goes straight on to the
/// next, or, while waiting for external input, stops until PlayASection.
/// </summary>
public class Typewriter : MonoBehaviour
{
	public UILabel m_label;
	public float m_fCharactersPerSecond = 20.0f;

	private string[] m_strSections = new string[0];
	private string m_strWritten = string.Empty;
	private int m_iCounter = 0;
	private int m_iTypedLength = 0;
	private float m_fTime = 0.0f;
	private bool m_bTyping = false;
	private bool m_bWaitForExternalInput = false;

	/// <summary>
	/// Index of the section being typed; once it is written, the index of the next one. Equals the
	/// section count when everything is written.
	/// </summary>
	public int Counter
	{
		get { return m_iCounter; }
	}

	public bool WaitForExternalInput
	{
		get { return m_bWaitForExternalInput; }
		set { m_bWaitForExternalInput = value; }
	}

	/// <summary>
	/// Clears the label and keeps the sections to type; nothing is typed until PlayASection.
	/// </summary>
	public void SetSections(string[] strSections)
	{
		m_strSections = strSections != null ? strSections : new string[0];
		m_strWritten = string.Empty;
		m_iCounter = 0;
		m_iTypedLength = 0;
		m_fTime = 0.0f;
		m_bTyping = false;
		ShowText(string.Empty);
	}

	/// <summary>
	/// Starts typing the next section. Ignored while one is being typed or when all are written.
	/// </summary>
	public void PlayASection()
	{
		if (m_bTyping || m_iCounter >= m_strSections.Length)
			return;

		m_iTypedLength = 0;
		m_fTime = 0.0f;
		m_bTyping = true;
	}

	void Update()
	{
		if (!m_bTyping)
			return;

		string strSection = m_strSections[m_iCounter] != null ? m_strSections[m_iCounter] : string.Empty;
		m_fTime += Time.deltaTime;
		m_iTypedLength = Mathf.Min(strSection.Length, (int)(m_fTime * m_fCharactersPerSecond));
		ShowText(m_strWritten + strSection.Substring(0, m_iTypedLength));

		if (m_iTypedLength >= strSection.Length)
		{
			m_strWritten += strSection;
			m_bTyping = false;
			++m_iCounter;

			if (!m_bWaitForExternalInput)
				PlayASection();
		}
	}

	private void ShowText(string strText)
	{
		if (m_label == null)
			m_label = GetComponent<UILabel>();
		if (m_label != null)
			m_label.text = strText;
	}
}
