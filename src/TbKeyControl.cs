using UnityEngine;

/// <summary>
/// The key of the title's key prompt, a child of TbTitleManager.m_keyCamera. A tap on the key
/// answers the prompt, so the key needs a collider that the key camera's pointer reaches. The
/// title polls Finish, then hides the key camera and shows the map. The key camera is active only
/// while the prompt is up, so taps before or after it are not taken; showing it again resets
/// Finish.
/// </summary>
public class TbKeyControl : MonoBehaviour
{
	private bool m_bFinish = false;

	public bool Finish
	{
		get { return m_bFinish; }
	}

	void OnEnable()
	{
		m_bFinish = false;
	}

	void OnMouseDown()
	{
		m_bFinish = true;
	}
}
