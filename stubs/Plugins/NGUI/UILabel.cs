// Stand-in for NGUI's UILabel: a widget that shows a text. It holds the text; nothing is drawn.
using UnityEngine;

public class UILabel : UIWidget
{
	[SerializeField]
	string mText = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}
}
