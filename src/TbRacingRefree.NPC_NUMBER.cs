public partial class TbRacingRefree
{
	/// <summary>
	/// Slots of m_NPCAngleFromStartPositionArray (five entries). The player must be slot 0, which
	/// GetRankOfAlice skips when it counts the racers ahead.
	/// </summary>
	public enum NPC_NUMBER
	{
		PLAYER = 0,
		NPC1,
		NPC2,
		NPC3,
		NPC4
	}
}
