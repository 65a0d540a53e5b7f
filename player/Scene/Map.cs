// The map prefab the map bundle carries (WonderLandMap for Korean, WonderLandMap_eng otherwise): a root on the 2D
// layer with TbWonderLandMapResource's textures: the map and its title, the mushroom token, the option and exit
// buttons and, per page button ("0".."8", one per entry of the page lists), its normal, selected, tab-effect,
// locked and current textures. TbResourceManager instantiates it and adds TbWonderLandMap, which builds the
// buttons in its Awake and lays them out on the 2D camera in View.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private const int MapPages = 9;

		private GameObject BuildMap()
		{
			return Host.Prefab(() =>
			{
				GameObject map = new GameObject(MapBundle);
				map.layer = Layer("2DScene Layer");
				TbWonderLandMapResource r = map.AddComponent<TbWonderLandMapResource>();
				Set(r, "m_texMap", Tex("map"));
				Set(r, "m_texMapTitle", Tex("map_title"));
				Set(r, "m_texMushroom", Tex("map_mushroom"));
				foreach (string list in new[] { "NormalPage", "SelectedPage", "TabEffect", "InactivePage", "CurrentPage" })
					Set(r, "m_tex" + list + "List", Textures<Texture>("map_" + list.ToLower() + "_", MapPages));
				Set(r, "m_texOptionBtnNormal", Tex("map_option"));
				Set(r, "m_texOptionBtnSelected", Tex("map_option_selected"));
				Set(r, "m_texExitBtnNormal", Tex("map_exit"));
				Set(r, "m_texExitBtnSelected", Tex("map_exit_selected"));
				return map;
			});
		}
	}
}
