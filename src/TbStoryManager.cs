using UnityEngine;

/// <summary>
/// Story manager, a child of WorldManager. The world waits for it to report IsInit before it
/// leaves initialisation, so it must be an active child; it becomes ready in its Start.
/// </summary>
public class TbStoryManager : TbBasic
{
	void Start()
	{
		Init();
	}

	public override void Init()
	{
		m_bInitialized = true;
	}
}
