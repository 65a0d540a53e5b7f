/// <summary>
/// Last notice index for TbGameUIManager.ViewNotice(start, end) in the tutorial: notice 0 asks
/// for the path to be drawn, notice 1 introduces the stepping stones.
/// </summary>
public enum NOTICE_OBJECT
{
	NO_DRAW0 = 0,
	NO_DRAW1 = 1
}
