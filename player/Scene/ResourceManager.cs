// TbResourceManager: the level's language and lite flags, the fonts (Resources/TbFont), the page, caption,
// illustration-button and game-gizmo textures (m_texGameGizmos densely 0..34, see src/Const.cs), and the 25
// character slots that TbBookManager.ConnectAssetBundle fills from the downloaded bundles.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private TbResourceManager m_resources;

		private static List<T> Textures<T>(string prefix, int count) where T : Texture
		{
			List<T> list = new List<T>();
			for (int i = 0; i < count; i++) list.Add((T)(Texture)Tex(prefix + i));
			return list;
		}

		private void BuildResources()
		{
			m_resources = Root("ResourceManager", typeof(TbResourceManager)).GetComponent<TbResourceManager>();
			m_resources.m_bIsKorean = Options.IsKorean;
			m_resources.m_bIsLiteVersion = Options.IsLite;
			m_resources.m_goPrefabCharacterList = new List<GameObject>(new GameObject[25]);
			m_resources.m_pageTexture = Textures<Texture2D>("page_", 11);
			// Index 0 is the Korean font, 1 the other one (TbResourceManager.GetFont).
			m_resources.m_fontList = new List<Font> { UnityEngine.Resources.Load<Font>("TbFont/NANOOMMYUNGJOBold"), UnityEngine.Resources.Load<Font>("TbFont/CharisSILI") };
			m_resources.m_texCaptionList = new List<Texture> { Tex("caption_narrator"), Tex("caption_bubble") };
			m_resources.m_tex2DIllustButtonList = new List<Texture> { Tex("illust_btn_skip"), Tex("illust_btn_go3d") };
			m_resources.m_texGameGizmos = Textures<Texture>("gizmo_", 35);
		}
	}
}
