/*
 * Reports this camera's motion to the timeline manager once Init has supplied a starting position:
 * CamMove on each frame the position changes, then a single CamReleased once the position holds
 * still and the camera's velocity reads zero.
 */
using UnityEngine;

public class TbCameraEvent : MonoBehaviour {

	Camera m_cam;
	Vector3 m_vPrevPos;
	bool m_bFinishedInterpolation;
	bool m_bInitialized;

	// Use this for initialization
	void Start () {
		m_cam = GetComponent<Camera>();
		m_bFinishedInterpolation = true;
		m_bInitialized = false;
	}

	public void Init(Vector3 vPos)
	{
		m_vPrevPos = vPos;
		m_bInitialized = true;
	}

	void Update () {
		if(m_bInitialized)
		{
			if(transform.position != m_vPrevPos)
			{
				TbWorldManager.WorldManager.TimelineManager.CamMove(this.gameObject);
				if(m_bFinishedInterpolation)
					m_bFinishedInterpolation = false;
				m_vPrevPos = transform.position;
			}
			else
			{
				if(!m_bFinishedInterpolation)
				{
					// Release fires once per movement, because the flag set here is cleared again
					// only by the next position change.
					if(m_cam.velocity == Vector3.zero)
					{
						TbWorldManager.WorldManager.TimelineManager.CamReleased(this.gameObject);
						m_bFinishedInterpolation = true;
					}
				}
			}
		}
	}
}
