using UnityEngine;

/// <summary>
/// The story (manual) board that TbUIManager instantiates from m_goStoryPanelPrefab. Its
/// Typewriter, on the panel or a child, writes the board's text; m_goButton is its OK button,
/// whose UIButtonMessage the UI manager points at the page's handler.
/// </summary>
public class TbStoryPanel : MonoBehaviour
{
	public GameObject m_goButton;

	private Typewriter m_typewriter;

	private Typewriter Writer
	{
		get
		{
			if (m_typewriter == null)
				m_typewriter = GetComponentInChildren<Typewriter>();
			return m_typewriter;
		}
	}

	/// <summary>
	/// Fits the board to the screen and starts writing the sections. The prefab is laid out in
	/// pixels of the 1280 x 800 base screen, so it is scaled by the screen size over that base.
	/// </summary>
	public void Ready(int iScreenWidth, int iScreenHeight, string[] strSections)
	{
		transform.localScale = new Vector3(iScreenWidth / TbUIManager.ms_baseScreenSize.x,
			iScreenHeight / TbUIManager.ms_baseScreenSize.y, 1.0f);

		if (Writer != null)
		{
			Writer.SetSections(strSections);
			Writer.PlayASection();
		}
	}

	/// <summary>
	/// Writes the next section, for a board that waits between sections.
	/// </summary>
	public void PlayASection()
	{
		if (Writer != null)
			Writer.PlayASection();
	}

	/// <summary>
	/// True stops after each section until PlayASection; false writes the sections straight
	/// through, and resumes at once if the board was waiting.
	/// </summary>
	public void SetWaitForExternalInputBetweenSections(bool bWait)
	{
		if (Writer == null)
			return;

		Writer.WaitForExternalInput = bWait;
		if (!bWait)
			Writer.PlayASection();
	}
}
