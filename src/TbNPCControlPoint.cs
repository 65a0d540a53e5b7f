using UnityEngine;
using System.Collections.Generic;

public class TbNPCControlPoint : MonoBehaviour
{
	public enum NPC_EFFECT
	{
		NONE = 0,
		SCALE,
		REVERT,
		SCALE_MOVE,
	};

	public int m_characterID;
	public string m_strMotion; 
	public float m_fTime;
	public float m_fCrowdStartTime;
	public bool m_bStand; 
	public TbNPCControlPoint m_waitWayPoint; 
	public List<TbNPCControlPoint> m_additionalWaitWayPointList; // additional wait waypoint list
	public Transform m_target; //캐릭터 바라보는거
	public bool m_bISCharLookAtOtherChar = false; 
	public GameObject m_CameraTarget;//카메라 타겟...
	public bool m_bIsCameraLookAtCharacter;// 만약 움직이는 캐릭터 타겟이라면...
	public TbNPCControlPoint m_next; 
	public List<string> m_strText; //자막출력 21-08-2013 이미지 출력부분 확장
	public TbNPCharacter m_character; 
	public bool m_bCrowd;
	public bool m_bOnVisibleCharAtStart; 
	public bool m_bOffItem;
	public UnityEngine.AudioClip m_script; //음성 음향
	public NPC_EFFECT m_npcEffect = NPC_EFFECT.NONE;
	public float m_npcEffectSize;
	public int m_iCameraMode;
	public int m_iFollowType;
	public float m_fCameraDis;
	public float m_fCameraSpeed;
	public float m_fCameraHeight;
	public bool m_bPauseSoundScript;
	public bool m_bPlayAgain;
	public bool m_bFollowDummy;// 카메라가 캐릭터 말고 더미를 따라가게 수정 ( 공중에 떠있을때 카메라가 따라가도록 요청 )
	public Transform m_cameraTrans; //17/04 NPC모드일 경우 카메라가 캐릭터 이동경로에 따라 자동으로 이동하도록....

	public Vector3 m_vDirection = Vector3.zero;

	/// <summary>
	/// Red marks crowd points, yellow stand points and cyan walking points.
	/// </summary>
	void OnDrawGizmos ()
	{	
		//cube로 표시
		if (m_bCrowd)
			Gizmos.color = Color.red;
		else if (m_bStand)
			Gizmos.color = Color.yellow;
		else
			Gizmos.color = Color.cyan; 

		Gizmos.DrawCube (transform.position, Vector3.one * 0.3f);

		if (!m_bCrowd && m_next) {
			if (!m_bStand) {
				TbNPCControlPoint tempPoint = m_next;
				// The blue line skips a chain of stand points to the next walking point, or to the
				// chain's last point.
				while (tempPoint.m_bStand && tempPoint.m_next != null) {
					tempPoint = tempPoint.m_next;
				}
				Gizmos.color = Color.blue;
				
				Gizmos.DrawLine (transform.position, tempPoint.transform.position);

				// The green line marks a direct link to an adjacent stand point.
				if (m_next.m_bStand) {
					Gizmos.color = Color.green;
					Gizmos.DrawLine (transform.position, m_next.transform.position);
				}
			} else if(m_next != null && m_next.m_bStand) {
				Gizmos.color = Color.green;
				Gizmos.DrawLine (transform.position, m_next.transform.position);
			}

		}
	}

	void Start ()
	{
		//20 08 2013 NPC 캐릭터 초기화... (크라우드 타입)
		if (m_bCrowd) {
			// Only crowd points create their own NPC here.
			m_character = TbWorldManager.WorldManager.CharacterManager.CreateNPCCharacter (m_characterID) as TbNPCharacter;
			Debug.Log ("Create NPC");
		}
	}

	//21 08 2013 실제 캐릭터의 가시성 문제를 효율적으로 처리하도록 추가.
	public void SetVisibleCharacter (bool bOnVisible)
	{
		// Visibility is toggled on the prefab root, the same object the manager parks and hides.
		if (m_character != null) {
			m_character.transform.parent.gameObject.SetActive (bOnVisible); //m_character 의 부모 오브젝트에 대한 가시성 처리
		} else {
			Debug.Log ("No Character");
			return;
		}
	}
	
}
