/*
 * Plays the animation of its first child and fires configured effector effects at the start, at a
 * set time near the end, and when the user clicks one of its colliders. Depending on the mode, a
 * hit either spawns animated copies of this object or starts the touch effect mapped to the hit
 * effector, and it can also emit a particle at the click point.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Start and ending effects fall back to this effector when none is set, and ObjectHit
/// relies on it.
/// </summary>
[RequireComponent(typeof(TbIllustEffector))]
public class TbIllustFBXObject : MonoBehaviour {

	public enum FBX_EFFECT
	{
		NONE,
		FBX_COPY
	}

	[SerializeField]
	private FBX_EFFECT	m_FBXEffect;
	/// <summary>
	/// Number of copies this instance has made; reset to 0 in Init.
	/// </summary>
	int m_iCopyCnt = 0;
	[SerializeField]
	private int		m_iMaxCopy;
	private GameObject m_goFBX;

	private bool m_bInit = false;
	public TbIllustEffectMap  StartingEffect;							// offer animation start with effect
	public float              EndingEffectStartTime;					// Ending effect start time
	public TbIllustEffectMap  EndingEffect;								// Play effect after end of animation
	
	/// <summary>
	/// True from Play until the ending effect starts or turns out to be NONE; while it is true,
	/// Update accumulates m_fPlayingTime.
	/// </summary>
	private bool m_bPlaying = false;
	private float m_fPlayingTime = 0;
	
	private Collider[]	m_colliderArray;
	private Camera		m_camera;
	private Camera		m_particleCamera;
	
	
	[SerializeField]
	private string		m_strAnimationName;
	[SerializeField]
	private List<TbIllustEffectMap>		m_objectTouchEffect = null;				// when object is touched effector play
	[SerializeField]
	private GameObject m_goTouchEffectPref = null;							// prefab of the touch effect
	private TbIllustMagicTouchEffect m_touchEffect = null;					// when mouse click, particle is created
	
	
	// Use this for initialization
	void Start () {
	}

	public FBX_EFFECT FBXEffect
	{
		set
		{
			m_FBXEffect = value;
		}
	}
	
	public int MaxCopy
	{
		set
		{
			m_iMaxCopy = value;
		}
	}
	
	// Update is called once per frame
	void Update () {
		if (m_bInit)
		{
			// when mouse clicked
			if (Input.GetMouseButtonDown(0))
			{
				string strLastHitted;
					
				if (ObjectHit(Input.mousePosition, out strLastHitted))
				{
					// m_FBXEffect
					if (m_FBXEffect == FBX_EFFECT.FBX_COPY)
					{
						// Copies are made up to m_iMaxCopy. The click that reaches the limit
						// switches the mode to NONE, so that same click already falls through to
						// the touch effects below.
						if (m_iCopyCnt < m_iMaxCopy)
						{
							ObjectCopy();
							m_iCopyCnt++;
						}
						else
						{
							m_FBXEffect = FBX_EFFECT.NONE;
						}
					}
					
					if (m_FBXEffect == FBX_EFFECT.NONE && m_objectTouchEffect != null)
					{
						int numEffect = m_objectTouchEffect.Count;

						for (int i= 0;i<numEffect;i++)
						{
							// The hit effector's GameObject name selects the touch effect, and the
							// first matching entry wins.
							if (strLastHitted.CompareTo(m_objectTouchEffect[i].EffectorObject.name) == 0)
							{
								m_objectTouchEffect[i].EffectorObject.StartEffect(m_objectTouchEffect[i].Effect, m_objectTouchEffect[i].EffectDuration, m_objectTouchEffect[i].Loop, m_objectTouchEffect[i].ForceStart);
								break;
							}						
						}
					}
					
					if (m_touchEffect != null)
					{
						Vector3 vConverted = m_particleCamera.ScreenToWorldPoint(Input.mousePosition);
						
						m_touchEffect.TouchEffect(vConverted);
					}
				}

			}
			
			if (m_bPlaying)
			{
				if (EndingEffect.Effect == ILLUST_EFFECT.NONE)
					m_bPlaying = false;
					
				// Fires the ending effect once play time passes EndingEffectStartTime, using this
				// object's own effector when none is set.
				if (EndingEffectStartTime < m_fPlayingTime)
				{
					if (EndingEffect.EffectorObject == null)
						EndingEffect.EffectorObject = this.gameObject.GetComponent<TbIllustEffector>();
						
					EndingEffect.EffectorObject.StartEffect(EndingEffect.Effect, EndingEffect.EffectDuration, EndingEffect.Loop, EndingEffect.ForceStart);
					m_bPlaying = false;
				}
				
				m_fPlayingTime += Time.deltaTime;
			}
		}
	}
	
	void Awake()
	{
		Init();
	}
	private void Init()
	{
		m_goFBX = this.transform.GetChild(0).gameObject;
		
		// A start time of zero means the ending effect starts 0.1 s before the clip ends.
		if (EndingEffectStartTime == 0)
			EndingEffectStartTime = m_goFBX.animation.clip.length - 0.1f;
			
		// initialize variables
		m_colliderArray = this.transform.GetComponentsInChildren<Collider>();
			
		// Clicks are ray-tested from this camera, while touch particles are placed with the UI
		// camera.
		m_camera = GameObject.FindGameObjectWithTag("2DScene").transform.FindChild("2DScene Camera").camera;
		
		
		m_particleCamera = TbWorldManager.WorldManager.UIManager.m_UICamera;
		m_iCopyCnt = 0;
		
		if (m_goTouchEffectPref)
		{
			GameObject goEffect = Instantiate(m_goTouchEffectPref) as GameObject;
			m_touchEffect = goEffect.GetComponent<TbIllustMagicTouchEffect>();
			goEffect.transform.parent = this.transform.parent;
		}

		m_bInit = true;
	}
	
	public void Play()
	{
		if (!m_bInit)
			Init();
			
		if (m_goFBX)
		{
			m_goFBX.animation.Play(m_strAnimationName);
			m_bPlaying = true;
			m_fPlayingTime = 0;
		}

		
		// starting effect
		if (StartingEffect.Effect != ILLUST_EFFECT.NONE)
		{
			if (StartingEffect.EffectorObject == null)
				StartingEffect.EffectorObject = this.gameObject.GetComponent<TbIllustEffector>();
		
			StartingEffect.EffectorObject.StartEffect(StartingEffect.Effect, StartingEffect.EffectDuration, StartingEffect.Loop, StartingEffect.ForceStart);
		}
	}
	
	/// <summary>
	/// Tests colliders in array order up to 100 units, so the first hit in the list wins, not the
	/// nearest. When the hit object has no effector, its parents are searched upward.
	/// </summary>
	private bool ObjectHit(Vector3 vTouch, out string strEffectorName)
	{
		Ray ray = m_camera.ScreenPointToRay(vTouch);
		

		
		RaycastHit hitInfo;
		int length = m_colliderArray.Length;
		for (int i=0;i<length;i++)
		{
			if (m_colliderArray[i].Raycast(ray, out hitInfo, 100.0f))
			{
				TbIllustEffector effector = m_colliderArray[i].gameObject.GetComponent<TbIllustEffector>();
				
				if (effector)
				{
					strEffectorName = effector.name;
					return true;
				}
				else
				{
					Transform curObj = m_colliderArray[i].transform;
					while(true)
					{
						curObj = curObj.parent;
						effector = curObj.GetComponent<TbIllustEffector>();
						if (effector)
						{
							strEffectorName = effector.name;
							return true;;
						}
					}
				}
			}
		}

		strEffectorName = string.Empty;
		
		return false;
	}
	
	public void SetAnimationSpeed(float fSpeed)
	{
		m_goFBX.animation[m_strAnimationName].speed = fSpeed;
	}
	
	/// <summary>
	/// Clones the whole object, script included, under the same parent. The clone is set to NONE,
	/// gets m_iMaxCopy minus one (not below 0) and plays at this object's speed plus a random
	/// offset within ±0.7.
	/// </summary>
	private void ObjectCopy()
	{
		GameObject copyObject = (GameObject)Instantiate(this.gameObject, this.transform.position, this.transform.rotation);
		copyObject.transform.parent = this.transform.parent;
		
		TbIllustFBXObject copyScript = copyObject.GetComponent<TbIllustFBXObject>();
		
		copyScript.FBXEffect = FBX_EFFECT.NONE;
		copyScript.MaxCopy = m_iMaxCopy -1 < 0 ? 0 : m_iMaxCopy -1;
		copyScript.SetAnimationSpeed(m_goFBX.animation[m_strAnimationName].speed + UnityEngine.Random.Range(-0.7f, 0.7f));
		
		copyScript.Play();
	}
}
