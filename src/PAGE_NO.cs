/// <summary>
/// Named slots of TbBookManager.m_pageBGMLIst. The chef game plays MOVE_4 when it starts; it is
/// slot 4, the game music the croquet game also starts by its literal index.
/// </summary>
public enum PAGE_NO
{
	MOVE_4 = 4
}
