/*
 * Per-source playback window and pause flag read and written by TbSoundManager.
 */
using UnityEngine;

public class TbSound : MonoBehaviour {

    public float m_fStartTime;
    public float m_fEndTime;
    public bool m_bPause;
}
