/*
 * Flies a thrown object from its launch point toward a spot near the cave game's player, moving it
 * by linear interpolation each frame until its flying time runs out. Init binds the player and the
 * game. LaunchObject may be called before Init, because its coroutine waits for Init to finish.
 * HitObject can deflect the object near the end of its flight. After that, physics moves it and
 * touching the player does nothing.
 */
using UnityEngine;
using System.Collections;

public class TbCaveMoveObject : MonoBehaviour 
{
	//==========≫ Variables ≪==========//
	private GameObject m_goPlayer;
	private TbCaveGame m_caveGameScrt;		// = go

	public bool m_bEnemy;					// = false

	// trajectory variable
	bool m_bStart = false;
	Vector3 m_vStartPoint;
	Vector3 m_vDestPoint;

	private Transform m_dest;
	private float m_fTime = 0f;
	private float m_fFlyingTime = 0f;

	// initial deffence = false
	private bool m_bDeffence = false;
	private float m_fDeffenceTime = 0f;

	private bool m_bInit = false;

	//==========≫ Functions ≪==========//
	public void Init()
	{
		// The as cast gives null when the current page event is not a TbCaveGame.
		m_caveGameScrt = TbWorldManager.WorldManager.BookManager.CurPageScrt.m_currentEvent as TbCaveGame;
		m_goPlayer = m_caveGameScrt.Player;
		m_dest = m_goPlayer.transform;
		m_fDeffenceTime = -1f;
		m_bInit = true;
	}

	void Update()
	{
		if(m_bStart)
		{
			TbTestText.SetText("flying time: " + m_fTime, 8);

			if(m_fDeffenceTime > 0.01f)
			{
				m_fDeffenceTime -= Time.deltaTime;
			}

			//정해진 시간보다 길면 사라짐
			if (m_fTime > m_fFlyingTime)
			{
				this.Kill(true);
				return;
			}
			else
			{
				// Interpolate Movement
				if (!m_bDeffence)
				{
					// The time-out check above runs first, so the rate never goes past 1. At 3 of
					// 6 seconds the object is halfway.
					float fLerpRate = m_fTime / m_fFlyingTime;
					transform.position = Vector3.Lerp(m_vStartPoint, m_vDestPoint, fLerpRate);
				}
			}
			m_fTime += Time.deltaTime;
		}
	}

	public void LaunchObject(Vector3 startPos, float fFlyingTime = 3f)
	{
		m_fTime = 0;
		// The duration is doubled, so the default of 3 gives 6 seconds of flight.
		m_fFlyingTime = fFlyingTime * 2f;
		m_vStartPoint = startPos;

		StartCoroutine(LaunchObject());
	}

	IEnumerator LaunchObject()
	{
		while(!m_bInit)
		{
			yield return new WaitForSeconds(0.1f);
		}

		float fRandRange = 0.3f;
		float fRandX = Random.Range(-fRandRange, fRandRange);
		float fRandZ = Random.Range(-fRandRange, fRandRange);
		m_vDestPoint = m_dest.transform.position;
		m_vDestPoint.x += fRandX;
		m_vDestPoint.z += fRandZ;
		// Adding |y| doubles a positive height and zeroes a negative one: y 1.2 becomes 2.4, and y
		// -0.5 becomes 0.
		m_vDestPoint.y += Mathf.Abs(m_vDestPoint.y);


		rigidbody.AddTorque(Random.Range(-20f, 20f), Random.Range(-20f, 20f), Random.Range(-20f, 20f));

		m_bStart = true;
	}

	public void HitObject()
	{
		TbTestText.SetText("hit time: " + m_fTime, 9);

		Debug.Log("hit");

		if (m_fDeffenceTime < 0.01f)
		{
			// With a 6 second flight, only hits while m_fTime is between 5.3 and 6 deflect. Every
			// call, even one that misses, restarts the 0.5 second cooldown below.
			if (m_fTime < m_fFlyingTime && m_fTime > m_fFlyingTime - 0.7f)
			{
				m_bDeffence = true;
				rigidbody.AddForce(new Vector3(Random.Range(-20f, 20f) * 50f , 5f, Random.Range(-20f, 20f) * 10f));
				rigidbody.AddForce(new Vector3(100f, 0f, 0f));
				Debug.Log("hit object");
			}
		}
		

		m_fDeffenceTime = 0.5f;
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.gameObject == m_goPlayer)
		{
			if (!m_bDeffence)
			{
				m_caveGameScrt.PlayerHit(m_bEnemy);
				this.Kill();
			}
		}
	}

	private void Kill(bool bFade = false)
	{
		m_bStart = false;
		m_caveGameScrt.m_curBookScrt = null;
		Destroy(this.gameObject);
	}
}
