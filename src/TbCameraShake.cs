/*
 * Shakes the object's transform for a limited time. Shake records the current pose and starts the
 * effect. Each Update then jitters position and rotation around that pose with a shrinking
 * intensity, and puts the recorded pose back when the time runs out or the intensity reaches zero.
 */
using UnityEngine;

public class TbCameraShake : MonoBehaviour
{
	public float m_fShakeDecay;
	public float m_fShakeIntensity;

	private Vector3 m_vOriginPosition;
	private Quaternion m_qOriginRotation;

	private Vector3 m_vPosition;
	private Quaternion m_qRotation;

	private float m_fShakeTime;
	private float m_fTime;

	private bool m_bEnable;

	public bool IsShaking
	{
		get { return m_bEnable; }
	}
	
	void Update()
	{
		if (m_bEnable)
		{
			if (m_fShakeIntensity > 0 && m_fShakeTime > m_fTime)
			{
				transform.position = m_vOriginPosition + Random.insideUnitSphere * m_fShakeIntensity;
				transform.rotation = new Quaternion(
						m_qOriginRotation.x + Random.Range(-m_fShakeIntensity, m_fShakeIntensity) * .2f,
						m_qOriginRotation.y + Random.Range(-m_fShakeIntensity, m_fShakeIntensity) * .2f,
						m_qOriginRotation.z + Random.Range(-m_fShakeIntensity, m_fShakeIntensity) * .2f,
						m_qOriginRotation.w + Random.Range(-m_fShakeIntensity, m_fShakeIntensity) * .2f);
				// Decay is applied per frame, not per second. With the defaults 0.2 and 0.001,
				// intensity reaches zero after 200 frames, so at 60 fps the 0.5 s limit (about 30
				// frames) ends the shake first.
				m_fShakeIntensity -= m_fShakeDecay;
			}
			else
			{
				m_bEnable = false;
				transform.position = m_vPosition;
				transform.rotation = m_qRotation;
			}

			m_fTime += Time.deltaTime;
		}
	}

	public void Shake(float fTime = 0.5f, float fIntensity = 0.2f)
	{
		m_vPosition = m_vOriginPosition = transform.position;
		m_qRotation = m_qOriginRotation = transform.rotation;
		m_fShakeIntensity = fIntensity;
		m_fShakeDecay = 0.001f;
		m_fShakeTime = fTime;
		m_fTime = 0.0f;
		m_bEnable = true;
	}
}
