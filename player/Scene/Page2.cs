// Page 2, the fall down the rabbit hole (TbCaveGame on "Event_1"). The page camera ("Page2", TbCameraManager) hangs
// at (0, -7, 0) looking straight down (+x right, +z up on the screen), so the cave lies below it: Alice falls in
// place at "PlayerPos", 5 units under the camera, in the middle of the screen; "Objects" holds the inactive
// flying-object templates (TbCaveMoveObject, a Rigidbody without gravity, a small trigger sphere) 325 units down the
// hole. They fly up toward its mouth at height 0 (TbCaveMoveObject keeps her x and z but aims at y 0 when she is
// below it) and reach her 96% of the way up, in their last 0.7 s, when a tap can block them. The cave wall on her
// left (TbCaveWall) and a jutting rock on her right (TbCaveObject) are triggers she touches when dragged too far
// aside. A TbCameraSceneControl takes the camera there when the 3D part starts.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		partial void BuildPage2(GameObject page)
		{
			Child(page, "CameraControl", typeof(TbCameraSceneControl));

			GameObject game = page.transform.Find("Event_1").gameObject;
			Child(game, "PlayerPos", new Vector3(0f, -12f, 0f));

			GameObject objects = Child(game, "Objects");
			(string name, Vector3 start, bool enemy)[] flying =
			{
				("Book", new Vector3(-1.2f, -325f, 0.8f), false),
				("Teapot", new Vector3(1.2f, -325f, -0.8f), false),
				("Bat", new Vector3(0f, -325f, 1.2f), true),
			};
			foreach (var f in flying)
			{
				GameObject go = Child(objects, f.name, f.start);
				Panel(go).transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				Rigidbody rb = go.AddComponent<Rigidbody>();
				rb.useGravity = false;
				SphereCollider col = go.AddComponent<SphereCollider>();
				col.isTrigger = true;
				col.radius = 0.5f;
				go.AddComponent<TbCaveMoveObject>().m_bEnemy = f.enemy;
				go.SetActive(false);
			}

			GameObject wall = Child(game, "CaveWall", new Vector3(-2f, -12f, 0f));
			wall.AddComponent<BoxCollider>().isTrigger = true;
			wall.transform.localScale = new Vector3(0.6f, 4f, 6f);
			wall.AddComponent<TbCaveWall>();
			GameObject rock = Child(game, "Rock", new Vector3(1.5f, -11.5f, 0f));
			rock.AddComponent<BoxCollider>().isTrigger = true;
			rock.transform.localScale = new Vector3(0.6f, 2f, 2f);
			rock.AddComponent<TbCaveObject>();
		}
	}
}
