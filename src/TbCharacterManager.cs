/*
 * Creates, reuses and deletes characters, and drives playback of those that are TbBasicMover. Each
 * instantiated prefab root is parented to this object and parked at y -1000. Its TbCharacter
 * component, found in a child, is what the list holds. StartCharacter sets m_bPlay, and Update
 * then starts idle movers each frame until the reset. DeleteAllCharacter either destroys or hides
 * non-TbAlice characters and keeps the TbAlice character as current.
 */
using UnityEngine;
using System.Collections.Generic;

public class TbCharacterManager : TbBasic
{
	public List<TbCharacter> m_characterList;
	public TbCharacter CurCharacter {
		get { return m_curCharacterScrt; }
	    set { m_curCharacterScrt = value; }
	}

	TbCharacter m_curCharacterScrt;

	public bool m_bPlay;
	float m_fPlayTime;
	public bool m_bPause;

	void Start ()
	{
		Init ();
	}

	/// <summary>
	/// Only the movers in the list are played; NPCs are passed over. A list without movers counts
	/// as all finished and resets at once. CharacterStartPosition sets m_bPause, so the reset runs
	/// only once.
	/// </summary>
	void Update ()
	{
		//StartPlayCharacter.. Check all characters
		if (m_bPlay) {
			bool bFinished = true;
			for (int i = 0; i < m_characterList.Count; i++) {
				TbBasicMover mover = m_characterList [i] as TbBasicMover;
				if (mover == null)
					continue;
				// Checked every frame, so a mover whose StartMove leaves m_bInterpolation false is
				// started again on the next frame.
				if (!mover.m_bInterpolation && !mover.m_bFinished && !mover.m_bException)
					mover.StartMove ();
				bFinished = bFinished && mover.m_bFinished;
			}
			if (bFinished && !m_bPause) {
				CharacterStartPosition ();
				WorldManager.MeshManager.gameObject.SetActive (true);
			}
		}
	}

	public override void Init ()
	{
		m_characterList = new List<TbCharacter> ();
		m_bInitialized = true;
	}

	public TbCharacter CreateCharacter (int iCharacter)
	{
		GameObject character; 

		// The TbCharacter lives on a child of the instantiated root, so the root is what gets
		// parented and moved.
		character = (Instantiate (TbResourceManager.ResourceManager.GetCharacterGameObject (iCharacter))) as GameObject;
		
		m_curCharacterScrt = character.GetComponentInChildren<TbCharacter> ();
		
		m_characterList.Add (m_curCharacterScrt);
		character.transform.parent = transform;
		// Parks the new character far below the scene until a start position is applied.
		character.transform.position = new Vector3 (0, -1000, 0);
		character.transform.GetChild (0).gameObject.AddComponent<TbTriggerEventHandler> ();
		Debug.Log ("Create Character");
		return m_curCharacterScrt;
	}

	public TbCharacter CreateNPCCharacter (int iCharacter, bool bRealign = false)
	{ 
		GameObject character = null;
		TbCharacter curCharacter = null;
		
		//이전에 사용한 캐릭터가 있다면 해당 캐릭터 오브젝트를 반환하고 없으면 null를 반환
		foreach (TbCharacter tbCharacter in m_characterList) {
			// Only entries marked unused with the same ID are reused. DeleteAllCharacter without
			// bDeleteModel clears m_bUse, which makes characters available here again.
			if (!tbCharacter.m_bUse && tbCharacter.m_iCharacterID == iCharacter) {
				character = tbCharacter.gameObject.transform.parent.gameObject;
				character.SetActive (true);
				curCharacter = tbCharacter;
				
				Debug.Log ("ReUse Character");
				break;
			}
		}
		
		if (character == null) {
			character = (GameObject)Instantiate (TbResourceManager.ResourceManager.GetCharacterGameObject (iCharacter));
			
			Debug.Log ("Character num : " + iCharacter);
			
			curCharacter = character.GetComponentInChildren<TbCharacter> ();
			m_characterList.Add (curCharacter);
			character.transform.parent = transform;
			
			curCharacter.m_iCharacterID = iCharacter;
		} else {
			// A reused entry must be a TbNPCharacter. Its progress, waypoint and talk state are
			// cleared so it plays from the start.
			TbNPCharacter npCharacter = (TbNPCharacter)curCharacter;
			npCharacter.m_bFinished = false;
			npCharacter.m_bInterporation = false;
			npCharacter.m_curWayPoint = null;
			
			TbCharacterTalk characterTalk = npCharacter.GetComponent<TbCharacterTalk> ();
			characterTalk.TalkContinue = false;
			characterTalk.StopTalk ();
			if (bRealign) { //NPC내 캐릭터 갈아치고싶을때
				character.transform.position = Vector3.zero;
				curCharacter.transform.localPosition = Vector3.zero;
			}
		}
		
		// New and reused roots both end at y -1000, even after a realign, and m_bUse marks the
		// entry as taken.
		character.transform.position = new Vector3 (0, -1000, 0);
		curCharacter.m_bUse = true;
		return curCharacter;
	}


	/// <summary>
	/// A null argument removes the last entry. The character's parent object is destroyed, and
	/// false is returned only when the list is empty.
	/// </summary>
	public bool DeleteCharacter (TbCharacter character = null)
	{
		if (m_characterList.Count > 0) {
			if (character == null)
				character = m_characterList [m_characterList.Count - 1];
			m_characterList.Remove (character);
			Destroy (character.gameObject.transform.parent.gameObject);
			return true;
		} 
		return false;
	}

	public void DeleteAllCharacter (bool bVisible = false, bool bDeleteModel = false)
	{
		Debug.Log ("Delete All Characters");
		TbCharacter alice = null;
		foreach (TbCharacter character in m_characterList) {
			// Exact type match, so subclasses of TbAlice are handled like other characters.
			if (character.GetType () == typeof(TbAlice))
			{
				alice = character;
			} else {
				// Destroying roots here is followed by clearing the list and re-adding the TbAlice
				// entry. Otherwise objects are kept, marked unused and shown or hidden by
				// bVisible.
				if (bDeleteModel) {
					Destroy (character.gameObject.transform.parent.gameObject);
				} else {
					character.m_bUse = false;
					character.gameObject.SetActive (true); //캐릭터 비지블 여부 변경... 
					character.transform.parent.gameObject.SetActive (bVisible);	//캐릭터 Npc Visible 길 이동 관련 활성화
				}
			}
		}
		if (bDeleteModel)
			m_characterList.Clear ();
		if (alice != null && bDeleteModel) {
			m_characterList.Add (alice);
		}
		// If no TbAlice entry exists, the current character is left unchanged.
		if (alice != null)
			m_curCharacterScrt = alice;
		m_bPause = false; //pause -> false
		m_bPlay = false; //play -> false
	}	

	//캐릭터 시작점으로 이동했다는 것을 명시. 개별 캐릭터에 대한 예외 처리를 해야함...
	public void CharacterStartPosition ()
	{
		for (int i = 0; i < m_characterList.Count; i++) {
			TbBasicMover mover = m_characterList [i] as TbBasicMover;
			if (mover == null)
				continue;
			mover.m_bInterpolation = false;
			mover.StartPosition ();
			mover.SetAnimation ((int)TbMotionInfo.MotionIndex.STAND);
		}
		m_bPlay = false; //PlayCharacter -> false
		m_bPause = true;
	}

	//캐릭터의 재생
	public void StartCharacter (bool bStartPosition = false)
	{
		float fTime = float.PositiveInfinity; //양의 무한대

		for (int i = 0; i < m_characterList.Count; i++) {
			TbBasicMover mover = m_characterList [i] as TbBasicMover;
			if (mover == null)
				continue;
			// With bStartPosition, each mover is moved to its start before play resumes.
			if (bStartPosition)
				mover.StartPosition ();
			if (fTime > mover.StartTime)
				fTime = mover.StartTime; //재생시간이 0인 형들을 제일 앞쪽으로 위치시킨다.. 
		}
		
		m_bPlay = true;
		m_fPlayTime = 0.0f;
		m_bPause = false;
	}

	public void StartCharacterGesture ()
	{
	
		// Gesture mode starts only the current character, which must be a TbBasicMover. m_bPlay is
		// left false so Update drives no other movers.
		WorldManager.CameraManager.StartSketchCamera (WorldManager.CameraManager.m_sketchTbCamera.Camera, true, 0, 0, true);
		WorldManager.SketchManager.ShowGestureButton ();
		WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_GESTURE;
		
		TbBasicMover mover = m_curCharacterScrt as TbBasicMover;
		mover.m_fStartTime = 0.0f;
		mover.StartMove ();
		
		m_bPlay = false;
		m_fPlayTime = 0.0f;
		m_bPause = false;
	}
	
	public void EndCharacterGesture ()
	{
		WorldManager.SketchManager.SketchState = TBSKETCH_STATE.TSS_IDLE;
		WorldManager.SketchManager.ShowGestureButton ();
		WorldManager.CameraManager.StartSketchCamera (WorldManager.CameraManager.CurrentCamera, false, 0, 0, true);
	}
	
	public void PauseCharacter (bool bPause)
	{
		// A request that matches the current state does nothing, so each mover's PauseCharacter
		// runs once per actual change.
		if ((bPause && !m_bPause) || (!bPause && m_bPause)) {
			m_bPause = !m_bPause;
			
			for (int i = 0; i < m_characterList.Count; i++) {
				TbBasicMover mover = m_characterList [i] as TbBasicMover;
				if (mover == null)
					continue;
				mover.PauseCharacter ();
			}
		}
	}
}
