/// <summary>
/// First notice index for TbGameUIManager.ViewNotice(start, end), into the tutorial holder's
/// m_strNoticeArray. ViewNotice shows start..end inclusive, so each value is at most the
/// NOTICE_OBJECT it is paired with.
/// </summary>
public enum NOTICE_TYPE
{
	NT_NONE = 0,
	NT_RESULT = 1
}
