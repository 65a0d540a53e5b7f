/*
 * Makes a character blink by swapping its face material's main texture. Start keeps the material
 * and original texture of the first skinned mesh child whose name contains "Face" or "Head".
 * Update does the timed swaps only while a blink texture is set and pausing is off.
 */
using UnityEngine;

public class TbBlinkEyes : MonoBehaviour
{
	public Texture2D m_blinkTexture;
	Texture2D m_faceTexture;
	Material m_faceMat;

	float m_fTime = 0.0f;
	bool m_bBlink = false;

	bool m_bPause = false;

	void Start ()
	{
		SkinnedMeshRenderer[] renderers = GetComponentsInChildren<SkinnedMeshRenderer> ();

		GameObject parentGameobject = null;
		foreach (SkinnedMeshRenderer child in renderers) {

			if (child.name.Contains ("Face") || child.name.Contains ("Head")) {
				parentGameobject = child.gameObject;
				break;
			}
		}
		m_faceMat = parentGameobject.GetComponent<SkinnedMeshRenderer> ().material;
		m_faceTexture = (Texture2D)m_faceMat.mainTexture;
	}

	void Update ()
	{
		if (m_blinkTexture && !m_bPause) {
			if (m_bBlink) {
				// Eyes stay closed for about 0.1 s before the original texture returns.
				if (m_fTime > 0.1f) {
					m_faceMat.mainTexture = m_faceTexture;
					m_bBlink = false;
				}
			} else {
				// Every 1.8 s, Random.Range(0, 3) yields 0, 1 or 2, so one time in three the eyes
				// stay open and the timer simply restarts.
				if (m_fTime > 1.8f) {
					if (Random.Range (0, 3) == 1) {
						m_faceMat.mainTexture = m_faceTexture;
					} else {
						m_bBlink = true;
						m_faceMat.mainTexture = m_blinkTexture;
					}
					m_fTime = 0.0f; 

					return;
				}
			}
		
			m_fTime += Time.deltaTime;
		}
	}

	public void SetPause (bool bPause)
	{
		m_bPause = bPause;
	}
}
