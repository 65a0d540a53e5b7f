using UnityEngine;

/// <summary>
/// Tempo of the rhythm notes. TbNoteBehaviour flies each note to its target in one sixteenth
/// note, so m_fSixteenth must stay above 0. The default is a sixteenth at 120 beats per minute:
/// 60 / 120 / 4 = 0.125 s.
/// </summary>
public class TbRhythmManager : MonoBehaviour
{
	public float m_fSixteenth = 0.125f;
}
