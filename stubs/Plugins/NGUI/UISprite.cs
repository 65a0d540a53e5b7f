// Stand-in for NGUI's UISprite: a widget that names the atlas sprite it shows. It holds the name; nothing is drawn.
using UnityEngine;

public class UISprite : UIWidget
{
	[SerializeField]
	string mSpriteName = "";

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
