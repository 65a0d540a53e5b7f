/*
 * Drives the scene camera for a page through TbWorldManager's camera manager. On page 1,
 * StartCamera builds a waypoint path from the numbered children of the object tagged StartCamera.
 * On other pages it has the manager create that page's scene camera, and EndCamera later creates
 * the page -1 camera. CheckCamera copies a control point's camera settings into the manager and
 * picks a CAMERA_STATE, and CheckFinishToInterpolate is polled each frame. Both use the reference
 * cached in Init, so Start must run before either is called.
 */
using UnityEngine;
using System.Collections.Generic;


public class TbCameraSceneControl : MonoBehaviour
{
	private TbNPCControlPoint m_curWayPoint = null;
	
	//Getter/Setter
	public TbNPCControlPoint CameraCurWayPoint { set { m_curWayPoint = value; } }


	private TbCameraManager m_cameraScrt = null;
	private int m_iCurPage = 0;

	private List<Vector3> m_vPositionList = null;
	// Use this for initialization
	void Start () {

		Init();
	}

	void Init()
	{
		m_cameraScrt = TbWorldManager.WorldManager.CameraManager;
		m_iCurPage = 0;


		m_vPositionList = new List<Vector3>();
	}


	public void StartCamera(int iPage)
	{
		m_iCurPage = iPage;

		if(m_iCurPage == 1)						//1페이지에서만 하는 방식
		{

			GameObject obj = GameObject.FindGameObjectWithTag("StartCamera");

			// GetComponentsInChildren includes the StartCamera object's own Transform, so Length
			// is one more than the number of children.
			Transform[] childList = obj.transform.GetComponentsInChildren<Transform>();

			// Looks up children named exactly "1", "2", and so on up to Length, so positions are
			// added in numeric name order whatever the hierarchy order, and a missing number is
			// skipped. Example: children named 2, 1 and 3 give Length 4, so i runs from 1 to 4.
			// The positions of 1, 2 and 3 are added, and 4 matches nothing.
			for(int i = 1; i < childList.Length + 1; ++i)
			{

				foreach(Transform child in childList)
				{
					if(i.ToString() == child.name)
					{
						m_vPositionList.Add(child.position);

						break;
					}

				}
			}


			TbWorldManager.WorldManager.CameraManager.SetPositionArray(m_vPositionList);

			TbWorldManager.WorldManager.CameraManager.Mode = CAMERA_MODE.TARGET;
			TbWorldManager.WorldManager.CameraManager.Target = GameObject.FindGameObjectWithTag("Target");
			TbWorldManager.WorldManager.CameraManager.FollowSpeed = 4;
			TbWorldManager.WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE_THROUGH;


		}else
		{
			// On other pages the camera for page -1 is removed and one for this page is created
			// before interpolation starts.
			TbWorldManager.WorldManager.CameraManager.DeleteTbCameraForScene(-1);
			TbWorldManager.WorldManager.CameraManager.CreateTbCameraForScene(m_iCurPage, 0);
			// CameraState.INTERPOLATE로 설정;

			TbWorldManager.WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE;
		
		}	
		
	}

	public void EndCamera(int iPage)
	{		
		//이게 실행이 되는 페이지의 카메라가 설정해둔 카메라가 맞을 때만 실행 시키는걸로..  stop해준다.

		Debug.Log("iPage ; " + iPage );

		// The scene camera is deleted only if iPage is the page StartCamera last set; the page -1
		// camera is created in every case.
		if(m_iCurPage == iPage)
		{
			TbWorldManager.WorldManager.CameraManager.DeleteTbCameraForScene(iPage);	
		}

			
        TbWorldManager.WorldManager.CameraManager.CreateTbCameraForScene(-1, 0);
        TbWorldManager.WorldManager.CameraManager.CameraState = CAMERA_STATE.INTERPOLATE;
	}

	public void CheckCamera(TbNPCControlPoint wayPoint)
	{
		Debug.Log("Invoke Camera");

		int cameraMode = 0;
		int followType = 0;		

		float cameraDis = 0, cameraSpeed = 0, cameraHeight = 0;
		
		// A null waypoint leaves the camera untouched, and modes outside 1 to 6 fall through the
		// switch without change.
		if(wayPoint != null)
		{
			cameraMode = wayPoint.m_iCameraMode;

            if (cameraMode == 1)
            {
                followType = wayPoint.m_iFollowType;
                cameraDis = wayPoint.m_fCameraDis;
                cameraSpeed = wayPoint.m_fCameraSpeed;
                cameraHeight = wayPoint.m_fCameraHeight;

                // The follow target is either the cameraDummy child of the waypoint's character or
                // the character itself.
                if (wayPoint.m_bFollowDummy)
                    m_cameraScrt.Target = wayPoint.m_character.transform.FindChild("cameraDummy").gameObject;
                else
                    m_cameraScrt.Target = wayPoint.m_character.gameObject;

            }
            else if (cameraMode == 2)
            {
                cameraSpeed = wayPoint.m_fCameraSpeed;

                // A zero speed on the waypoint means the default of 1.5 is used; mode 6 applies
                // the same rule.
                if (cameraSpeed == 0)
                    cameraSpeed = 1.5f;
            }
            else if (cameraMode == 3 || cameraMode == 6)
            {
                if (wayPoint.m_CameraTarget != null)
                {
                    TbNPCControlPoint target = wayPoint.m_CameraTarget.transform.GetComponent<TbNPCControlPoint>();

                    // With the look-at flag set and a TbNPCControlPoint on the camera target, that
                    // point's character is targeted. With no camera target at all, the waypoint's
                    // own character is used.
                    if (wayPoint.m_bIsCameraLookAtCharacter && target != null)
                        m_cameraScrt.Target = target.m_character.gameObject;
                    else
                        m_cameraScrt.Target = wayPoint.m_CameraTarget;
                }
                else
                {
                    m_cameraScrt.Target = wayPoint.m_character.gameObject;

                }

                if (cameraMode == 6)
                {
                    cameraSpeed = wayPoint.m_fCameraSpeed;

                    if (cameraSpeed == 0)
                        cameraSpeed = 1.5f;
                }
            }		
			
			switch(cameraMode)
			{
			//follow
			case 1:
				m_cameraScrt.FollowDis = cameraDis;
				m_cameraScrt.FollowType = followType;
				m_cameraScrt.FollowSpeed = cameraSpeed;
				m_cameraScrt.FollowHeight = cameraHeight;
				
				m_cameraScrt.CameraState = CAMERA_STATE.FOLLOW;
				break;

			case 2:
				m_cameraScrt.FollowSpeed = cameraSpeed;
				m_cameraScrt.SetTransformForInterpolate(wayPoint.m_cameraTrans);
				m_cameraScrt.CameraState = CAMERA_STATE.INTERPOLATE_TRANSFORM;
				break;
			case 3:
				m_cameraScrt.CameraState = CAMERA_STATE.INTERPOLATE_TARGET_CHANGE;
				break;
			// Mode 4 changes nothing; mode 3 above sets only the target and keeps the current
			// follow speed.
			case 4:
				break;
			case 5:
				m_cameraScrt.CameraState = CAMERA_STATE.NONE;	
				break;

            case 6:
                m_cameraScrt.FollowSpeed = cameraSpeed;
                m_cameraScrt.SetTransformForInterpolate(wayPoint.m_cameraTrans);
                m_cameraScrt.CameraState = CAMERA_STATE.INTERPOLATE_WITH_TARGETTING;
                break;

			}
		}
	}

	//-- Page Control에서 사용
	//pageControl update에서 실행시키세요.
	public bool CheckFinishToInterpolate()
	{
		// True only when the manager reports the interpolation finished and its state is back to
		// NONE; either condition alone returns false.
		if(m_cameraScrt.m_bFinishToInterpolate == true	&&
		   m_cameraScrt.CameraState == CAMERA_STATE.NONE)
			return true;
		else
			return false;
	}
}
