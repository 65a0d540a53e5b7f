// The 25 character prefabs the character bundles carry (TbResourceManager.m_goPrefabCharacterList). Each is a root
// with the character as child 0 (the managers move the root and reach the character through GetChild(0) or
// GetComponentInChildren). Index 1 is Alice, the player: TbAlice with every clip TbMotionInfo names and "bend",
// TbBlinkEyes on her "Alice_Face", a collider, a kinematic Rigidbody and m_goSketchPoint. The others are NPCs:
// TbNPCharacter, TbCharacterTalk, a collider and a kinematic Rigidbody, with idle, walk, run and jump and the clips
// TbNPCharacter names for the faces it swaps. The code compares some names: the root of 2 is "Alice_NPC" and its
// character "alice" (face "Alice_Face"), 3 is the rabbit (NPCS.RABBIT) "Rabbit_Idle", 6 "Eagle_idle", 14 "Queen"
// (head "Queen_Head"). Pages add their game-specific parts through Character(index) from PageN.cs.
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private static readonly string[] s_characterNames =
		{
			"Character00", "Alice", "Alice_NPC", "Rabbit", "Narrator", "Rat", "Eagle", "Duck", "Parrot", "Character09",
			"Sister", "Cook", "CheshireCat", "Duchess", "Queen", "Character15", "Character16", "Character17", "Character18",
			"Character19", "Character20", "Character21", "Character22", "Character23", "Character24",
		};

		private readonly GameObject[] m_characters = new GameObject[25];

		/// <summary>The prefab of character index (its root); a page may add parts to it while the bundles are built.</summary>
		public GameObject Character(int index) { return m_characters[index]; }

		/// <summary>The character object (child 0) of character index's prefab.</summary>
		public GameObject CharacterBody(int index) { return m_characters[index].transform.GetChild(0).gameObject; }

		private static void Loop(Animation anim, params string[] clips)
		{
			foreach (string c in clips)
			{
				anim.GetClip(c).wrapMode = WrapMode.Loop;
				anim[c].wrapMode = WrapMode.Loop;
			}
		}

		/// <summary>A body: a placeholder mesh, collider and kinematic Rigidbody, and an Animation with the moving clips.</summary>
		private static GameObject Body(GameObject root, string name, params (string, float)[] clips)
		{
			GameObject body = Child(root, name);
			Animation anim = Anim(body, ("idle", 2f), ("walk", 1f), ("run", 0.7f), ("jump", 1.2f));
			Anim(body, clips);
			Loop(anim, "idle", "walk", "run");
			CapsuleCollider col = body.AddComponent<CapsuleCollider>();
			col.center = new Vector3(0f, 0.5f, 0f);
			col.radius = 0.25f;
			col.height = 1f;
			Rigidbody rb = body.AddComponent<Rigidbody>();
			rb.isKinematic = true;
			rb.useGravity = false;
			return body;
		}

		/// <summary>A face or head mesh whose texture the scripts swap.</summary>
		private static SkinnedMeshRenderer Face(GameObject body, string name)
		{
			SkinnedMeshRenderer face = Child(body, name, new Vector3(0f, 0.9f, 0f)).AddComponent<SkinnedMeshRenderer>();
			face.sharedMesh = Quad();
			face.sharedMaterial = new Material(Shader.Find("Diffuse"));
			face.sharedMaterial.mainTexture = Tex(name);
			return face;
		}

		private void BuildCharacters()
		{
			for (int i = 0; i < m_characters.Length; i++)
			{
				int index = i;
				m_characters[i] = Host.Prefab(() => index == 1 ? BuildAlice() : BuildNPC(index));
			}
		}

		private static GameObject BuildAlice()
		{
			GameObject root = new GameObject("Alice");
			GameObject body = Body(root, "Alice", ("dance", 2f), ("shaketail", 2f), ("bend", 1f),
				("jump_ready", 0.4f), ("jump_run", 0.6f), ("jump_landing", 0.5f));
			Loop(body.GetComponent<Animation>(), "dance", "shaketail");
			Face(body, "Alice_Face");
			body.AddComponent<TbBlinkEyes>().m_blinkTexture = Tex("Alice_Face_blink");
			body.AddComponent<TbAlice>().m_goSketchPoint = Child(body, "SketchPoint", new Vector3(0f, 0f, 0.3f));
			return root;
		}

		private static GameObject BuildNPC(int index)
		{
			GameObject root = new GameObject(s_characterNames[index]);
			string name = index == 2 ? "alice" : index == 3 ? "Rabbit_Idle" : index == 6 ? "Eagle_idle" : index == 14 ? "Queen" : s_characterNames[index];
			GameObject body = Body(root, name);
			TbNPCharacter npc = body.AddComponent<TbNPCharacter>();
			if (index == 2)
			{
				// The faces TbNPCharacter swaps for Alice: lose/falldown/idle_head_down, sad, falling/defense, the rest.
				Anim(body, ("lose", 2f), ("falldown", 1.5f), ("idle_head_down", 2f), ("sad", 2f), ("falling", 2f), ("defense", 1f));
				Face(body, "Alice_Face");
				body.AddComponent<TbBlinkEyes>().m_blinkTexture = Tex("alice_blink");
				npc.m_faceTextureList = new List<Texture2D> { Tex("alice_face_down"), Tex("alice_face_sad"), Tex("alice_face_fright"), Tex("alice_face") };
				// The caucus race: bumped by a mushroom, and the win at the end.
				Anim(body, ("bump", 1f), ("win", 2f));
			}
			else if (index >= 5 && index <= 8)
			{
				// The caucus racers (rat, eagle, duck, parrot): TbCaucusGame makes their BoxCollider a trigger.
				Object.DestroyImmediate(body.GetComponent<CapsuleCollider>());
				BoxCollider box = body.AddComponent<BoxCollider>();
				box.center = new Vector3(0f, 0.5f, 0f);
				box.size = new Vector3(0.5f, 1f, 0.5f);
			}
			else if (index == 14)
			{
				Anim(body, ("angry", 2f), ("laugh", 2f));
				Face(body, "Queen_Head");
				npc.m_faceTextureList = new List<Texture2D> { Tex("queen_face"), Tex("queen_face_angry"), Tex("queen_face_laugh") };
			}
			TbCharacterTalk talk = body.AddComponent<TbCharacterTalk>();
			Set(talk, "m_characterTexture", Tex(name + "_portrait"));
			return root;
		}
	}
}
