// "WorldManager" and its manager children (TbWorldManager's Awake finds them with GetComponentInChildren, so the
// children come first and TbWorldManager last), and the book the title drops into the room: Animation open (the
// default clip, which TbBookManager plays to open the book), fall, close and paging, the camera's look-at child
// "old_book_path_object" and the page mesh with three materials (TbBookManager turns the page textures on materials
// 1 and 2).
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private TbWorldManager m_world;
		private TbBookManager m_bookManager;
		private TbUIManager m_uiManager;
		private TbSketchManager m_sketchManager;
		private TbTimelineManager m_timelineManager;
		private TbTitleManager m_titleManager;
		private TbSettingManager m_settingManager;

		private void BuildWorld()
		{
			GameObject book = Root("old_book");
			Anim(book, ("open", 2f), ("fall", 4f), ("close", 2f), ("paging", 1.5f));
			Child(book, "old_book_path_object", new Vector3(0f, 0.5f, 0f));
			SkinnedMeshRenderer page = Child(book, "book_page").AddComponent<SkinnedMeshRenderer>();
			page.sharedMesh = Quad();
			page.sharedMaterials = new[] { new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")), new Material(Shader.Find("Diffuse")) };

			GameObject wm = Root("WorldManager");
			m_bookManager = Child(wm, "BookManager", typeof(TbBookManager)).GetComponent<TbBookManager>();
			m_bookManager.m_goBook = book;
			m_bookManager.m_skinnedMeshRendererPage = page;
			m_bookManager.m_pageSceneMapPrefabs = new GameObject[10];
			m_bookManager.m_illustSceneList = new List<GameObject>(new GameObject[10]);
			m_bookManager.m_userSelectedPageIndexList = new List<int>();
			m_bookManager.m_pageBGMLIst = new List<AudioClip>();
			for (int i = 0; i <= 10; i++) m_bookManager.m_pageBGMLIst.Add(Sound("BGM_" + i.ToString("00"), 60f));

			Child(wm, "CharacterManager", typeof(TbCharacterManager));
			m_sketchManager = Child(wm, "SketchManager", typeof(TbSketchManager)).GetComponent<TbSketchManager>();
			m_sketchManager.m_lineMaterial = new Material(Shader.Find("Diffuse"));
			// No Camera here: TbSketchCamera.Init adds its own.
			Child(m_sketchManager.gameObject, "SketchCamera", typeof(TbSketchCamera));
			Child(wm, "MeshManager", typeof(TbMeshManager));
			Child(wm, "CameraManager", typeof(TbCameraManager));
			m_timelineManager = Child(wm, "TimelineManager", typeof(TbTimelineManager)).GetComponent<TbTimelineManager>();
			m_uiManager = Child(wm, "UIManager", typeof(TbUIManager)).GetComponent<TbUIManager>();
			Child(wm, "SoundManager", typeof(TbSoundManager));
			Child(wm, "StoryManager", typeof(TbStoryManager));
			m_titleManager = Child(wm, "TitleManager", typeof(TbTitleManager)).GetComponent<TbTitleManager>();
			m_settingManager = Child(wm, "SettingManager", typeof(TbSettingManager)).GetComponent<TbSettingManager>();
			m_world = wm.AddComponent<TbWorldManager>();
		}
	}
}
