// The loading UI: an NGUI root "LoadingUI" whose child "AssetManager" holds TbAssetManager (TbAssetManager.Ready
// destroys its parent, the whole loading UI) with the server's base URL, the bundle names of the content folder
// (page01..page10, character00..character24, illust01..illust07, and the map by language), the progress bars and
// labels, the download and load sprites, and the four popups with their buttons bound to the OnPopup* handlers.
// The TbPageHolder the downloads fill is a root of its own, kept after the loading UI goes.
using UnityEngine;

namespace Player
{
	public sealed partial class SceneBuilder
	{
		private TbAssetManager m_assetManager;

		public static string PageBundle(int page) { return "page" + page.ToString("00"); }
		public static string CharacterBundle(int index) { return "character" + index.ToString("00"); }
		public static string IllustBundle(int illust) { return "illust" + illust.ToString("00"); }
		public string MapBundle { get { return Options.IsKorean ? "WonderLandMap" : "WonderLandMap_eng"; } }

		private void BuildLoading()
		{
			Camera loadingCamera;
			GameObject ui = NguiRoot("LoadingUI", "GUI Layer", 6f, out loadingCamera);
			ui.name = "AssetManager";
			TbAssetManager a = m_assetManager = ui.AddComponent<TbAssetManager>();
			a.m_strBasePath = m_player.Server.BaseUrl;
			for (int i = 0; i < a.m_strPageName.Length; i++) a.m_strPageName[i] = PageBundle(i + 1);
			for (int i = 0; i < a.m_strCharacterName.Length; i++) a.m_strCharacterName[i] = CharacterBundle(i);
			for (int i = 0; i < a.m_str2dSceneName.Length; i++) a.m_str2dSceneName[i] = IllustBundle(i + 1);
			a.m_strMapName = MapBundle;

			Sprite(ui, "Background", Vector3.zero, new Vector2(Screen.width, Screen.height));
			a.m_progressBar = Child(ui, "ProgressBar", new Vector3(0f, -240f, 0f), typeof(UISlider)).GetComponent<UISlider>();
			a.m_subProgressBar = Child(ui, "SubProgressBar", new Vector3(0f, -210f, 0f), typeof(UISlider)).GetComponent<UISlider>();
			foreach (UISlider bar in new[] { a.m_progressBar, a.m_subProgressBar })
			{
				Set(bar, "rawValue", 0f);
				bar.gameObject.SetActive(false);
			}
			a.m_percentLabel = Label(ui, "PercentLabel", new Vector3(0f, -270f, 0f), "");
			a.m_percentLabel.gameObject.SetActive(false);
			a.m_totalLabel = Label(ui, "TotalLabel", new Vector3(0f, -180f, 0f), "");
			a.m_totalLabel.gameObject.SetActive(false);
			a.m_goDownloadSprite = Sprite(ui, "DownloadSprite", new Vector3(0f, -150f, 0f), new Vector2(200f, 40f), false).gameObject;
			a.m_goLoadSprite = Sprite(ui, "LoadSprite", new Vector3(0f, -150f, 0f), new Vector2(200f, 40f), false).gameObject;

			GameObject Popup(string name, string text, params (string button, string function)[] buttons)
			{
				GameObject popup = Child(ui, name);
				Sprite(popup, "Background", Vector3.zero, new Vector2(700f, 400f));
				Label(popup, "Message", new Vector3(0f, 60f, 0f), text);
				for (int i = 0; i < buttons.Length; i++)
					Button(popup, buttons[i].button, new Vector3((i - (buttons.Length - 1) * 0.5f) * 260f, -120f, 0f), new Vector2(220f, 70f), ui, buttons[i].function);
				popup.SetActive(false);
				return popup;
			}
			a.m_goNetworkPopup = Popup("NetworkPopup", "The story's pages will be downloaded.", ("DownloadBtn", "OnPopupContinue"), ("DownloadCancelBtn", "OnPopupCancel"));
			a.m_goNoInternetPopup = Popup("NoInternetPopup", "No connection to the internet.", ("NoInternetOkBtn", "OnPopupCancel"));
			a.m_goUpdatePopup = Popup("UpdatePopup", "A new version is out.", ("UpdateBtn", "OnPopupUpdate"), ("UpdateCancelBtn", "OnPopupCancel"));
			a.m_goRedownloadPopup = Popup("RedownloadPopup", "A download failed.", ("RedownloadBtn", "OnPopupRedownload"));

			TbPageHolder holder = Root("PageHolder", typeof(TbPageHolder)).GetComponent<TbPageHolder>();
			holder.m_PagePrefabArry = new GameObject[10];
			holder.m_CharacterPrefabArry = new GameObject[25];
			holder.m_2DIllustPrefabArry = new GameObject[7];
			a.m_pageHolder = holder;
			m_bookManager.m_goPageHolder = holder.gameObject;
		}
	}
}
