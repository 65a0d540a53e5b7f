// The host's part: builds in code the scene a level's Unity scene would hold (only the objects, components
// and inspector values the scripts look up), and the prefabs the asset bundles carry. Art is a blank
// placeholder. One file per area of the scene; this one holds the order and the small helpers.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private readonly GamePlayer m_player;
		private readonly List<GameObject> m_roots = new List<GameObject>();

		public SceneBuilder(GamePlayer player) { m_player = player; }

		public PlayerOptions Options { get { return m_player.Options; } }

		/// <summary>
		/// Builds every root inactive, then wakes them in order, as a Unity scene load runs Awake once all
		/// objects and inspector values are in place.
		/// </summary>
		public void Build()
		{
			BuildScene();
			foreach (GameObject root in m_roots) root.SetActive(true);
		}

		private void BuildScene()
		{
			BuildCameras();
			BuildResources();
			BuildWorld();
			BuildUI();
			BuildTitle();
			BuildLoading();
			BuildBundles();
		}

		// ---- helpers ----

		/// <summary>A scene root, inactive until Build wakes the scene.</summary>
		public GameObject Root(string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			foreach (Type t in components) go.AddComponent(t);
			m_roots.Add(go);
			return go;
		}

		public static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
			foreach (Type t in components) go.AddComponent(t);
			return go;
		}

		public static GameObject Child(GameObject parent, string name, Vector3 localPosition, params Type[] components)
		{
			GameObject go = Child(parent, name, components);
			go.transform.localPosition = localPosition;
			return go;
		}

		/// <summary>Sets an inspector field (public or [SerializeField], declared on the type or a base).</summary>
		public static void Set(object target, string field, object value)
		{
			FieldInfo f = FindField(target.GetType(), field);
			if (f == null) throw new ArgumentException(target.GetType().Name + " has no field " + field);
			f.SetValue(target, value);
		}

		public static T Get<T>(object target, string field)
		{
			FieldInfo f = FindField(target.GetType(), field);
			if (f == null) throw new ArgumentException(target.GetType().Name + " has no field " + field);
			return (T)f.GetValue(target);
		}

		private static FieldInfo FindField(Type type, string field)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			return null;
		}

		/// <summary>A blank placeholder texture.</summary>
		public static Texture2D Tex(string name)
		{
			Texture2D t = new Texture2D(4, 4);
			t.name = name;
			return t;
		}

		/// <summary>A silent placeholder clip of the given length.</summary>
		public static AudioClip Sound(string name, float seconds)
		{
			return AudioClip.Create(name, Math.Max(1, (int)(seconds * 8000)), 1, 8000, false, false);
		}

		/// <summary>An Animation holding blank clips of the given lengths; the first is the default clip.</summary>
		public static Animation Anim(GameObject go, params (string name, float length)[] clips)
		{
			Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
			anim.playAutomatically = false;
			foreach (var c in clips)
			{
				AnimationClip clip = AnimationClip.Blank(c.name, c.length);
				anim.AddClip(clip, c.name);
				if (anim.clip == null) anim.clip = clip;
			}
			return anim;
		}

		/// <summary>A unit quad in the XY plane facing -Z, for placeholder panels.</summary>
		public static Mesh Quad()
		{
			Mesh m = new Mesh();
			m.vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0), new Vector3(0.5f, 0.5f, 0) };
			m.uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
			m.triangles = new[] { 0, 2, 1, 2, 3, 1 };
			m.RecalculateBounds();
			return m;
		}

		/// <summary>A placeholder renderer: a quad with a material of its own.</summary>
		public static MeshRenderer Panel(GameObject go, string shader = "Diffuse")
		{
			MeshFilter mf = go.GetComponent<MeshFilter>() ?? go.AddComponent<MeshFilter>();
			mf.sharedMesh = Quad();
			MeshRenderer mr = go.GetComponent<MeshRenderer>() ?? go.AddComponent<MeshRenderer>();
			mr.sharedMaterial = new Material(Shader.Find(shader));
			return mr;
		}

		public static int Layer(string name) { return LayerMask.NameToLayer(name); }
	}
}
