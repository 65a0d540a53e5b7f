/// <summary>
/// Game numbers for TbGameUIManager.CurrentGameNo, the index into its m_uiTexHolder. The other
/// games use page - 1 (caucus 3, chef 5, Cheshire 6, croquet 7), so the page-1 tutorial is 0.
/// </summary>
public enum SCORE_TYPE
{
	ST_TUTORIAL = 0
}
