// The UI: the NGUI root (UIRoot scaled so that one local unit is one screen pixel, its orthographic camera on the
// GUI Layer) with TbUIManager's panels and buttons, each UIButtonMessage bound to its handler as the scene binds
// it; the settings panel of TbSettingManager and the escape panel (on a root of their own, over the 2D rig); the
// caption root (TbUIMesh, on the 2D rig, inactive until a character talks); TbGameUIManager, TbButtonReceiver, the
// EasyTouch instance, TbEndingCredit, TbTestInput and TbGCMManager (its token receiver is the server stand-in's).
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		/// <summary>Where the NGUI roots sit, away from the 3D pages and the 2D rig at the origin.</summary>
		private static readonly Vector3 s_uiRootPosition = new Vector3(0f, 500f, 0f);

		private TbButtonReceiver m_receiver;

		/// <summary>An NGUI root on a layer with its camera and a "Panel" for the widgets; returns the panel.</summary>
		private GameObject NguiRoot(string name, string layer, float depth, out Camera camera)
		{
			GameObject root = Root(name, typeof(UIRoot));
			root.layer = Layer(layer);
			root.transform.position = s_uiRootPosition;
			root.transform.localScale = Vector3.one * (2f / Screen.height);
			camera = Child(root, "Camera", new Vector3(0f, 0f, -Screen.height), typeof(Camera)).GetComponent<Camera>();
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			camera.nearClipPlane = 0.1f;
			camera.farClipPlane = 10f;
			camera.cullingMask = 1 << root.layer;
			camera.depth = depth;
			return Child(root, "Panel");
		}

		private static UISprite Sprite(GameObject parent, string name, Vector3 position, Vector2 size, bool active = true)
		{
			GameObject go = Child(parent, name, position, typeof(UISprite));
			go.transform.localScale = new Vector3(size.x, size.y, 1f);
			go.SetActive(active);
			UISprite sprite = go.GetComponent<UISprite>();
			sprite.spriteName = name;
			return sprite;
		}

		private static UILabel Label(GameObject parent, string name, Vector3 position, string text)
		{
			UILabel label = Child(parent, name, position, typeof(UILabel)).GetComponent<UILabel>();
			label.text = text;
			return label;
		}

		/// <summary>An NGUI button: a box collider, a UIButtonMessage sending function to target, a "Background" sprite.</summary>
		private static GameObject Button(GameObject parent, string name, Vector3 position, Vector2 size, GameObject target, string function, bool active = true)
		{
			GameObject go = Child(parent, name, position);
			go.AddComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1f);
			UIButtonMessage message = go.AddComponent<UIButtonMessage>();
			message.target = target;
			message.functionName = function;
			Sprite(go, "Background", Vector3.zero, size);
			go.SetActive(active);
			return go;
		}

		private static GameObject Group(GameObject parent, string name, bool active)
		{
			GameObject go = Child(parent, name);
			go.SetActive(active);
			return go;
		}

		private void BuildUI()
		{
			m_receiver = Root("ButtonReceiver", typeof(TbButtonReceiver)).GetComponent<TbButtonReceiver>();
			GameObject receiver = m_receiver.gameObject, title = m_titleManager.gameObject, ui = m_uiManager.gameObject;
			Root("EasyTouch", typeof(EasyTouch));
			Root("TestInput", typeof(TbTestInput));
			TbGCMManager gcm = Root("GCMManager", typeof(TbGCMManager)).GetComponent<TbGCMManager>();
			gcm.SENDER_ID = "100000000000";
			gcm.m_strTokenReceiverURL = m_player.Server.TokenReceiverUrl;

			Camera uiCamera;
			GameObject panel = NguiRoot("UI Root (2D)", "GUI Layer", 5f, out uiCamera);
			TbUIManager m = m_uiManager;
			m.m_UICamera = uiCamera;
			m.m_2DSceneCamera = m_2DSceneCamera;
			m.m_GUILayerRoot = m.m_rhythmLayerRoot = panel.transform.parent.GetComponent<UIRoot>();
			// The settings and escape panels open over the map and the 2D rig (camera depth 10), so their root's camera
			// draws and takes taps above it; it sits apart from the other roots on a layer of its own.
			Camera settingCamera;
			GameObject top = NguiRoot("UI Root (Setting)", "UI", 12f, out settingCamera);
			top.transform.parent.position += new Vector3(0f, 100f, 0f);
			m.m_settingLayerRoot = top.transform.parent.GetComponent<UIRoot>();
			m.m_tickLayerRoot = NguiRoot("Tick Root", "Tick Layer", 4f, out m.m_tickCamera).transform.parent.GetComponent<UIRoot>();
			m.m_trackLayerRoot = NguiRoot("Track Root", "Track Layer", 4f, out m.m_trackCamera).transform.parent.GetComponent<UIRoot>();
			GameObject section = NguiRoot("Section Root", "Section Layer", 4f, out m.m_sectionCamera);
			// TbCharacterTrack looks the container up as a direct child of the root.
			Child(section.transform.parent.gameObject, "SectionContainer");
			m.m_sectionLayerRoot = section.transform.parent.GetComponent<UIRoot>();
			// The timeline's ruler ends in the UI camera's world: 30 s (m_fWindowTime) across the screen's lower part.
			m_timelineManager.m_goLeftTopPos = Child(panel, "TimelineLeftTop", new Vector3(-540f, -250f, 0f));
			m_timelineManager.m_goRightBottomPos = Child(panel, "TimelineRightBottom", new Vector3(540f, -330f, 0f));

			m.m_copyRightSprite = Sprite(panel, "CopyRight", Vector3.zero, new Vector2(400f, 20f), false);
			m.m_goTimingScoreList = new List<GameObject> { Sprite(panel, "Perfect", Vector3.zero, Vector2.one, false).gameObject,
				Sprite(panel, "Good", Vector3.zero, Vector2.one, false).gameObject, Sprite(panel, "Bad", Vector3.zero, Vector2.one, false).gameObject };
			m.m_go2DSceneButtonPanel = Group(panel, "2DSceneButtonPanel", false);
			Button(m.m_go2DSceneButtonPanel, "BtnGo3D", Vector3.zero, Vector2.one, null, null);

			m.m_goTitlePanel = Group(panel, "TitlePanel", false);
			Sprite(m.m_goTitlePanel, "TitleSprite", Vector3.zero, Vector2.one);
			Sprite(m.m_goTitlePanel, "BorderSprite", Vector3.zero, Vector2.one);
			Button(m.m_goTitlePanel, "CreditBtn", Vector3.zero, Vector2.one, receiver, "OnViewCreditButton").transform.Find("Background").gameObject.AddComponent<TbCreditBtnEffect>();
			Button(m.m_goTitlePanel, "StartBtn", new Vector3(-160f, -300f, 0f), new Vector2(200f, 60f), title, "TitleStart");
			Button(m.m_goTitlePanel, "ContinueBtn", new Vector3(160f, -300f, 0f), new Vector2(200f, 60f), title, "TitleContinue");

			m.m_goMapButton = Button(panel, "MapBtn", Vector3.zero, Vector2.one, receiver, "HomeButton", false);
			m.m_go2DSceneSkipButton = Button(panel, "2DSceneSkipBtn", Vector3.zero, Vector2.one, receiver, "SceneSkipButton", false);
			m.m_go3DSceneSkipButton = Button(panel, "3DSceneSkipBtn", Vector3.zero, Vector2.one, receiver, "SceneSkipButton", false);
			// The book's page buttons (no manager shows or hides them): bottom centre, under the other widgets.
			Button(panel, "PrevPageBtn", new Vector3(-80f, -372f, 0f), new Vector2(140f, 50f), receiver, "PrevPageButton");
			Button(panel, "NextPageBtn", new Vector3(80f, -372f, 0f), new Vector2(140f, 50f), receiver, "NextPageButton");
			m.m_goTutorialGameScoreList = new List<GameObject> { Sprite(panel, "TutorialGood", Vector3.zero, Vector2.one, false).gameObject,
				Sprite(panel, "TutorialRetry", Vector3.zero, Vector2.one, false).gameObject };
			m.m_goGameResultSpriteList = new List<GameObject> { Sprite(panel, "ResultSuccess", Vector3.zero, Vector2.one, false).gameObject,
				Sprite(panel, "ResultFail", Vector3.zero, Vector2.one, false).gameObject };
			m.m_goGameResultBtnList = new List<GameObject> { Button(panel, "ResultNextBtn", Vector3.zero, Vector2.one, receiver, "GameResultNext", false),
				Button(panel, "ResultRetryBtn", Vector3.zero, Vector2.one, receiver, "GameResultRetry", false) };

			// Page 1's game manual popup: SetActiveGameManual toggles its three children.
			m.m_goPopupPanel = Child(panel, "PopupPanel");
			Sprite(m.m_goPopupPanel, "Background", Vector3.zero, new Vector2(800f, 500f), false);
			Sprite(m.m_goPopupPanel, "RabbitRun", Vector3.zero, new Vector2(400f, 300f), false);
			Button(m.m_goPopupPanel, "BtnStart", new Vector3(0f, -200f, 0f), new Vector2(200f, 60f), receiver, "CloseManual", false);

			// The timing controller: TbUIManager points its buttons at the game's ButtonHandler.
			m.m_goTimingControllerPanel = Group(panel, "TimingControllerPanel", false);
			foreach (string side in new[] { "Left", "Right" })
			{
				GameObject handler = Child(m.m_goTimingControllerPanel, side + "Handler");
				UISprite background = Button(handler, side + "Button", Vector3.zero, Vector2.one, null, null).transform.Find("Background").GetComponent<UISprite>();
				background.spriteName = "game_btn01_" + side.ToLower();
				GameObject ring = Sprite(handler, "TimingSprite" + side, Vector3.zero, Vector2.one).gameObject;
				if (side == "Left") { m.m_timingBtnSpriteLeft = background; m.m_goTimingSpriteLeft = ring; }
				else { m.m_timingBtnSpriteRight = background; m.m_goTimingSpriteRight = ring; }
			}
			GameObject jump = Child(m.m_goTimingControllerPanel, "JumpHandler");
			m.m_jumpBtnSpriteLeft = Button(jump, "JumpLeftButton", Vector3.zero, Vector2.one, null, null).transform.Find("Background").GetComponent<UISprite>();
			m.m_jumpBtnSpriteRight = Button(jump, "JumpRightButton", Vector3.zero, Vector2.one, null, null).transform.Find("Background").GetComponent<UISprite>();
			m.m_jumpBtnSpriteLeft.spriteName = "game_btn02_left";
			m.m_jumpBtnSpriteRight.spriteName = "game_btn02_right";

			// The race's count-in (TbReadySetGoPlayer shows its "Ready", "Set" and "Go" children in turn).
			GameObject readySetGo = Child(panel, "ReadySetGo", typeof(TbReadySetGoPlayer));
			foreach (string word in new[] { "Ready", "Set", "Go" }) Sprite(readySetGo, word, new Vector3(0f, 100f, 0f), new Vector2(300f, 120f), false);

			m.m_goSteppingStoneGamePanel = Group(panel, "SteppingStonePanel", false);
			m.m_goSteppingStoneGuidePrefab = Host.Prefab(() =>
			{
				GameObject guide = new GameObject("SteppingStoneGuide");
				guide.layer = Layer("GUI Layer");
				Button(guide, "Button", Vector3.zero, Vector2.one, null, null);
				Sprite(guide, "TimingGuide", Vector3.zero, Vector2.one);
				return guide;
			});

			m.m_goStoryAnchor = Child(panel, "StoryAnchor");
			m.m_goStoryPanelPrefab = Host.Prefab(() =>
			{
				GameObject board = new GameObject("StoryPanel", typeof(TbStoryPanel));
				board.layer = Layer("GUI Layer");
				Sprite(board, "Background", Vector3.zero, new Vector2(900f, 560f));
				UILabel text = Label(board, "Text", new Vector3(0f, 60f, 0f), "");
				text.gameObject.AddComponent<Typewriter>().m_label = text;
				board.GetComponent<TbStoryPanel>().m_goButton = Button(board, "StoryOKBtn", new Vector3(0f, -220f, 0f), new Vector2(200f, 60f), null, null);
				return board;
			});

			m.m_goOnEscapePanel = Group(top, "EscapePanel", false);
			Sprite(m.m_goOnEscapePanel, "Background", Vector3.zero, new Vector2(600f, 300f));
			Button(m.m_goOnEscapePanel, "YesButton", new Vector3(-120f, -80f, 0f), new Vector2(180f, 60f), receiver, "OnEscapeGameButton");
			Button(m.m_goOnEscapePanel, "NoButton", new Vector3(120f, -80f, 0f), new Vector2(180f, 60f), receiver, "OnEscapeGameButton");
			m.m_goTheEnd = Sprite(panel, "TheEnd", Vector3.zero, new Vector2(600f, 300f), false).gameObject;
			m.m_goBuyFullVersionPanel = Group(panel, "BuyFullVersionPanel", false);
			Sprite(m.m_goBuyFullVersionPanel, "Background", Vector3.zero, new Vector2(800f, 500f));
			Button(m.m_goBuyFullVersionPanel, "CloseBtn", new Vector3(-250f, -180f, 0f), new Vector2(200f, 60f), ui, "OnBtnClose");
			Button(m.m_goBuyFullVersionPanel, "RateBtn", new Vector3(0f, -180f, 0f), new Vector2(200f, 60f), ui, "OnBtnRate");
			Button(m.m_goBuyFullVersionPanel, "DownloadFullBtn", new Vector3(250f, -180f, 0f), new Vector2(200f, 60f), ui, "OnBtnDownloadFull");
			m.m_goSkipButton = Button(panel, "StoryBookSkipBtn", new Vector3(560f, -340f, 0f), new Vector2(140f, 80f), null, null, false);
			m.m_goCroquetBtn = Button(panel, "CroquetBtn", new Vector3(560f, -340f, 0f), new Vector2(140f, 80f), receiver, "CroquetBtnClicked", false);
			m.m_goConversationRoot = Child(panel, "ConversationRoot");
			m_sketchManager.m_goGestureButton = Sprite(panel, "GestureBtn", new Vector3(0f, -300f, 0f), new Vector2(200f, 80f), false).gameObject;

			// The caption box draws on the 2D rig through its camera; it wakes on its first SetActive(true).
			GameObject caption = Child(m_2DScene, "CaptionRoot");
			caption.SetActive(false);
			TbUIMesh captionMesh = caption.AddComponent<TbUIMesh>();
			captionMesh.m_UICamera = m_2DSceneCamera;
			captionMesh.m_texture = Tex("caption_box");
			captionMesh.m_textMesh = Child(caption, "Text", typeof(TextMesh)).GetComponent<TextMesh>();
			captionMesh.m_characterPanel = Child(caption, "CharacterPanel", typeof(TbUIPlaneMesh));
			m.m_goCaptionRoot = caption;

			BuildSettings(top);
			BuildGameUI();
			BuildCredits();
		}

		/// <summary>TbSettingManager's panel: the main slider's parent, with UIPanel and a "BG" sprite.</summary>
		private void BuildSettings(GameObject panel)
		{
			GameObject settings = m_settingManager.gameObject;
			GameObject box = Child(panel, "SettingPanel", typeof(UIPanel));
			Sprite(box, "BG", Vector3.zero, new Vector2(700f, 500f));
			GameObject Slider(string name, float y, string function, float value, bool active)
			{
				GameObject go = Child(box, name, new Vector3(0f, y, 0f));
				go.AddComponent<BoxCollider>().size = new Vector3(400f, 40f, 1f);
				UISlider slider = go.AddComponent<UISlider>();
				Set(slider, "rawValue", value);
				slider.eventReceiver = function != null ? settings : null;
				slider.functionName = function;
				go.SetActive(active);
				return go;
			}
			m_settingManager.m_goMainVolSlider = Slider("MainVolSlider", 120f, "OnMainVolumeChange", 1f, true);
			m_settingManager.m_goNarrationVolSlider = Slider("NarrationVolSlider", 40f, "OnNarrationVolumeChange", 0.5f, true);
			m_settingManager.m_goBGMVolSliderActive = Slider("BGMVolSliderActive", -40f, "OnBGMVolumeChange", 0.5f, true);
			m_settingManager.m_goBGMVolSliderDim = Slider("BGMVolSliderDim", -40f, null, 0.5f, false);
			GameObject check = Child(box, "BGMCheckbox", new Vector3(-280f, -40f, 0f), typeof(UICheckbox));
			check.AddComponent<BoxCollider>().size = new Vector3(50f, 50f, 1f);
			UICheckbox checkbox = check.GetComponent<UICheckbox>();
			checkbox.eventReceiver = settings;
			checkbox.functionName = "OnCheckBox";
			Button(box, "SettingCloseBtn", new Vector3(0f, -180f, 0f), new Vector2(200f, 60f), settings, "OnClose");
			m_settingManager.m_spriteMaterial = new Material(Shader.Find("Unlit/Transparent"));
			box.SetActive(false);
		}

		/// <summary>TbGameUIManager: its quads go under a parent on the 2D rig, seen by the 2D camera.</summary>
		private void BuildGameUI()
		{
			TbGameUIManager g = Root("GameUIManager", typeof(TbGameUIManager)).GetComponent<TbGameUIManager>();
			g.m_goPanelParent = Child(m_2DScene, "GameUIPanel");
			g.m_2dSceneCamera = m_2DSceneCamera;
			g.m_textPrefab = Host.Prefab(() =>
			{
				GameObject text = new GameObject("NoticeText", typeof(TextMesh), typeof(TbGameUI));
				text.layer = Layer("2DScene Layer");
				return text;
			}).GetComponent<TextMesh>();
			g.m_counterArry = Textures<Texture>("counter_", 4).ToArray();
			g.m_nextBtnArry = Textures<Texture>("next_", 2).ToArray();
			g.m_retryBtnArry = Textures<Texture>("retry_", 2).ToArray();
			g.m_winLoseArry = Textures<Texture>("winlose_", 2).ToArray();
			g.m_readyGoArry = Textures<Texture>("readygo_", 3).ToArray();
			for (int i = 0; i < g.m_uiTexHolder.Length; i++)
			{
				TbGameUITexHolder h = new TbGameUITexHolder();
				h.m_background = Tex("game" + i + "_bg");
				h.m_manualBackground = Tex("game" + i + "_manual");
				h.m_descriptionArry = Textures<Texture>("game" + i + "_description_", 3).ToArray();
				h.m_pageBtnArry = Textures<Texture>("game" + i + "_pagebtn_", 4).ToArray();
				h.m_startBtnArry = Textures<Texture>("game" + i + "_startbtn_", 2).ToArray();
				h.m_pageNumberArry = Textures<Texture>("game" + i + "_pageno_", 3).ToArray();
				h.m_noticeBackground = Tex("game" + i + "_notice");
				h.m_strNoticeArray = new string[0];
				h.m_fNoticeDisplayTimeArray = new float[0];
				h.m_success = Tex("game" + i + "_success");
				h.m_fail = Tex("game" + i + "_fail");
				h.m_fCountTimeInterval = 1f;
				h.m_fReadyTimeInterval = 1f;
				g.m_uiTexHolder[i] = h;
			}
			// The chef's game (5): one notice over the first frozen object.
			g.m_uiTexHolder[5].m_strNoticeArray = new[] { "Swipe across it to cut it in two!" };
			g.m_uiTexHolder[5].m_fNoticeDisplayTimeArray = new[] { 3f };
			// Page 5's caterpillar game (holder 4) shows one notice over its first shape: ViewNotice(0, 0).
			g.m_uiTexHolder[4].m_strNoticeArray = new[] { "Draw the smoke's shape:\\ntouch its jewels all the way round." };
			g.m_uiTexHolder[4].m_fNoticeDisplayTimeArray = new[] { 3f };
			// The Cheshire Cat's game (6): after each of the cat's four motions (the fourth in two parts), the hint, the preview.
			g.m_uiTexHolder[6].m_strNoticeArray = new[] { "The Cheshire Cat runs! Can you run too?", "The Cheshire Cat jumps! Can you jump too?",
				"The Cheshire Cat dances! Can you dance too?", "The Cheshire Cat shakes its tail!", "Can you shake your tail too?",
				"Draw the gesture as the finger does!", "Let's see how you danced together!" };
			g.m_uiTexHolder[6].m_fNoticeDisplayTimeArray = new[] { 2f, 2f, 2f, 1.5f, 1.5f, 2f, 2f };
			// The caucus race (holder 3): its notice nets show notices 0 (mushroom), 2 (stone) and 4 (puddle).
			g.m_uiTexHolder[3].m_strNoticeArray = new[] { "Mushroom ahead!\\nChange lanes to get past it.", "", "Stone ahead!\\nJump over it.", "", "Puddle ahead!\\nIt slows you down." };
			g.m_uiTexHolder[3].m_fNoticeDisplayTimeArray = new[] { 2f, 2f, 2f, 2f, 2f };
			CroquetUI(g.m_uiTexHolder[7]);
			// The page-1 tutorial (SCORE_TYPE.ST_TUTORIAL, 0): drawing the path (NOTICE_OBJECT.NO_DRAW0), the stepping stones (NO_DRAW1).
			g.m_uiTexHolder[0].m_strNoticeArray = new[] { "Draw a line from Alice to the end mark!", "Tap the buttons in time to hop\\nacross the stepping stones!" };
			g.m_uiTexHolder[0].m_fNoticeDisplayTimeArray = new[] { 3f, 3f };
		}

		/// <summary>TbEndingCredit: a credit set per language ("text" and the "credit_cameraNN" stops) and its camera.</summary>
		private void BuildCredits()
		{
			GameObject credits = Root("EndingCredit");
			credits.transform.position = new Vector3(200f, 0f, 0f);
			Camera cam = Child(credits, "CreditCamera", typeof(Camera)).GetComponent<Camera>();
			cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			cam.depth = 8f;
			cam.cullingMask = 1 << Layer("Default");
			foreach (string set in new[] { "credit_set_kor", "credit_set_eng" })
			{
				GameObject go = Child(credits, set);
				Child(go, "text", typeof(TextMesh)).GetComponent<TextMesh>().text = "Alice's storybook";
				for (int i = 1; i <= 4; i++) Child(go, "credit_camera" + i.ToString("00"), new Vector3(10f * i, 0f, 0f));
			}
			Set(credits.AddComponent<TbEndingCredit>(), "m_goCamera", cam.gameObject);
		}
	}
}
