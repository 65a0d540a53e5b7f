/// <summary>
/// Page counts for TbGameUIManager.ViewManual(iTotalPage). The tutorial manual has one page, so
/// its page buttons stay at the ends of the range.
/// </summary>
public enum MANUAL_TYPE
{
	MT_TUTORIAL = 1
}
