/*
 * Abstract base for all characters, holding the manager link, use flag, ID and jump height. Its
 * animation and jump methods are empty hooks that subclasses override. Init takes the character
 * manager from WorldManager and marks the object initialized.
 */
using UnityEngine;

public abstract class TbCharacter : TbBasic
{
	public AnimatorStateInfo m_currentBaseState;
	public bool m_bUse;

	public bool m_bJumpByInput;	//인풋이 있을경우에 점프가 되도록.

	public int m_iCharacterID = -1;

	private TbCharacterManager m_characterManagerScrt;

	protected float m_fJumpMaxHeight;

	protected float m_fCurJumpHeight;

	public TbCharacterManager CharacterManager {
		get {
			return m_characterManagerScrt;
		}
	}

	public virtual void Jump ()
	{
		//override 에서 처리

	}

	public virtual void SetAnimation (int iMotion)
	{
		//override 에서 처리
	}

	public virtual void SetAnimation (string motion, float fSpeed = 1.0f, bool bForce = false)
	{

	}

	public virtual void SetAnimationSpeed (float fSpeed)
	{

	}

	public virtual void SetMoveMotionSpeed (float fSpeed)
	{

	}

	public virtual void SetJumpHeight (float fHeight)
	{
		m_fJumpMaxHeight = fHeight;
	}

	public virtual float GetJumpHeight ()
	{
		// Negative heights are reported as 0; for example -0.2 returns 0.0.
		if (m_fCurJumpHeight < 0.0f)
			return 0.0f;
		
		return m_fCurJumpHeight;
	}

	public virtual int GetJumpInfo ()
	{
		return -1;
	}

	public override void Init ()
	{
		m_characterManagerScrt = WorldManager.CharacterManager;
		m_bInitialized = true;
	}
}
