/*
 * Reacts to colliders entering this trigger. Objects named "MeshObject" are ignored. On page 1 a
 * name unlike the last one is remembered, and "Event_01" disables its collider and shows the
 * "FollowRabbit" manual. On other pages, colliders tagged "EventTrigger" start the current page's
 * story event of the same name and are disabled. On page 4 they do so only while the character has
 * the key.
 */
using UnityEngine;

public class TbTriggerEventHandler :TbBasic
{
	private string m_strPrevEventName =null;
	// Use this for initialization
	void Start () 
	{
		Init();
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	void OnTriggerEnter(Collider other)
	{
		string strName = other.gameObject.name;
		Debug.Log( "strName : " + strName);
		
		if (strName.CompareTo("MeshObject") == 0) 
		{
			return;
		}
		
		if (WorldManager.BookManager.CurPage == 1)
		{
			// Stops the same collider from firing again on re-entry; Init gives m_strPrevEventName
			// a non-null value for this CompareTo call.
			if (m_strPrevEventName.CompareTo(strName) != 0)
			{
				m_strPrevEventName = strName;

				if (strName.CompareTo("Event_01") == 0)
				{
					other.transform.collider.enabled = false;
					WorldManager.BookManager.ViewManual("FollowRabbit");
				}
			}
		}
		else if (other.tag == "EventTrigger")
		{
			if (WorldManager.BookManager.CurPage != 4)
			{
				if (strName == "StoryMove")
				{
					TbWorldManager.WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove");
					Debug.Log("Main Story start!");
				}
				else if( strName == "StoryMove_sub1")
				{
					TbWorldManager.WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_sub1");
					Debug.Log("Sub1 Story start!");
				}
				else if (strName == "StoryMove_sub2")
				{
					TbWorldManager.WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_sub2");
					Debug.Log("Sub2 Story start!");
				}

				// The collider is disabled even when its name matches none of the three events, so
				// each trigger on these pages fires only once.
				other.transform.collider.enabled = false;
			}
			else
			{
				
				Debug.Log("Page 4 event triggered");
				
				if (WorldManager.BookManager.CurPageScrt.CharHasKey)
				{
					//set event..
					if (strName == "StoryMove_end")
					{
						TbWorldManager.WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_end");
						Debug.Log("Main Story start!");
					}
					else if (strName == "StoryMove_sub2")
					{
						TbWorldManager.WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_sub2");
						Debug.Log("Sub2 Story start!");
					}
					else if (strName == "StoryMove_sub3")
					{
						TbWorldManager.WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_sub3");
						Debug.Log("Sub3 Story start!");
					}
					else if (strName == "StoryMove_sub4")
					{
						TbWorldManager.WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_sub4");
						Debug.Log("Sub4 Story start!");
					}

					// Disabled only while the character has the key, so an entry without the key
					// leaves the trigger to fire later.
					other.transform.collider.enabled = false;
				}
			}
		
		}
		
		
	}
	
	public override void Init ()
	{
		m_strPrevEventName = string.Empty;
		m_bInitialized = true;
	}	
}
