/// <summary>
/// Special codes a TbSectionData.Motion may hold instead of a TbMotionInfo.MotionIndex: a section
/// that only marks a strip mesh, and a reset marker. They sit above the motion indices (0-11).
/// </summary>
public enum TBSECTION_MOTION
{
	TSM_MESH = 12,
	TSM_RESET = 13
}
