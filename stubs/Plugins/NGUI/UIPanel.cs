// Stand-in for NGUI's UIPanel: the panel that draws the widgets under it. It holds its alpha (0..1); nothing is drawn.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;

	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}
}
