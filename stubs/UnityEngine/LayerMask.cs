// Stand-in for Unity's LayerMask (UnityEngine): the built-in layers and the game's own, from layer 8 on.
// Written from the game's callers.
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] s_names = new string[32];
		private int m_Mask;

		/// <summary>
		/// The layer names are fixed in this stub; Unity reads them from the project's tag and
		/// layer settings.
		/// </summary>
		static LayerMask()
		{
			s_names[0] = "Default";
			s_names[1] = "TransparentFX";
			s_names[2] = "Ignore Raycast";
			s_names[4] = "Water";
			s_names[5] = "UI";
			string[] game = { "2DScene Layer", "Cave Layer", "Cocus Minimap Layer", "GUI Layer", "SceneLayer", "Section Layer", "Tick Layer", "Track Layer" };
			for (int i = 0; i < game.Length; i++) s_names[8 + i] = game[i];
		}

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < s_names.Length; i++) if (s_names[i] != null && s_names[i] == layerName) return i;
			return -1;
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < s_names.Length && s_names[layer] != null ? s_names[layer] : "";
		}
	}
}
