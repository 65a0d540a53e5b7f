/*
 * Gives game events a concrete base that does almost nothing: Init only marks the object as
 * initialized, most hooks are empty or return false, SetPlay hides the map-view button, and
 * GameOver hides every result button and each active result sprite before returning false.
 */
using UnityEngine;

public class TbBasicEvent : TbBasic
{
    public override void Init()
    {
        m_bInitialized = true;
    }
 
    void Start() {}

    void Update() {}

    public virtual void OnNoticeEnd () {}
	public virtual void OnReadyGoEnd () {}

    public virtual void OnCounterEnd () {}
    /// <summary>
    /// The base event never reports that it has ended; subclasses override this.
    /// </summary>
    public virtual bool IsEventEnd () { return false; }
    public virtual void GetMessage() {}
    public virtual void SetPlay()
    {
          WorldManager.UIManager.SetActiveMapViewButton(false);
    }
    public virtual bool GameOver(bool bNext)
    {
        foreach(GameObject btn in TbUIManager.UIManager.m_goGameResultBtnList)
        {
            btn.SetActive(false);
        }

        foreach (GameObject obj in TbUIManager.UIManager.m_goGameResultSpriteList)
        {
            if (obj.activeSelf)
            {
                obj.SetActive(false);
            }
        }

        return false;
    }
}
