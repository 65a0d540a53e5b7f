using Xunit;

public class MotionInfoTests
{
	[Fact]
	public void SectionTimesFollowTheMotionType()
	{
		// Travelling motions take half a unit per path point over their speed; run is faster than walk.
		TbSectionData walk = new TbSectionData((int)TbMotionInfo.MotionIndex.WALK, 0, 20);
		TbSectionData run = new TbSectionData((int)TbMotionInfo.MotionIndex.RUN, 0, 20);
		Assert.Equal(10f, TbMotionInfo.GetSectionTime(walk, null), 3);
		Assert.True(TbMotionInfo.GetSectionTime(run, null) < 10f);

		// An in-place motion lasts its recorded seconds, whatever its path range.
		TbSectionData dance = new TbSectionData((int)TbMotionInfo.MotionIndex.DANCE, 3, 3);
		dance.Appendix = 2.5f;
		Assert.Equal((int)TbMotionInfo.MotionType.SPOT, TbMotionInfo.GetMotionType(dance.Motion, dance.GestureEnd));
		Assert.Equal(2.5f, TbMotionInfo.GetSectionTime(dance, null), 3);
	}
}
