using UnityEngine;

public class TbChefObjDestroyer : MonoBehaviour 
{
	private const float DEFAULT_DESTROY_TIME = 3f;
	private float m_fTime;

	// Update is called once per frame
	void Update () 
	{
		// Destroys its object once more than 3 seconds of frame time have passed since its first
		// Update.
		if(m_fTime > DEFAULT_DESTROY_TIME)
		{
			Destroy(gameObject);
		}
		else
		{
			m_fTime += Time.deltaTime;
		}
	}
}
