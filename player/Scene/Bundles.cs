// The prefabs the asset bundles carry, registered under the bundle names TbAssetManager downloads: the 25
// characters first (pages may add parts to them), then the ten pages, the seven illustrations and the map.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private void BuildBundles()
		{
			BuildCharacters();
			for (int i = 0; i < m_characters.Length; i++) AssetBundle.Register(CharacterBundle(i), m_characters[i]);
			for (int page = 1; page <= 10; page++) AssetBundle.Register(PageBundle(page), BuildPagePrefab(page));
			for (int illust = 1; illust <= 7; illust++) AssetBundle.Register(IllustBundle(illust), BuildIllust(illust));
			AssetBundle.Register(MapBundle, BuildMap());
		}
	}
}
