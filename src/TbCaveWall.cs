/*
 * When a Player-tagged collider enters this wall's trigger, it reports a non-enemy hit to the
 * current page's cave game.
 */
using UnityEngine;

public class TbCaveWall : TbBasic
{
	//==========≫ Functions ≪==========//
	void Start()
	{
		Init();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "Player")
		{
			TbCaveGame caveGame = (TbCaveGame)TbWorldManager.WorldManager.BookManager.CurPageScrt.m_currentEvent;
			caveGame.PlayerHit(false);
		}
	}

	// 초기화
	override public void Init()
	{
		m_bInitialized = true;
	}
}
