using UnityEngine;

/// <summary>
/// Receives UI button callbacks and forwards each one to the managers reached through WorldManager.
/// The methods are public so buttons can be bound to them.
/// </summary>
public class TbButtonReceiver : TbBasic {

    // Use this for initialization
    void Start() {
        Init();
    }

    // Update is called once per frame
    void Update() {
    }

    #region TbBasic method

    public override void Init() {
    }

    #endregion

    #region Game End Buttons part
    /// <summary>
    /// Go to the end scene of the game. 
    /// </summary>
    public void GameResultNext() {
        Debug.Log("Go to Next End Scene!");
        // Assumes a current page with a current event. If either is null, this throws a
        // NullReferenceException.
        WorldManager.BookManager.CurPageScrt.m_currentEvent.GameOver(true);
    }

    /// <summary>
    /// Restart the last game. 
    /// </summary>
    public void GameResultRetry() {
        Debug.Log("Retry Game");
    }
    #endregion

    #region Book UI Buttons

    /// <summary>
    /// Skip the current page and then go to the next page.
    /// </summary>
    public void NextPageButton() {
        // At the title the book has no page yet (CurPage -1), so there is none to skip.
        if (WorldManager.BookManager.CurPage > 0) WorldManager.BookManager.SkipPage(true, false);
    }

    /// <summary>
    /// Skip the current page and then go back to the previous page.
    /// </summary>
    public void PrevPageButton() {
        // Pages count from 1, so page 1 has no previous page. This guard stops SkipPage from going
        // back past the first page.
        if (WorldManager.BookManager.CurPage < 2) {
            Debug.Log("Current Page is 1");
            return;
        }
        Debug.Log("Return to previous page");
        WorldManager.BookManager.SkipPage(false, false);
    }

    /// <summary>
    /// Callback function bound on home button in the game panel. 
    /// </summary>
    public void HomeButton() {
        Debug.Log("Return to title menu");
        TbGameUIManager.GameUIManager.SetGameUIPanelActive(false);
        // SetThreeDSceneActive(false) always runs, even when its result is false. The map fades in
        // if it returns true, or if the book has ended; otherwise only the game UI panel is
        // hidden.
        if (WorldManager.BookManager.CurPageScrt.SetThreeDSceneActive(false)) {
            TbWonderLandMap.WonderLandMap.FadeInActive(1.0f);
        } else if (WorldManager.BookManager.IsEndBook) {
            TbWonderLandMap.WonderLandMap.FadeInActive(1.0f);
        }
    }
    #endregion

    #region Game UI Button Part
    /// <summary>
    /// Callback function to close game manual popup window. 
    /// </summary>
    /// <returns>true if the popup hides properly.</returns>
    public bool CloseManual() {
        // The popup is hidden before the current event's GetMessage runs.
        WorldManager.UIManager.SetActiveGameManual(1, false);
        WorldManager.BookManager.CurPageScrt.m_currentEvent.GetMessage();
        return true;
    }

    /// <summary>
    /// External call to make the game play croquet.
    /// </summary>
    /// <returns>true if call event for the croquet game.</returns>
    public bool CroquetBtnClicked() {
        TbCroquetGameNew croquetGame = WorldManager.BookManager.CurPageScrt.m_currentEvent as TbCroquetGameNew;
        Debug.Log("Croquet Btn clicked");
        return true;
    }

    /// <summary>
    /// Dispatches on the button's GameObject name, so names must match exactly. Any other name does
    /// nothing.
    /// </summary>
    public void OnEscapeGameButton(GameObject goButton) {
        string strButton = goButton.name;
        switch (strButton) {
            case "NoButton":
                WorldManager.CloseEscapePanel();
                break;
            case "YesButton":
                // Application.Quit is ignored when running in the Unity editor.
                Application.Quit();
                break;
        }
    }

    public void SceneSkipButton(GameObject goButton) {
        string strButton = goButton.name;
        switch (strButton) {
            case "2DSceneSkipBtn":
                WorldManager.BookManager.CurPageScrt.View3DScene();
                break;
            case "3DSceneSkipBtn":
                // The 3D skip button is deactivated before Skip3DScene runs.
                goButton.SetActive(false);
                WorldManager.BookManager.CurPageScrt.Skip3DScene();
                break;
        }
    }

    public void OnViewCreditButton(GameObject goButton) {
        string strButton = goButton.name;
        if (strButton == "CreditBtn") {
            TbEndingCredit endingCredit = TbEndingCredit.EndingCredit;
            // The implicit bool test is false for a missing or destroyed object. Credits only open
            // when they are not already active in the hierarchy, so pressing again while they show
            // does nothing.
            if (endingCredit && !endingCredit.gameObject.activeInHierarchy) {
                endingCredit.ViewCredit();
            }
        }
    }
    #endregion
}
