/*
 * Shows a manual board through the UI manager and, once its button handler runs, hides the board
 * and starts the current page's activity. The handler is passed to the UI manager as the string
 * "ManualButtonHandler" with this game object, so renaming the method also means changing that
 * string. Which activity starts depends on the book manager's current page number.
 */
using UnityEngine;

public class TbManual : TbBasic
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    // Start the manual board when a specific event occurs.
    public void StartManualboard(string strEventName)
    {
        TbWorldManager.WorldManager.UIManager.SetManualboardActive(strEventName, gameObject, "ManualButtonHandler");
    }

    void StopManualboard()
    {
        TbWorldManager.WorldManager.UIManager.SetManualboardDeactive();
    }

    public void ManualButtonHandler()
    {
        StopManualboard();
        TbPage curPage = TbWorldManager.WorldManager.BookManager.CurPageScrt;
        // The event is read before the switch because pages 2, 6, 7 and 9 call SetPlay on it and
        // page 5 sets a flag on it; any other page number does nothing.
        TbBasicEvent curEvent = curPage.m_currentEvent;

        switch (TbWorldManager.WorldManager.BookManager.CurPage)
        {
            case 1:
                TbWorldManager.WorldManager.BookManager.BookState = TBBOOK_STATE.TBS_GAME;
                // Page 1 switches the book into game state, builds a fresh object to host the
                // ladder game and then starts it with Run.
                GameObject timingBarObj = new GameObject("GameTimingTest");
                timingBarObj.AddComponent<TbOverheadLadderGame>().Run();

                break;
            case 2:
                curPage = TbWorldManager.WorldManager.BookManager.CurPageScrt;
                curEvent.SetPlay();

                break;
            case 5:
                curPage = TbWorldManager.WorldManager.BookManager.CurPageScrt;
                // Page 5 starts through the referee's StartInit flag instead of SetPlay.
                TbRacingRefree racingRefree = curEvent as TbRacingRefree;
                racingRefree.StartInit = true;
              
                Debug.Log("StartGame");
                break;
            case 6:
                curEvent.SetPlay();

                break;
            case 7:
                curEvent.SetPlay();

                break;
            case 9:
                curEvent.SetPlay();
                break;
           
            default:
                break;
        }
    }

    public override void Init()
    {
        m_bInitialized = true;
    }
}
