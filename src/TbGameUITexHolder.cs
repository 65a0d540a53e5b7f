/*
 * Groups UI textures, notice strings with their display times, and two time intervals into one
 * serializable holder with no logic of its own.
 */
using UnityEngine;


[System.Serializable]
public class TbGameUITexHolder
{
	public bool m_bAlreadyPlayed;
	public Texture m_background;
	public Texture m_manualBackground;
	public Texture[] m_descriptionArry;
	/// <summary>
	/// Page buttons start with four slots, start buttons with two.
	/// </summary>
	public Texture[] m_pageBtnArry = new Texture[4];
	public Texture[] m_startBtnArry = new Texture[2];
	public Texture[] m_pageNumberArry;
	public Texture m_noticeBackground;
	public string[] m_strNoticeArray;
	public float[] m_fNoticeDisplayTimeArray;
	public Texture m_success;
	public Texture m_fail;
	public float m_fCountTimeInterval;
	public float m_fReadyTimeInterval;
}
