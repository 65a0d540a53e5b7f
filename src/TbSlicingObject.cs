using UnityEngine;

/// <summary>
/// A kitchen object thrown by TbChefGame. Once it has been frozen in front of the player
/// (kinematic) and the game is in INPUT, a finger stroke that passes over it and off it again cuts
/// it in two; the hit test is a ray from the current camera against its collider, sampled along
/// the stroke so a fast swipe is not missed. Left uncut for AUTO_KILL_TIME after AutoKill is set,
/// it drops. Either way ChefGame.SplitSuccess is called once.
/// </summary>
public class TbSlicingObject : MonoBehaviour
{
	//==========≫ Variables ≪==========//
	private const float AUTO_KILL_TIME = 1.5f;		// seconds from AutoKill to the drop
	private const float STROKE_STEP = 8f;			// pixels between hit tests along a stroke
	private const float PIECE_IMPULSE = 1.5f;

	private TbChefGame m_chefGame;
	private bool m_bIsSplit;
	private int m_iGeneratedPos;
	private float m_fGeneratedAngle_Z;
	private float m_fGeneratedAngle_Y;
	private float m_fInitSpeed;
	private int m_iObjType;

	private bool m_bAutoKill;
	private float m_fKillTime;
	private bool m_bDone;			// cut or dropped: SplitSuccess has been sent

	private bool m_bOver;			// the current stroke has passed over the object
	private Vector2 m_vLastPos;

	public TbChefGame ChefGame
	{
		get { return m_chefGame; }
		set { m_chefGame = value; }
	}

	public bool IsSplit
	{
		get { return m_bIsSplit; }
		set { m_bIsSplit = value; }
	}

	/// <summary>
	/// Throw lane: -1, 0 or 1.
	/// </summary>
	public int GeneratedPos
	{
		get { return m_iGeneratedPos; }
		set { m_iGeneratedPos = value; }
	}

	public float GeneratedAngle_Z
	{
		get { return m_fGeneratedAngle_Z; }
		set { m_fGeneratedAngle_Z = value; }
	}

	public float GeneratedAngle_Y
	{
		get { return m_fGeneratedAngle_Y; }
		set { m_fGeneratedAngle_Y = value; }
	}

	public float InitSpeed
	{
		get { return m_fInitSpeed; }
		set { m_fInitSpeed = value; }
	}

	/// <summary>
	/// Index of the prefab it was made from (0 to 6).
	/// </summary>
	public int ObjType
	{
		get { return m_iObjType; }
		set { m_iObjType = value; }
	}

	/// <summary>
	/// Setting it true starts the AUTO_KILL_TIME countdown to the drop.
	/// </summary>
	public bool AutoKill
	{
		set
		{
			m_bAutoKill = value;
			m_fKillTime = 0f;
		}
	}

	//==========≫ Functions ≪==========//
	void Update()
	{
		if (m_bAutoKill && !m_bDone)
		{
			m_fKillTime += Time.deltaTime;
			if (m_fKillTime > AUTO_KILL_TIME)
			{
				Drop();
			}
		}
	}

	/// <summary>
	/// Only the frozen object can be cut: one still flying is listed by TbChefGame, which pushes it
	/// every physics step.
	/// </summary>
	private bool CanCut()
	{
		return m_chefGame != null && !m_bDone && m_chefGame.State == TbChefGame.STATE.INPUT
			&& rigidbody.isKinematic;
	}

	private void Drop()
	{
		m_bDone = true;
		rigidbody.isKinematic = false;
		rigidbody.useGravity = true;
		gameObject.AddComponent<TbChefObjDestroyer>();
		m_chefGame.SplitSuccess(gameObject, false);
	}

	/// <summary>
	/// Two copies, each halved along the cut's normal, fall apart; the object itself goes.
	/// vNormal is in world space, across the stroke in the camera's plane.
	/// </summary>
	private void Cut(Vector3 vNormal)
	{
		m_bDone = true;
		m_bIsSplit = true;

		Vector3 vLocalNormal = transform.InverseTransformDirection(vNormal);
		int iAxis = 0;
		for (int i = 1; i < 3; i++)
		{
			if (Mathf.Abs(vLocalNormal[i]) > Mathf.Abs(vLocalNormal[iAxis]))
			{
				iAxis = i;
			}
		}

		for (int iSide = -1; iSide <= 1; iSide += 2)
		{
			GameObject goPiece = (GameObject)Instantiate(gameObject);
			// The copy of this script is done already; it is removed so it never acts.
			Destroy(goPiece.GetComponent<TbSlicingObject>());
			goPiece.transform.parent = transform.parent;
			goPiece.transform.position = transform.position;
			goPiece.transform.rotation = transform.rotation;
			Vector3 vScale = transform.localScale;
			vScale[iAxis] *= 0.5f;
			goPiece.transform.localScale = vScale;
			goPiece.collider.enabled = false;

			Rigidbody rb = goPiece.rigidbody;
			rb.isKinematic = false;
			rb.useGravity = true;
			rb.AddForce(vNormal * (iSide * PIECE_IMPULSE), ForceMode.Impulse);

			goPiece.AddComponent<TbChefObjDestroyer>();
		}

		m_chefGame.SplitSuccess(gameObject, true);
		Destroy(gameObject);
	}

	private bool IsHit(Camera cam, Vector2 vScreenPos)
	{
		Ray ray = cam.ScreenPointToRay(vScreenPos);
		RaycastHit hit;
		return collider.Raycast(ray, out hit, 1000f);
	}

	/// <summary>
	/// Hit-tests the stroke from vFrom to vTo every STROKE_STEP pixels. Leaving the object after
	/// having been over it cuts it.
	/// </summary>
	private void Trace(Vector2 vFrom, Vector2 vTo)
	{
		m_vLastPos = vTo;
		if (!CanCut())
		{
			m_bOver = false;
			return;
		}

		Camera cam = m_chefGame.WorldManager.CameraManager.CurrentCamera;
		float fLength = (vTo - vFrom).magnitude;
		int iSteps = Mathf.Max(1, Mathf.CeilToInt(fLength / STROKE_STEP));
		for (int i = 1; i <= iSteps; i++)
		{
			Vector2 vPos = Vector2.Lerp(vFrom, vTo, (float)i / iSteps);
			if (IsHit(cam, vPos))
			{
				m_bOver = true;
			}
			else if (m_bOver)
			{
				m_bOver = false;
				Vector2 vDir = (vTo - vFrom).normalized;
				Vector3 vNormal = (cam.transform.right * (-vDir.y) + cam.transform.up * vDir.x).normalized;
				Cut(vNormal);
				return;
			}
		}
	}

	void On_TouchStart(Gesture gesture)
	{
		m_bOver = false;
		m_vLastPos = gesture.position;
		// A stroke may begin on the object.
		Trace(gesture.position, gesture.position);
	}

	void On_TouchDown(Gesture gesture)
	{
		Trace(m_vLastPos, gesture.position);
	}

	void On_TouchUp(Gesture gesture)
	{
		Trace(m_vLastPos, gesture.position);
		m_bOver = false;
	}

	void OnEnable()
	{
		EasyTouch.On_TouchStart += On_TouchStart;
		EasyTouch.On_TouchDown += On_TouchDown;
		EasyTouch.On_TouchUp += On_TouchUp;
	}

	void OnDisable()
	{
		UnsubscribeEvent();
	}

	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	void UnsubscribeEvent()
	{
		EasyTouch.On_TouchStart -= On_TouchStart;
		EasyTouch.On_TouchDown -= On_TouchDown;
		EasyTouch.On_TouchUp -= On_TouchUp;
	}
}
