// The seven 2D illustration prefabs (the intros of pages 1-6 and 8; TbBookManager gives pages 7-10 the seventh).
// Each is a minimal TbIllustSceneA: a base image, one TbIllustLayer (inactive until the scroll opens) holding a
// chain of narrator captions (inactive until due), each with its "Caption" panel, its "Text" and a voice clip: a
// silent clip of a set length, which times the caption. Pages 1 and 3 have two captions each.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		/// <summary>Each intro's narration: lines and the seconds of their voice clips.</summary>
		private static readonly (string text, float seconds)[][] s_illustNarration =
		{
			new[] { ("Alice was beginning to get very tired of sitting by her sister on the bank.", 4f), ("Then a White Rabbit with pink eyes ran close by her.", 3f) },
			new[] { ("Down, down, down. Would the fall never come to an end?", 4f) },
			new[] { ("Alice found herself in a long, low hall, lit by a row of lamps.", 4f), ("On a little glass table lay a tiny golden key.", 3f) },
			new[] { ("They were indeed a queer-looking party that assembled on the bank.", 4f) },
			new[] { ("A large caterpillar sat on the top of a mushroom, smoking a long hookah.", 4f) },
			new[] { ("The kitchen was full of smoke, and the cook was stirring a large cauldron.", 4f) },
			new[] { ("A large rose-tree stood near the entrance of the garden.", 4f) },
		};

		private GameObject BuildIllust(int illust)
		{
			return Host.Prefab(() =>
			{
				GameObject root = new GameObject(IllustBundle(illust));
				root.layer = Layer("2DScene Layer");
				TbIllustSceneA scene = root.AddComponent<TbIllustSceneA>();
				GameObject layer = Child(root, "Layer1");
				TbIllustLayer layerScrt = layer.AddComponent<TbIllustLayer>();
				TbIllustBase previous = null;
				(string text, float seconds)[] lines = s_illustNarration[illust - 1];
				for (int i = 0; i < lines.Length; i++)
				{
					GameObject node = Child(layer, "Narrator" + (i + 1));
					Panel(Child(node, "Caption"), "UnlitAlpha");
					Child(node, "Text", typeof(TextMesh));
					TbIllustNarrator narrator = node.AddComponent<TbIllustNarrator>();
					Set(narrator, "m_strScript", lines[i].text);
					Set(narrator, "m_sound", Sound(IllustBundle(illust) + "_narration" + (i + 1), lines[i].seconds));
					Set(narrator, "m_effectMapList", new List<TbIllustEffectMap>());
					Set(narrator, "m_fbxObjectList", new List<TbIllustFBXObject>());
					node.SetActive(false);
					if (previous == null) Set(scene, "m_head", narrator);
					else previous.Next = narrator;
					previous = narrator;
				}
				layer.SetActive(false);
				Set(scene, "m_layerHead", layerScrt);
				Set(scene, "m_texBaseImage", Tex(IllustBundle(illust) + "_base"));
				return root;
			});
		}
	}
}
