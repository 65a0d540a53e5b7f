// Page 5, the caterpillar's smoke (TbLarvaGame on "Event_01"). The page camera ("Page5", TbCameraManager) stands at
// (0, 11, 13) turned (40, 180, 0); "LarvaEffect" (TbLarvaEffect) hangs 6 units in front of it, turned the same way,
// so its local x runs left to right across the screen and TbLarvaEffect's places (x -0.8, 0, +0.8) show side by
// side. It holds "smoke_circle", "smoke_triangle" and "smoke_quad", each a "smoke_mesh" (TbLarvaFader on a quad)
// and six jewels "jewel_0".."jewel_5" (TbLarvaJewel with a small box collider) around its outline, in ring order,
// and the inactive "touch" particle that TbLarvaEffect copies on a success. A TbCameraSceneControl takes the camera
// there when the 3D part starts.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private static readonly (string name, Vector2[] outline)[] s_larvaShapes =
		{
			("smoke_circle", Ring(6, 0.3f)),
			("smoke_triangle", new[] { new Vector2(0f, 0.33f), new Vector2(0.15f, 0.065f), new Vector2(0.3f, -0.2f),
				new Vector2(0f, -0.2f), new Vector2(-0.3f, -0.2f), new Vector2(-0.15f, 0.065f) }),
			("smoke_quad", new[] { new Vector2(-0.28f, 0.28f), new Vector2(0f, 0.28f), new Vector2(0.28f, 0.28f),
				new Vector2(0.28f, -0.28f), new Vector2(0f, -0.28f), new Vector2(-0.28f, -0.28f) }),
		};

		/// <summary>Points round a circle, clockwise on the screen from the top.</summary>
		private static Vector2[] Ring(int count, float radius)
		{
			Vector2[] points = new Vector2[count];
			for (int i = 0; i < count; i++)
			{
				float a = Mathf.PI / 2f - i * 2f * Mathf.PI / count;
				points[i] = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * radius;
			}
			return points;
		}

		partial void BuildPage5(GameObject page)
		{
			Child(page, "CameraControl", typeof(TbCameraSceneControl));

			GameObject effect = Child(page, "LarvaEffect", new Vector3(0f, 7.14f, 8.4f), typeof(TbLarvaEffect));
			effect.transform.localRotation = Quaternion.Euler(40f, 180f, 0f);
			foreach (var shape in s_larvaShapes)
			{
				GameObject group = Child(effect, shape.name);
				GameObject mesh = Child(group, "smoke_mesh");
				Panel(mesh, "UnlitAlpha").transform.localScale = new Vector3(0.7f, 0.7f, 1f);
				mesh.AddComponent<TbLarvaFader>();
				for (int i = 0; i < shape.outline.Length; i++)
				{
					GameObject jewel = Child(group, "jewel_" + i, new Vector3(shape.outline[i].x, shape.outline[i].y, -0.05f));
					Panel(jewel).transform.localScale = new Vector3(0.08f, 0.08f, 0.08f);
					jewel.AddComponent<BoxCollider>();
					jewel.AddComponent<TbLarvaJewel>();
				}
			}
			GameObject touch = Child(effect, "touch", typeof(ParticleSystem));
			touch.SetActive(false);
		}
	}
}
