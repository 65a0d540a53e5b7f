/// <summary>
/// Indices into TbResourceManager.m_texGameGizmos. Other scripts index that list with literals:
/// 6-11 the left/right/jump buttons, 12-17 the rank images and their base, 26-31 the lap images
/// and notices, 32-34 the croquet rounds. These enums take the free slots 0-4 and 18-22, so the
/// host fills the list densely from 0 to 34.
/// </summary>
public static class Const
{
	/// <summary>
	/// The croquet power gauge (TbPowerGauge): base, anchor, stage band, button normal and pressed.
	/// </summary>
	public enum RESOURCE_GAME_ICON
	{
		COCUS_ICON_POWER_GAUGE_BASIS = 0,
		COCUS_ICON_POWER_GAUGE_ANCHOR = 1,
		COCUS_ICON_POWER_GAUGE_COMET_N = 2,
		COCUS_ICON_POWER_GAUGE_BTN_NN = 3,
		COCUS_ICON_POWER_GAUGE_BTN_NP = 4
	}

	/// <summary>
	/// The race minimap icons (TbCocusMinimap).
	/// </summary>
	public enum RESOURCE_GAME_GUI_2D_SCENE
	{
		MINIMAP_NAVIGATION_ALICE = 18,
		MINIMAP_NAVIGATION_DUCK = 19,
		MINIMAP_NAVIGATION_EAGLE = 20,
		MINIMAP_NAVIGATION_PARROT = 21,
		MINIMAP_NAVIGATION_RAT = 22
	}
}
