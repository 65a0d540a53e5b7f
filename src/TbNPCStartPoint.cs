using UnityEngine;

public class TbNPCStartPoint : MonoBehaviour
{
	public int m_iCharacterID; 
	public TbNPCharacter m_character;
	public float m_fStartTime;
	public TbNPCControlPoint m_head; 

	[HideInInspector]
	public TbNPCControlPoint m_tail;
	public Vector3 m_vDirection; //원점
	public TbNPCControlPoint m_curWayPoint; 
	public string m_strSoundScriptName; 
	//StandPoint 전용 카메라 처리
	private TbCameraSceneControl m_cameraControlScrt;
	public bool m_bOnVisibleCharAtStart = true; //스타트 포인트에서 가시성 여부 결정.
	public TbCameraSceneControl CameraControlScrt {
		set { m_cameraControlScrt = value; }
	}

	//=================
	//	Mono Func
	//=================
	void OnDrawGizmos ()
	{
		// The start point is drawn as a red wire cube.
		Gizmos.color = Color.red; 
		Gizmos.DrawWireCube (transform.position, Vector3.one * 0.3f); //스타트 포인트 와이어프레임으로 렌더링.
		// When the head is a stand point, the blue line runs past the stand chain after it.
		if (m_head != null && m_head.m_bStand && m_head.m_next) {
			TbNPCControlPoint tempPoint = m_head.m_next;
			while (tempPoint.m_bStand && tempPoint.m_next != null) {
				tempPoint = tempPoint.m_next;
			}
			//src, dest <- 포인트끼리 연결
			Gizmos.color = Color.blue;
			Gizmos.DrawLine (transform.position, tempPoint.transform.position);
		}
	}

	//=================
	//	Custom Func
	//=================
	public void CreateStartPointCharacter ()
	{
		// The manager may hand back a reused pooled character, so pose and scale are reset and the
		// per-page ones reapplied here. Page 2 gets a falling pose tilted 15 degrees, and page 7 is
		// scaled 3x.
		m_character = TbWorldManager.WorldManager.CharacterManager.CreateNPCCharacter (m_iCharacterID) as TbNPCharacter;  //NPC Character 생성!
		// Returns this component, so the character can report waypoint changes back here.
		m_character.m_StartPoint = transform.GetComponent<TbNPCStartPoint> (); //자신을 넘겨줌...
		
		if (!m_bOnVisibleCharAtStart) {
			m_character.transform.parent.gameObject.SetActive(m_bOnVisibleCharAtStart);
		}
		m_tail = null;
		m_character.transform.localRotation = Quaternion.identity;
		m_character.transform.localScale = Vector3.one;

		if (TbWorldManager.WorldManager.BookManager.CurPage == 2) {
			m_character.SetAnimation("falling", 1f, false);
			m_character.transform.localRotation = Quaternion.AngleAxis (15f, Vector3.right);
		} 
		else if(TbWorldManager.WorldManager.BookManager.CurPage == 7)
		{
			m_character.transform.localScale = new Vector3(3, 3, 3);
		}
	}


	/// <summary>
	/// m_cameraControlScrt must be set through CameraControlScrt first. m_strText must not be null.
	/// When there is text, the parent must have a TbTalkingController.
	/// </summary>
	public void OnChangeWayPoint (TbNPCControlPoint waypoint)
	{		
		Debug.Log ("WayPoint Changed");
		Debug.Log ("way Point : " + waypoint);
		m_curWayPoint = waypoint;

		//(1페이지) 다운로드 경로가 바뀌는 관계로 추가적인 코드 작성...
		if(waypoint.name == "26_DodoBird_draw")
		{
			// FindWithTag returns one active tagged object or null, so both lookups are checked.
			GameObject goTrack = GameObject.FindWithTag("Track");
			
			if(goTrack)
			{
				Renderer renderer = goTrack.GetComponent<Renderer>();
				
				if(renderer)
				{
					renderer.enabled = true;	
				}
			}
		}
	
		//카메라 조작 처리 NPC 모드 예외 제거
		m_cameraControlScrt.CheckCamera (m_curWayPoint);
		
		// The controller receives the new waypoint before StartTalking reads it.
		TbTalkingController talkingController = transform.parent.GetComponent<TbTalkingController>(); 
		TbCharacterTalk talking = m_character.GetComponent<TbCharacterTalk>();

		if (talkingController != null) {
			talkingController.m_curWayPoint = waypoint;
		}

		//페이지 이동시 사운드 버그 수정...
		if (waypoint.m_bPauseSoundScript && m_strSoundScriptName != null) {
			// m_strSoundScriptName holds the last voice clip played from a waypoint, so pause and
			// resume act on that clip.
			TbWorldManager.WorldManager.SoundManager.Pause (m_strSoundScriptName);
		}
		
		//페이지 이동시 사운드 버그 수정...
		if (waypoint.m_bPlayAgain && m_strSoundScriptName != null) {
			TbWorldManager.WorldManager.SoundManager.PlayCont (m_strSoundScriptName);
		}

		// A waypoint with text starts a talk and its voice clip. An empty one ends a talk only if
		// one is running.
		if (waypoint.m_strText.Count != 0) { //문구가 있는 경우
			Debug.Log ("Start Talking Invoked");
			talkingController.StartTalking (talking);

			//스크립트 중 음성 포함 되도록
			if (waypoint.m_script != null) { //caption script sound "NPC"
				TbWorldManager.WorldManager.SoundManager.Play (waypoint.m_script, false);
				m_strSoundScriptName = waypoint.m_script.name;			
			}
		} else if (talking.IsTalking) {
			Debug.Log ("End Talking Invoked");
			talkingController.EndTalking (talking);
		}
	}

	public void SetVisibleCharacter (bool bOnVisible)
	{	
		if (m_character != null) {
			m_character.transform.parent.gameObject.SetActive (bOnVisible);  //실제 캐릭터의 모델이 속해 있는 프리팹의 부모 오브젝트의 가시성 처리
		} else {
			Debug.Log ("No Character");
			return;
		}
	}
	
}
