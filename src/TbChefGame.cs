/*
 * Runs a four-stage slicing minigame in which a chef throws 1, 1, 2 and then 3 random kitchen
 * objects at the camera. Setting StartInit makes the next Update build the scene, and SetPlay then
 * moves the camera to the game view. When the camera arrives, StartStage throws objects, and
 * CheckSpawnObj freezes each object at a fixed line and opens INPUT. SplitSuccess counts results,
 * and when a stage's objects are all counted it shows Ready-Go. OnReadyGoEnd then starts the next
 * stage. After stage 4, EndGame turns the score into a win or loss and a mushroom count.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TbChefGame : TbBasicEvent 
{
	//==========≫ Type Definition ≪==========//
	public enum STATE
	{
		DISPLAY_MANUAL,
		DISPLAY_NOTICE,
		INTERPOLATE,
		SPAWN_OBJECT,
		INPUT,
		WAIT,
		DISPLAY_FINALSCORE,
	}
	
	//==========≫ Variables ≪==========//
	private STATE m_state;
	/// <summary>
	/// Update only acts on SPAWN_OBJECT, INPUT and INTERPOLATE. Touch input only acts on INPUT.
	/// </summary>
	public STATE State{get{return m_state;}}

	private TbGameUIManager m_gameUIManager;		// = go	
	private Camera m_mainCam;						// = go
	private AudioSource[]	m_audioSrcArry = new AudioSource[4];	// = go

	private TbNPCharacter m_alice;					// = go
	private TbNPCharacter m_chef;					// = go
	private TbNPCharacter m_duke;					// = go

	private List<GameObject> m_spawnedObjList;		// = go
	private TbSlicingObject[] m_kitchenObjPrefabArry = new TbSlicingObject[7];

	private GameObject m_goCamGamePos;				// = go
	private GameObject m_goCamScorePos;				// = go
	private GameObject m_goCamFinalPos;				// = go

	private bool m_bIsPlaying;						// = go
	private bool m_bStartInit;						// = go
	/// <summary>
	/// When set true, the next Update runs Init once and skips everything else that frame.
	/// </summary>
	public bool StartInit {set{m_bStartInit = value;}}

	private int m_iCurStage;						// = go
	private int m_iScore;							// = go
	private float m_fStagePlayTime;					// = go -- 쓰이지 않음

	private GameObject m_goCurSpawnObj;				// = go

	private GameObject m_goTrailer;					// = go

	private int m_iCutCount;	//레이어 몇개 다 잘렸나				// = go
	private int m_iCutObj;		//몇 개의 물체가 잘렸나 나타내는 변수// = go
	private int m_iCounter;		//몇 부터 시작해?					// = go

	private float m_fTime;



	//==========≫ Functions ≪==========//
	void Awake()
	{
		InitValues();
	}

	/// <summary>
	/// true moves on to the page's next event and sends the camera to the EndCameraPos child. false
	/// rebuilds the scene on the next Update and resets the counters, which stops play. Either way
	/// it returns its argument.
	/// </summary>
	public override bool GameOver(bool bNext)
	{
		if(bNext)//START BUTTON
		{
			//m_layeredCharacter캐릭터 지움
			TbWorldManager.WorldManager.CharacterManager.DeleteAllCharacter(false, true);
			//game 이벤트 -> moveTo 다음 페이지 이벤트로 set
			WorldManager.BookManager.CurPageScrt.SetEvent("StoryMove_end");
			//카메라 transform.position 값을 해당 포지션으로 옮김
			Transform endCameraPos = this.transform.FindChild("EndCameraPos");
			WorldManager.CameraManager.SetTransformForInterpolate(endCameraPos);
			WorldManager.CameraManager.FollowSpeed = 5f;
			WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
		}
		else//RESTART BUTTON
		{
			TbWorldManager.WorldManager.CharacterManager.DeleteAllCharacter(false, true);
			//layere만든느 과정을 다시 해줌
			m_bStartInit = true;	// 밖으로 빼두 뎀;
			InitValues();
		}
		
		return bNext;
	}

	public override void OnNoticeEnd()
	{
		if(m_state == STATE.DISPLAY_NOTICE)
		{
			// Stage 1 reaches this path through the notice that CheckSpawnObj shows. The frozen
			// object becomes sliceable only after the player closes that notice.
			m_goCurSpawnObj.GetComponent<TbSlicingObject>().AutoKill = true;
			SetState(STATE.INPUT);
		}
	}

	public override void OnCounterEnd()
	{
		// OnCounterEnd and OnReadyGoEnd both start the next stage, using the m_iCurStage that
		// EndStage has already advanced.
		StartCoroutine(StartStage());
		SetState(STATE.SPAWN_OBJECT);
	}

	public override void OnReadyGoEnd()
	{
		StartCoroutine(StartStage());
		SetState(STATE.SPAWN_OBJECT);
	}

	public override void SetPlay()
	{
		base.SetPlay();

		// Update waits in INTERPOLATE until the camera reaches the game position, and only then
		// throws the first stage's objects.
		SetState(STATE.INTERPOLATE);

		WorldManager.CameraManager.SetTransformForInterpolate(m_goCamGamePos.transform);
		WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;

		m_bIsPlaying = true;

		WorldManager.SoundManager.PlayBGM(WorldManager.BookManager.m_pageBGMLIst[(int)PAGE_NO.MOVE_4], true);
	}
	
	private void Init()
	{
		m_gameUIManager = TbGameUIManager.GameUIManager;
		m_gameUIManager.CurrentGameNo = 5;
		m_gameUIManager.ViewManual(1);

		// The seed is the number of whole seconds since start-up, so two restarts within the same
		// second give the same object sequence.
		Random.seed = (int)Time.time;
		
		CreateCharacters();

		// A restart's Init replaces the camera positions the last Init made.
		if(m_goCamGamePos)
		{
			Destroy(transform.parent.Find("intro Cam Position").gameObject);
			Destroy(m_goCamGamePos);
			Destroy(m_goCamFinalPos);
		}

		// The intro position sits under this object's parent, so the restart branch above finds it
		// there by name. The game and final positions are kept in fields.
		GameObject introPos = new GameObject("intro Cam Position");
		introPos.transform.position = new Vector3(2.275144f, 4.572183f, 9.204364f);
		introPos.transform.eulerAngles = new Vector3(7.367968f, 182.8124f, 0.3609536f);
		introPos.transform.parent = transform.parent;

		GameObject gamePos = new GameObject("Game Cam Position");
		gamePos.transform.position = new Vector3(-2.963544f, 3.071945f, 0.8199515f);
		gamePos.transform.eulerAngles = new Vector3(0f, 86.77906f, 0);
		m_goCamGamePos = gamePos;
		
		GameObject finalPos = new GameObject("Final Cam Position");
		finalPos.transform.position = new Vector3(-1.212f, 3.07f, 4.298f);
		finalPos.transform.eulerAngles = new Vector3(0, 177.4225f, 0);
		m_goCamFinalPos = finalPos;

		m_mainCam = WorldManager.CameraManager.CurrentCamera;
		WorldManager.CameraManager.FollowSpeed = 5f;
		WorldManager.CameraManager.SetTransformForInterpolate(introPos.transform);
		WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;

		GameObject goObjs = transform.FindChild("Objects").gameObject;
		// This replaces the seven-slot array with whatever TbSlicingObject children exist,
		// inactive ones included. SpawnObj indexes 0 to 6, so at least seven are needed.
		m_kitchenObjPrefabArry = goObjs.GetComponentsInChildren<TbSlicingObject>(true);
		m_goTrailer = transform.FindChild("Trailer").gameObject;

		LoadAudio();
	}

	private void LoadAudio()
	{
		// Slot order matters: 0 throw, 1 split, 2 cry, 3 fall. StartStage and SplitSuccess use
		// these indexes. A restart replaces the sources the last call made.
		foreach(AudioSource oldSrc in m_audioSrcArry)
			if(oldSrc) Destroy(oldSrc.gameObject);
		AudioClip newClip = Resources.Load("Audio/EFX/EFX_32") as AudioClip;
		GameObject goAudio = transform.Find("Audio").gameObject;
		GameObject child = new GameObject("throw");
		child.transform.parent = goAudio.transform;
		AudioSource newAudioSrc = child.AddComponent<AudioSource>();
		newAudioSrc.clip = newClip;
		newAudioSrc.volume = 0.5f;
		newAudioSrc.playOnAwake = false;
		m_audioSrcArry[0] = newAudioSrc;

		newClip = Resources.Load("Audio/EFX/EFX_33") as AudioClip;
		child = new GameObject("split");
		child.transform.parent = goAudio.transform;
		newAudioSrc = child.AddComponent<AudioSource>();
		newAudioSrc.clip = newClip;
		newAudioSrc.volume = 0.5f;
		newAudioSrc.playOnAwake = false;
		m_audioSrcArry[1] = newAudioSrc;

		newClip = Resources.Load("Audio/EFX/EFX_34") as AudioClip;
		child = new GameObject("cry");
		child.transform.parent = goAudio.transform;
		newAudioSrc = child.AddComponent<AudioSource>();
		newAudioSrc.clip = newClip;
		newAudioSrc.volume = 0.5f;
		newAudioSrc.playOnAwake = false;
		m_audioSrcArry[2] = newAudioSrc;

		newClip = Resources.Load("Audio/EFX/EFX_70") as AudioClip;
		child = new GameObject("fall");
		child.transform.parent = goAudio.transform;
		newAudioSrc = child.AddComponent<AudioSource>();
		newAudioSrc.clip = newClip;
		newAudioSrc.volume = 0.5f;
		newAudioSrc.playOnAwake = false;
		m_audioSrcArry[3] = newAudioSrc;
	}
	
	private void CreateCharacters()
	{
		// ≪≪≪≪≪ 여기에 사용할 캐릭터들을 생성 ≫≫≫≫≫ //
		//앨리스 생성
		m_alice = WorldManager.CharacterManager.CreateNPCCharacter(2) as TbNPCharacter;
		m_alice.transform.localPosition = Vector3.zero;
		m_alice.transform.parent.name = "Alice_myu";
		m_alice.transform.parent.position = new Vector3(-2.579483f, 0.4528003f, -0.7996483f);
		m_alice.transform.eulerAngles = new Vector3(0f, 29.20335f, 0);
		m_alice.SetAnimation("idle");
		m_alice.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
		//쉐프생성
		m_chef = WorldManager.CharacterManager.CreateNPCCharacter(11) as TbNPCharacter;
		m_chef.transform.localPosition = Vector3.zero;
		m_chef.transform.parent.name = "cook_myu";
		m_chef.transform.parent.position = new Vector3(7.319458f, 0.9013152f, 0.7884842f);
		m_chef.transform.eulerAngles = new Vector3(0, 92.06236f, 0);
		m_chef.SetAnimation("idle");
		m_chef.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);


		//공작의 아기 생성
		m_duke = WorldManager.CharacterManager.CreateNPCCharacter(13) as TbNPCharacter;
		m_duke.transform.localPosition = Vector3.zero;
		m_duke.transform.parent.name = "duke_myu";
		m_duke.transform.parent.position = new Vector3(-4.834904f, 0.6612682f, 1.244187f);
		m_duke.transform.eulerAngles = new Vector3(0, 93.50442f, 0);
		m_duke.SetAnimation("idle_baby");
		m_duke.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
	}
	
	void Update()
	{
		if(m_bStartInit)
		{
			// The return makes the frame that initializes skip the state machine.
			Init();
			m_bStartInit = false;
			return;
		}

		if(m_bIsPlaying)
		{
			switch(m_state)
			{
				case STATE.SPAWN_OBJECT:
					CheckSpawnObj();
					break;

				case STATE.INPUT:
					CheckSpawnObj();
					break;

				case STATE.INTERPOLATE:
					if(WorldManager.CameraManager.m_bFinishToInterpolate)
					{
						// Both the coroutine and the state change start once. Later frames see
						// SPAWN_OBJECT and do not restart the stage.
						StartCoroutine(StartStage());
						SetState(STATE.SPAWN_OBJECT);
					}
					break;
			}
		}
	}
	
	
	public void InitValues()
	{
		m_bIsPlaying = false;
		m_iCurStage = 1;
		// A new list, rather than Clear, drops the references from the last run.
		m_spawnedObjList = new List<GameObject>();
		m_iCutCount = 0;
		m_iScore = 0;
		m_iCutObj  = 0;
		m_iCounter = 3;
		m_fTime = 0f;
	}
	
	private void FixedUpdate()
	{
		if(m_bIsPlaying)
		{
			if(m_spawnedObjList.Count > 0)
			{
				foreach(GameObject go in m_spawnedObjList)
				{
					// Only objects still in flight are in this list, because CheckSpawnObj removes
					// frozen ones and EndStage clears it.
					go.GetComponent<Rigidbody>().AddTorque(Vector3.forward * 5f);
				}
			}
		}
	}

	private IEnumerator StartStage()
	{
		m_chef.SetAnimation("throw_start");
		// The 2.1 second wait lets the throw animation play before the first object leaves.
		yield return new WaitForSeconds(2.1f);
		switch(m_iCurStage)
		{
				case 1:
				case 2:
					m_audioSrcArry[0].Play();
					Shoot( SpawnObj(0) );
					break;
					
				// In stages 3 and 4, each extra throw comes 1.8 seconds after the one before, from
				// positions -1, 0 and 1.
				case 3:
					m_audioSrcArry[0].Play();
					Shoot( SpawnObj(-1) );
					yield return new WaitForSeconds(1f);
					m_chef.SetAnimation("throw_repeat");
					yield return new WaitForSeconds(0.8f);
					m_audioSrcArry[0].Play();
					Shoot( SpawnObj(1 ) );
					break;
					
				case 4:
					m_audioSrcArry[0].Play();
					Shoot( SpawnObj(-1) );
					yield return new WaitForSeconds(1f);
					m_chef.SetAnimation("throw_repeat");
					yield return new WaitForSeconds(0.8f);
					m_audioSrcArry[0].Play();
					Shoot( SpawnObj(0) );
					yield return new WaitForSeconds(1f);
					m_chef.SetAnimation("throw_repeat");
					yield return new WaitForSeconds(0.8f);
					m_audioSrcArry[0].Play();
					Shoot( SpawnObj(1) );
					break;
		}
		yield return new WaitForSeconds(1f);
		m_chef.SetAnimation("stir");
	}

	private void CheckSpawnObj()
	{
		for(int i = 0; i < m_spawnedObjList.Count; i ++)
		{
			GameObject go = m_spawnedObjList[i];
			if(go!= null)
			{
				// Shoot makes an object non-kinematic, so a non-kinematic object is one still in
				// the air. Freezing it below marks it handled.
				if(!go.GetComponent<Rigidbody>().isKinematic)
				{	//날라 가는 중에
					// -1.8 on the local x axis is the line where a thrown object stops in front of
					// the player.
					if(go.transform.localPosition.x < -1.8f )
					{
						go.GetComponent<Rigidbody>().isKinematic = true;
						go.transform.localPosition = new Vector3(-1.8f, go.transform.localPosition.y, go.transform.localPosition.z);
						if(m_iCurStage == 1)
						{
							m_gameUIManager.ViewNotice(0, 0);
							SetState(STATE.DISPLAY_NOTICE);
						}
						else
						{
							// AutoKill goes on the most recently shot object, which is held in
							// m_goCurSpawnObj.
							m_goCurSpawnObj.GetComponent<TbSlicingObject>().AutoKill = true;
							SetState(STATE.INPUT);
						}

						m_spawnedObjList.Remove(go);
					}
				}
			}
		}
	}

	private GameObject SpawnObj(int iPos)
	{
		// The integer overload excludes the upper bound, so the index is 0 to 6 and also becomes
		// ObjType.
		int iIndex = Random.Range(0, 7);

		GameObject goToSpawn = (GameObject)Instantiate(m_kitchenObjPrefabArry[iIndex].gameObject);

		goToSpawn.AddComponent<WorldUvMapper>();
		goToSpawn.transform.parent = m_kitchenObjPrefabArry[iIndex].transform.parent;
		// Every clone starts at the same local point beside its prefab's parent. The throw
		// direction comes only from GeneratedPos in Shoot.
		goToSpawn.transform.localPosition = new Vector3(6.750713f, 2.938818f, -4.163163f);
		TbSlicingObject checkCut = goToSpawn.GetComponent<TbSlicingObject>();
		checkCut.ChefGame = this;
		checkCut.IsSplit = false;
		checkCut.GeneratedPos = iPos;
		checkCut.GeneratedAngle_Z = 10f;
		checkCut.GeneratedAngle_Y = 40f;
		checkCut.InitSpeed = 7.7f;
		checkCut.ObjType = iIndex;
		goToSpawn.SetActive(true);
		goToSpawn.collider.enabled = true;

		m_spawnedObjList.Add(goToSpawn);
		return goToSpawn;
	}

	private void Shoot(GameObject go)
	{
		TbSlicingObject toShoot = go.GetComponent<TbSlicingObject>();
		int iPos = toShoot.GeneratedPos;
		float fAngle = toShoot.GeneratedAngle_Z;
		float fAngleY = toShoot.GeneratedAngle_Y;
		float fInitSpeed = toShoot.InitSpeed;
		go.GetComponent<Rigidbody>().useGravity = true;
		go.GetComponent<Rigidbody>().isKinematic = false;
		// The base impulse is (-7.7, 5.775, 0) at speed 7.7. Position -1 adds 1.3 on z, position 1
		// adds 0.5, and position 0 adds 1. So position -1 launches at (-7.7, 5.775, 1.3).
		Vector3 vImpulse = new Vector3(-1f, 0.75f, 0f) * fInitSpeed;
		if(iPos < 0)
		{
			vImpulse += new Vector3(0, 0, 1.3f);
		}
		else if(iPos > 0)
		{
			vImpulse += new Vector3(0, 0, 0.5f);
		}
		else
		{
			vImpulse += new Vector3(0, 0, 1);
		}

		go.GetComponent<Rigidbody>().AddForce(vImpulse, ForceMode.Impulse);
		m_goCurSpawnObj = go;
	}

	private void EndStage(bool bSuccess)
	{

		m_spawnedObjList.Clear();

		// m_iCurStage still increments after EndGame, so it ends at 5.
		if(m_iCurStage == 4)
		{
			EndGame();
		}
		m_iCurStage ++ ;
	}

	private void EndGame()
	{
		m_alice.transform.parent.position = new Vector3(2.0198f, 0.432609f, -2.04476f);
		m_alice.transform.eulerAngles = new Vector3(0, 342, 0);

		m_duke.transform.parent.position = new Vector3(-2.80576f, 0.6638f, -1.986f);
		m_duke.transform.eulerAngles = new Vector3(0, 4.75f, 0);

		WorldManager.CameraManager.SetTransformForInterpolate(m_goCamFinalPos.transform);
		WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;

		// The highest score is 7, one per object across the stages. A score of 4 or more wins.
		if (m_iScore < 4)
		{
			m_alice.SetAnimation("lose");
			m_duke.SetAnimation("shake_baby");
			m_gameUIManager.ViewFinalResult(false);
		}
		else
		{
			m_alice.SetAnimation("win");
			m_duke.SetAnimation("idle_baby");
			m_gameUIManager.ViewFinalResult(true);
		}

		//버섯 넣어주음
		if(m_iScore > 5)
		{	//다 먹음

			TbWorldManager.WorldManager.BookManager.SetMushroom(3);
		}
		else if(m_iScore > 3)
		{	//머거따

			TbWorldManager.WorldManager.BookManager.SetMushroom(2);
		}
		else
		{	//안 머거따

			TbWorldManager.WorldManager.BookManager.SetMushroom(1);
		}
	}


	public void AddCount(bool bIsCut)
	{
	}

	public void SetState(STATE state)
	{
		m_state = state;
	}

	public void SplitSuccess(GameObject go, bool bSuccess)
	{
		// Every result counts toward finishing the stage, whether the cut succeeded or failed.
		// Only a success raises the score.
		m_iCutObj ++;
		if(bSuccess)
		{
			++ m_iScore;
			m_audioSrcArry[1].Play();
		}
		else
		{
			// On a failure, the fall clip plays after 0.5 s and the cry after 0.7 s.
			m_audioSrcArry[3].PlayDelayed(0.5f);
			m_audioSrcArry[2].PlayDelayed(0.7f);
		}

		switch(m_iCurStage)
		{
				case 1:
				case 2:
					// Each stage ends when its count reaches the number of objects StartStage
					// threw: 1, 1, 2 or 3.
					if(m_iCutObj == 1)
					{
						m_iCutObj = 0;
						m_iCounter = 3;
						EndStage(true);
						m_gameUIManager.ViewReadyGo();
						SetState(STATE.WAIT);
					}
					break;
					
				case 3:
					if(m_iCutObj == 2)
					{
						m_iCutObj = 0;
						m_iCounter = 3;
						EndStage(true);
						m_gameUIManager.ViewReadyGo();
						SetState(STATE.WAIT);
					}
					break;
					
				case 4:
					if(m_iCutObj == 3)
					{
						m_iCutObj = 0;
						m_iCounter = 3;
						EndStage(true);
						// Stage 4 has no Ready-Go, so OnReadyGoEnd never starts a fifth stage.
						SetState(STATE.DISPLAY_FINALSCORE);
					}
					break;
		}
	}

	void On_TouchDown( Gesture gesture )
	{
		if(!m_bIsPlaying)	return;

		if(m_state == STATE.INPUT)
		{
			// A z of 0.1 places the trailer 0.1 units in front of the UI camera, under the touch
			// point.
			m_goTrailer.transform.position = WorldManager.UIManager.UICamera.ScreenToWorldPoint(new Vector3(gesture.position.x, gesture.position.y, 0.1f));
		}
	}
	
	
	void OnEnable()
	{ 
		// Subscribing in OnEnable and unsubscribing in both OnDisable and OnDestroy keeps a
		// disabled or destroyed object from receiving touches.
		EasyTouch.On_TouchDown += On_TouchDown;
	} 
	
	void OnDisable()
	{
		UnsubscribeEvent();
	} 
	
	void OnDestroy()
	{ 
		// Important ! Unsubscribe to the events when your MonoBehavior is destroyed.
		UnsubscribeEvent();
	} 
	
	void UnsubscribeEvent()
	{
		EasyTouch.On_TouchDown -= On_TouchDown;
	} 
}
