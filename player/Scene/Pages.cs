// The ten page prefabs the page bundles carry. The generic part is here: the root, "Scene_0N" (the page's scene
// with its Animation "start", which TbBookManager.PageAnimation plays, and a placeholder ground) and the object
// StartPage adds the page's game to ("Event_01" on pages 1, 4, 5, "Event_1" on 2, 6, 7, 8). Each page's own
// content (story events, its mini-game's objects) is built by BuildPageN in PageN.cs.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		partial void BuildPage1(GameObject page);
		partial void BuildPage2(GameObject page);
		partial void BuildPage3(GameObject page);
		partial void BuildPage4(GameObject page);
		partial void BuildPage5(GameObject page);
		partial void BuildPage6(GameObject page);
		partial void BuildPage7(GameObject page);
		partial void BuildPage8(GameObject page);
		partial void BuildPage9(GameObject page);
		partial void BuildPage10(GameObject page);

		private static readonly string[] s_eventObjectNames = { null, "Event_01", "Event_1", null, "Event_01", "Event_01", "Event_1", "Event_1", "Event_1", null, null };

		/// <summary>The prefab of page index (1..10), as its bundle carries it.</summary>
		private GameObject BuildPagePrefab(int index)
		{
			return Host.Prefab(() =>
			{
				GameObject page = new GameObject(PageBundle(index));
				GameObject scene = Child(page, "Scene_0" + index);
				Anim(scene, ("start", 2f));
				GameObject ground = Child(scene, "Ground");
				Panel(ground);
				ground.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
				ground.transform.localScale = new Vector3(10f, 10f, 1f);
				if (s_eventObjectNames[index] != null) Child(page, s_eventObjectNames[index]);
				BuildPageContent(index, page);
				return page;
			});
		}

		private void BuildPageContent(int index, GameObject page)
		{
			switch (index)
			{
				case 1: BuildPage1(page); break;
				case 2: BuildPage2(page); break;
				case 3: BuildPage3(page); break;
				case 4: BuildPage4(page); break;
				case 5: BuildPage5(page); break;
				case 6: BuildPage6(page); break;
				case 7: BuildPage7(page); break;
				case 8: BuildPage8(page); break;
				case 9: BuildPage9(page); break;
				case 10: BuildPage10(page); break;
			}
		}
	}
}
