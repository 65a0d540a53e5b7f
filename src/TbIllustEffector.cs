/*
 * Drives timed visual effects on a GameObject and its children by rewriting the alpha or color of
 * every collected mesh, skinned mesh and text mesh each frame, and for some effects by moving or
 * scaling its own transform. StartEffect either replaces the running effect or queues it. Update
 * advances the elapsed time, applies the current effect and, once nothing is enabled, starts the
 * next queued request. When an effect finishes, EndOfEffect restarts it if it loops or disables
 * the effector, and effectors linked through m_nextEffector and m_prevEffector pass a light along
 * the chain with delayed coroutines.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TbIllustEffector : MonoBehaviour {
	[SerializeField] 
	private ILLUST_EFFECT	m_effect;
	/// <summary>
	/// Records the effect most recently enabled by StartEffect(); unlike m_effect it is not reset
	/// to NONE when an effect ends.
	/// </summary>
	private ILLUST_EFFECT	m_lastEffect;
	
	[SerializeField] 
	private bool			m_bLoop;
	[SerializeField]
	private bool			m_bAutoStart;
	
	/// <summary>
	/// Next effector in a chained light; it receives CHAINED_LIGHT after this one lights up, and a
	/// forced STOP when a chained effector is stopped.
	/// </summary>
	[SerializeField]
	private TbIllustEffector	m_nextEffector;
	/// <summary>
	/// Set by the previous effector when CHAINED_LIGHT runs on it; the last effector in a chain
	/// uses it to start the fade-out back toward the head.
	/// </summary>
	private TbIllustEffector	m_prevEffector;
	/// <summary>
	/// True while this effector takes part in a running chained light; FADEIN and FADEOUT check it
	/// to pass the light on, and STOP checks it to forward the stop.
	/// </summary>
	private bool				m_bChainedLight;
	
	/// <summary>
	/// Update only advances and applies m_effect while this is true; while false it starts queued
	/// requests instead.
	/// </summary>
	private bool			m_bEnabled;
	
	/// <summary>
	/// Seconds elapsed in the current effect; reset by every StartEffect() and by EndOfEffect on
	/// looping effects.
	/// </summary>
	private float			m_fAccTime;
	
	private MeshRenderer[]		m_meshRendererArray;
	private TextMesh[]			m_textMeshArray;
	private SkinnedMeshRenderer[] m_skinnedMeshRendererArray;
	
	/// <summary>
	/// Local position captured in Awake; the movement effects offset from it, so repeated runs do
	/// not drift.
	/// </summary>
	private Vector3			m_vOriginalPos;
	
	/// <summary>
	/// Holds EffectParams requested while another effect was running.
	/// </summary>
	private Queue			m_waitingQ;
	
	/// <summary>
	/// Divisor for the rate of most effects; only FADEIN, FADEOUT and the sun light effects check
	/// explicitly for zero.
	/// </summary>
	private float			m_fEffectDuration = 1.0f;

	/// <summary>
	/// Set by ResetRenderers; StartEffect calls Awake while it is false, so effects requested
	/// before Awake still find renderers and a queue.
	/// </summary>
	private bool			m_bInit = false;

	/// <summary>
	/// Palette for CHANGE_COLOR_RAND; each entry has alpha 1, so picking one also makes the object
	/// fully opaque.
	/// </summary>
	private Color[]			m_changeColorList = new Color[] {
		new Color(0.93300f, 0.90980f, 0.53330f, 1),
		new Color(0.16470f, 0.54900f, 1.00000f, 1),
		new Color(0.68750f, 0.61176f, 1.00000f, 1),
		new Color(0.47058f, 0.95680f, 0.56470f, 1),
		new Color(0.92156f, 0.48620f, 0.48627f, 1),
	};

	/// <summary>
	/// Snapshot of a queued request, applied later by the private StartEffect overload.
	/// </summary>
	private class EffectParams
	{
		public ILLUST_EFFECT	Effect;
		public float			EffectDuration;
		public bool				Loop;
		
		public EffectParams(ILLUST_EFFECT effect, float fDuration, bool bLoop)
		{
			Effect = effect;
			EffectDuration = fDuration;
			Loop = bLoop;
		}
	};

	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Sets the effect without enabling it; StartEffect() must follow for Update to run it.
	/// </summary>
	public ILLUST_EFFECT	Effect
	{
		get { return m_effect; }
		set {
			m_effect = value;
			m_fAccTime = 0.0f;
		}
	}
	
	public ILLUST_EFFECT	LAST_EFFECT {
		get { return m_lastEffect; }
	}
	
	public TbIllustEffector	PrevEffector {
		set { m_prevEffector = value; }
	}
	
	public float	EffectDuration {
		set { m_fEffectDuration = value; }
	}
	
	/// <summary>
	/// Also called from StartEffect when the effector is not yet initialized, which captures the
	/// original position again.
	/// </summary>
	void Awake()
	{
		m_vOriginalPos = this.transform.localPosition;
		ResetRenderers();
	}
	
	/// <summary>
	/// Collects the renderers of this object and its children into three arrays, the object's own
	/// components first, so effects can write them without searching each frame. Call it again
	/// after children change. It also resets the enabled state to m_bAutoStart and replaces the
	/// queue, which drops anything waiting.
	/// </summary>
	public void ResetRenderers()
	{
		m_bInit = false;
		
		MeshRenderer[] parentMeshRenderer = gameObject.GetComponents<MeshRenderer>();
		MeshRenderer[] childMeshRenderer = gameObject.GetComponentsInChildren<MeshRenderer>();
		
		TextMesh[] parentTextMesh = gameObject.GetComponents<TextMesh>();
		TextMesh[] childTextMesh = gameObject.GetComponentsInChildren<TextMesh>();
		
		SkinnedMeshRenderer[] parentSkinnedMeshRenderer = gameObject.GetComponents<SkinnedMeshRenderer>();
		SkinnedMeshRenderer[] childSkinnedMeshRenderer = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
		
		m_meshRendererArray = new MeshRenderer[parentMeshRenderer.Length+childMeshRenderer.Length];
		for (int i=0;i<parentMeshRenderer.Length;i++)
			m_meshRendererArray[i] = parentMeshRenderer[i];
		for (int i=parentMeshRenderer.Length;i<m_meshRendererArray.Length;i++)
			m_meshRendererArray[i] = childMeshRenderer[i-parentMeshRenderer.Length];			
			
		// textMeshRenderer;
		m_textMeshArray = new TextMesh[parentTextMesh.Length+childTextMesh.Length];
		for (int i=0;i<parentTextMesh.Length;i++)
			m_textMeshArray[i] = parentTextMesh[i];
		for (int i=parentTextMesh.Length;i<m_textMeshArray.Length;i++)
			m_textMeshArray[i] = childTextMesh[i-parentTextMesh.Length];					

		// m_skinnedMeshRendererArray;
		m_skinnedMeshRendererArray = new SkinnedMeshRenderer[parentSkinnedMeshRenderer.Length+childSkinnedMeshRenderer.Length];
		for (int i=0;i<parentSkinnedMeshRenderer.Length;i++)
			m_skinnedMeshRendererArray[i] = parentSkinnedMeshRenderer[i];
		for (int i=parentSkinnedMeshRenderer.Length;i<m_skinnedMeshRendererArray.Length;i++)
			m_skinnedMeshRendererArray[i] = childSkinnedMeshRenderer[i-parentSkinnedMeshRenderer.Length];								
		

		// An auto-start effector runs its serialized m_effect from the first Update.
		m_bEnabled = m_bAutoStart;
		m_waitingQ = new Queue();
		m_bInit = true;
	}
	
	/// <summary>
	/// Returns to an idle state and stops pending chain coroutines, so no delayed CHAINED_LIGHT or
	/// FADEOUT fires afterward.
	/// </summary>
	private void Initialize()
	{
		m_effect = ILLUST_EFFECT.NONE;
		m_bEnabled = false;
		m_fAccTime = 0.0f;
		m_waitingQ.Clear();
		m_bChainedLight = false;
		
		StopAllCoroutines();
	}
	
	// Update is called once per frame
	void Update () {

		// Each frame the current effect computes a rate from m_fAccTime, applies it and may switch
		// effect. The time step is added after the switch, so an effect started inside it sees one
		// deltaTime, not zero, on its next frame.
		if (m_bEnabled)
		{
			switch (m_effect)
			{
				case ILLUST_EFFECT.FADEIN:
				{
					// fading
					float fAlpha = m_fAccTime / m_fEffectDuration;
				
					// At zero duration the division gives infinity or NaN, so the explicit check
					// ends the fade at once. A looping fade hands over to FADEOUT with the same
					// duration, which hands back, so the object pulses. For example, 0.5 s into a
					// 2 s fade gives alpha 0.25.
					if (fAlpha > 1.0f ||  m_fEffectDuration == 0.0f)
					{
						if (m_bLoop)
						{
							StartEffect(ILLUST_EFFECT.FADEOUT, m_fEffectDuration, true, true);
						}
						else
						{
							fAlpha = 1.0f;
							EndOfEffect();
						}
					}

					int numMeshRenderer = m_meshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_meshRendererArray[i].material.color;
						color.a = fAlpha;
						m_meshRendererArray[i].material.color = color;
					}
					
					numMeshRenderer = m_textMeshArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_textMeshArray[i].color;
						color.a = fAlpha;
						m_textMeshArray[i].color = color;
					}					
					
					numMeshRenderer = m_skinnedMeshRendererArray.Length;

					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_skinnedMeshRendererArray[i].material.color;
						color.a = fAlpha;
						m_skinnedMeshRendererArray[i].material.color = color;
					}
					
					
					
					// Within a chained light, this effector stops after its first frame at full
					// alpha, and 0.7 s later ChainedEffectStarter lights the next one.
					if (m_bChainedLight)
					{
						EndOfEffect();
						StartCoroutine(ChainedEffectStarter());
					}
					
					break;
				}
				case ILLUST_EFFECT.FADEOUT:
				{
					// fading
					float fAlpha = 1.0f - (m_fAccTime / m_fEffectDuration);

					// Finishes once alpha drops below 0.001, or at once with zero duration (the
					// division gives NaN), then writes exactly 0. For example, 1.5 s into a 2 s fade
					// gives alpha 0.25.
					if (fAlpha < 0.001f ||  m_fEffectDuration == 0.0f)
					{
						if (m_bLoop)
						{
							StartEffect(ILLUST_EFFECT.FADEIN, m_fEffectDuration, true, true);							
						}
						else
						{
							fAlpha = 0.0f;
							EndOfEffect();
						}
					}

					int numMeshRenderer = m_meshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_meshRendererArray[i].material.color;
						color.a = fAlpha;
						m_meshRendererArray[i].material.color = color;
					}
					
					numMeshRenderer = m_textMeshArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_textMeshArray[i].color;
						color.a = fAlpha;
						m_textMeshArray[i].color = color;
					}					
					
					numMeshRenderer = m_skinnedMeshRendererArray.Length;
					
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_skinnedMeshRendererArray[i].material.color;
						color.a = fAlpha;
						m_skinnedMeshRendererArray[i].material.color = color;
					}

					// chained light
					if (m_bChainedLight)
					{
						// The last effector in a chain fades itself out, then each effector fades
						// its predecessor, whose flag is still set, so the light is turned off
						// back toward the head. The head has no predecessor, so it restarts the
						// chain after 0.7 s.
						m_bChainedLight = false;
						if (m_prevEffector != null) {
							m_prevEffector.StartEffect(ILLUST_EFFECT.FADEOUT, 0, false, true);
						} else {
							StartCoroutine(ChainedEffectEnder());
						}
					}
					
					break;
				}
				// SHAKE changes nothing here; the effector stays enabled and its time keeps
				// growing until it is stopped or replaced.
				case ILLUST_EFFECT.SHAKE:
				{
					break;
				}
				case ILLUST_EFFECT.BUTTERFLY:
				{
					float fRate = m_fAccTime / m_fEffectDuration;

					// A non-looping run is clamped to rate 1, which takes the odd branch below
					// with t 0 and puts the object back at its original position as it is
					// disabled.
					if ((m_bLoop == false) && (fRate > 1.0f))
					{
						fRate = 1.0f;
						m_effect = ILLUST_EFFECT.NONE;
						m_bEnabled = false;
					}
					
					// The object moves between its original position and an offset of +0.05 x and
					// +0.1 y, reversing direction each period after the first. At rate 1.25, floor
					// 1 is odd and t = 2 - 1.25 = 0.75, so it moves back. At rate 2.25, floor 2 is
					// even and t = 1 - (3 - 2.25) = 0.25, so it moves out again.
					if (fRate < 1.0f)
						transform.localPosition = Vector3.Slerp(m_vOriginalPos, new Vector3(m_vOriginalPos.x + 0.05f, m_vOriginalPos.y + 0.1f, m_vOriginalPos.z), fRate);
					else if ((Mathf.FloorToInt(fRate)%2)==1)
						transform.localPosition = Vector3.Slerp(m_vOriginalPos, new Vector3(m_vOriginalPos.x + 0.05f, m_vOriginalPos.y + 0.1f, m_vOriginalPos.z), Mathf.CeilToInt(fRate)-fRate);
					else
						transform.localPosition = Vector3.Slerp(m_vOriginalPos, new Vector3(m_vOriginalPos.x + 0.05f, m_vOriginalPos.y + 0.1f, m_vOriginalPos.z), 1.0f-(Mathf.CeilToInt(fRate)-fRate));

					break;
				}
				case ILLUST_EFFECT.SIGH:
				{
					// SIGH fades in over the duration while drifting 0.05 left and down, then
					// forces a 1.3 s fade-out. FADEOUT does not move the object, so it stays at
					// the offset during that fade.
					float fAlpha = m_fAccTime / m_fEffectDuration;
				
					if (fAlpha > 1.0f)
					{
						fAlpha = 1.0f;
						StartEffect(ILLUST_EFFECT.FADEOUT, 1.30f, false, true);
					}

					int numMeshRenderer = m_meshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_meshRendererArray[i].material.color;
						color.a = fAlpha;
						m_meshRendererArray[i].material.color = color;
					}
					
					numMeshRenderer = m_textMeshArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_textMeshArray[i].color;
						color.a = fAlpha;
						m_textMeshArray[i].color = color;
					}					

					numMeshRenderer = m_skinnedMeshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_skinnedMeshRendererArray[i].material.color;
						color.a = fAlpha;
						m_skinnedMeshRendererArray[i].material.color = color;
					}
					
					transform.localPosition = Vector3.Lerp(m_vOriginalPos, new Vector3(m_vOriginalPos.x - 0.05f, m_vOriginalPos.y - 0.05f, m_vOriginalPos.z), fAlpha);		

					break;
				}
				case ILLUST_EFFECT.DROPS:
				{
					// Works like SIGH, but drifts only 0.03 downward.
					float fAlpha = m_fAccTime / m_fEffectDuration;
				
					if (fAlpha > 1.0f)
					{
						fAlpha = 1.0f;
						StartEffect(ILLUST_EFFECT.FADEOUT, 1.30f, false, true);
					}

					int numMeshRenderer = m_meshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_meshRendererArray[i].material.color;
						color.a = fAlpha;
						m_meshRendererArray[i].material.color = color;
					}
					
					numMeshRenderer = m_textMeshArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_textMeshArray[i].color;
						color.a = fAlpha;
						m_textMeshArray[i].color = color;
					}					

					numMeshRenderer = m_skinnedMeshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						Color color;
						color = m_skinnedMeshRendererArray[i].material.color;
						color.a = fAlpha;
						m_skinnedMeshRendererArray[i].material.color = color;
					}
					
					transform.localPosition = Vector3.Lerp(m_vOriginalPos, new Vector3(m_vOriginalPos.x, m_vOriginalPos.y - 0.03f, m_vOriginalPos.z), fAlpha);		

					break;
				}
				case ILLUST_EFFECT.BLINK:
				{
					// BLINK writes no renderer here; it only times out. When looping, EndOfEffect
					// restarts its timer, so it runs until replaced.
					if (m_fEffectDuration < m_fAccTime)
					{
						EndOfEffect();
						break;
					}
					
					break;
				}
				case ILLUST_EFFECT.APPEAR:
				{
					// APPEAR holds every renderer at full alpha for the duration. When looping it
					// hands over to DISAPPEAR, which holds alpha 0 for the same time, so the
					// object shows and hides in turn with a period of twice the duration.
					if (m_bLoop && m_fEffectDuration < m_fAccTime)
						StartEffect(ILLUST_EFFECT.DISAPPEAR, m_fEffectDuration, true, true);
					else if (m_fEffectDuration < m_fAccTime)
						EndOfEffect();
					else
					{	
						int numMeshRenderer = m_meshRendererArray.Length;

						for (int i=0;i<numMeshRenderer;i++)
						{
							Color color;
							color = m_meshRendererArray[i].material.color;
							color.a = 1.0f;
							m_meshRendererArray[i].material.color = color;
						}
						
						numMeshRenderer = m_textMeshArray.Length;
						
						for (int i=0;i<numMeshRenderer;i++)
						{
							Color color;
							color = m_textMeshArray[i].color;
							color.a = 1.0f;
							m_textMeshArray[i].color = color;
						}						
						
						numMeshRenderer = m_skinnedMeshRendererArray.Length;
						for (int i=0;i<numMeshRenderer;i++)
						{
							Color color;
							color = m_skinnedMeshRendererArray[i].material.color;
							color.a = 1.0f;
							m_skinnedMeshRendererArray[i].material.color = color;
						}
					}
					
					break;
				}
				case ILLUST_EFFECT.CHAINED_LIGHT:
				{
					// CHAINED_LIGHT lasts one frame. It marks this effector as part of the chain,
					// tells the next effector where the light came from, and forces a zero-length
					// FADEIN that shows this object at full alpha on the following frame.
					m_bChainedLight = true;
				
					if (m_nextEffector != null)
						m_nextEffector.PrevEffector = this;
						
					StartEffect(ILLUST_EFFECT.FADEIN, 0, false, true);
					break;
				}
				case ILLUST_EFFECT.STOP:
				{
					// This also clears the queue, so effects queued after the STOP are dropped. The
					// chain flag is read before Initialize clears it.
					bool bChainedLight = m_bChainedLight;
					Initialize();
				
					// The stop is forced on the next effector, so the rest of the chain also goes
					// idle.
					if (bChainedLight && m_nextEffector)
						m_nextEffector.StartEffect(ILLUST_EFFECT.STOP, 0, false, true);
					
					break;
				}
				case ILLUST_EFFECT.DISAPPEAR:
				{
					// Mirror of APPEAR with alpha 0; when looping it returns to APPEAR.
					if (m_bLoop && m_fEffectDuration < m_fAccTime)
						StartEffect(ILLUST_EFFECT.APPEAR, m_fEffectDuration, true, true);
					else if (m_fEffectDuration < m_fAccTime)
						EndOfEffect();
					else
					{
						int numMeshRenderer = m_meshRendererArray.Length;
						for (int i=0;i<numMeshRenderer;i++)
						{
							Color color;
							color = m_meshRendererArray[i].material.color;
							color.a = 0;
							m_meshRendererArray[i].material.color = color;
						}
						
						numMeshRenderer = m_textMeshArray.Length;
						
						for (int i=0;i<numMeshRenderer;i++)
						{
							Color color;
							color = m_textMeshArray[i].color;
							color.a = 0;
							m_textMeshArray[i].color = color;
						}						
	
						numMeshRenderer = m_skinnedMeshRendererArray.Length;

						for (int i=0;i<numMeshRenderer;i++)
						{
							Color color;
							color = m_skinnedMeshRendererArray[i].material.color;
							color.a = 0;
							m_skinnedMeshRendererArray[i].material.color = color;
						}
					}

					break;
				}
				case ILLUST_EFFECT.CHANGE_COLOR_RAND:
				{
					int numMeshRenderer = m_meshRendererArray.Length;
					// Random.Range with integer bounds excludes the upper bound, so any of the
					// five entries can be picked. The effect runs once; when looping, EndOfEffect
					// only resets the timer, so a new color is picked every frame.
					Color colorRand = m_changeColorList[Random.Range(0,m_changeColorList.Length)];
					
					for (int i=0;i<numMeshRenderer;i++)
					{
						m_meshRendererArray[i].material.color = colorRand;
					}
					
					numMeshRenderer = m_textMeshArray.Length;
					
					for (int i=0;i<numMeshRenderer;i++)
					{
						m_textMeshArray[i].color = colorRand;
					}						

					numMeshRenderer = m_skinnedMeshRendererArray.Length;

					for (int i=0;i<numMeshRenderer;i++)
					{
						m_skinnedMeshRendererArray[i].material.color = colorRand;
					}
					
					// end of effect
					EndOfEffect();
					break;
				}
				case ILLUST_EFFECT.SUN_LIGHT:
				{
					// Over the duration, the color goes from white to gray minus 0.2 (0.3 per
					// channel), the x and y scale goes from 1 to 1.1, and the position shifts +0.1
					// x and -0.1 y. SUN_LIGHT_2 then reverses this over the same duration, always
					// without looping. For example, rate 0.5 gives color 0.65, scale 1.05 and an
					// offset of (0.05, -0.05).
					float fRate = m_fAccTime / m_fEffectDuration;
				
					if (fRate > 1.0f ||  m_fEffectDuration == 0.0f)
					{
						fRate = 1.0f;
						StartEffect(ILLUST_EFFECT.SUN_LIGHT_2, m_fEffectDuration, false, true);
					}
					
					// colors
					Color colorHigh = Color.white;
					Color colorLow = Color.gray;
					colorLow.r -= 0.2f;
					colorLow.g -= 0.2f;
					colorLow.b -= 0.2f;
					
					// scale
					Vector3 highScale = new Vector3(1.1f,1.1f,1.0f);
					Vector3 lowScale = Vector3.one;
					
					//localPosition
					Vector3 lowPosition = new Vector3(m_vOriginalPos.x + 0.1f, m_vOriginalPos.y - 0.1f, m_vOriginalPos.z);
					Vector3 highPosition = m_vOriginalPos;
					
					// lerp
					Color lerpColor = Color.Lerp(colorHigh, colorLow, fRate);
					// This object's own transform receives this scale and this local position, so
					// its child renderers keep their places under it.
					Vector3 lerpScale = Vector3.Lerp(lowScale, highScale, fRate);
					Vector3 lerpPosition = Vector3.Lerp(highPosition, lowPosition, fRate);
					transform.localScale = lerpScale;
					transform.localPosition = lerpPosition;

					int numMeshRenderer = m_meshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						m_meshRendererArray[i].material.color = lerpColor;
					}
					
					numMeshRenderer = m_textMeshArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						m_textMeshArray[i].color = lerpColor;
					}					

					numMeshRenderer = m_skinnedMeshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						m_skinnedMeshRendererArray[i].material.color = lerpColor;
					}

					
					break;
				}
				
				case ILLUST_EFFECT.SUN_LIGHT_2:
				{
					// Ends at white, scale 1 and the original position, restoring what SUN_LIGHT
					// changed; alpha stays 1 throughout both phases.
					float fRate = m_fAccTime / m_fEffectDuration;
				
					if (fRate > 1.0f ||  m_fEffectDuration == 0.0f)
					{
						fRate = 1.0f;
						EndOfEffect();
					}
					
					// colors
					Color colorHigh = Color.white;
					Color colorLow = Color.gray;
					colorLow.r -= 0.2f;
					colorLow.g -= 0.2f;
					colorLow.b -= 0.2f;
					
					// scale
					Vector3 lowScale = new Vector3(1.1f,1.1f,1.0f);
					Vector3 highScale = Vector3.one;
					
					//localPosition
					Vector3 lowPosition = new Vector3(m_vOriginalPos.x + 0.1f, m_vOriginalPos.y - 0.1f, m_vOriginalPos.z);
					Vector3 highPosition = m_vOriginalPos;
					
					// lerp
					Color lerpColor = Color.Lerp(colorLow, colorHigh, fRate);
					Vector3 lerpScale = Vector3.Lerp(lowScale, highScale, fRate);
					Vector3 lerpPosition = Vector3.Lerp(lowPosition, highPosition, fRate);
					transform.localScale = lerpScale;
					transform.localPosition = lerpPosition;

					int numMeshRenderer = m_meshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						m_meshRendererArray[i].material.color = lerpColor;
					}
					
					numMeshRenderer = m_textMeshArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						m_textMeshArray[i].color = lerpColor;
					}					

					numMeshRenderer = m_skinnedMeshRendererArray.Length;
					for (int i=0;i<numMeshRenderer;i++)
					{
						m_skinnedMeshRendererArray[i].material.color = lerpColor;
					}

					
					break;
				}
			}
			m_fAccTime += Time.deltaTime;
			
		}
		else {
			// Only one queued request starts per frame, and only while no effect is enabled, so
			// queued effects play in order. The private overload used here skips the queueing
			// checks.
			if (m_waitingQ.Count != 0) {
				StartEffect(m_waitingQ.Dequeue() as EffectParams);
			}
		}

	}
	
	/// <summary>
	/// Waits 0.7 s, then passes the light to the next effector without forcing it, so the request
	/// queues behind whatever that effector is running. The last effector in a chain, which has a
	/// previous one but no next, instead starts the zero-length fade-out that turns the chain off
	/// backward.
	/// </summary>
	IEnumerator ChainedEffectStarter()
	{
		yield return new WaitForSeconds(0.7f);
		if (m_nextEffector != null)
			m_nextEffector.StartEffect(ILLUST_EFFECT.CHAINED_LIGHT, 0, false, false);
		else if (m_prevEffector != null)
			StartEffect(ILLUST_EFFECT.FADEOUT, 0, false, false);
	}

	/// <summary>
	/// Restarts the chain from the head 0.7 s after the head's fade-out.
	/// </summary>
	IEnumerator ChainedEffectEnder()
	{
		yield return new WaitForSeconds(0.7f);
		StartEffect(ILLUST_EFFECT.CHAINED_LIGHT, 0, false, true);
	}
	
	/// <summary>
	/// Looping effects keep running from time zero. Other effects return to NONE with duration 0
	/// and disable Update's effect branch, which lets the queue drain.
	/// </summary>
	private void EndOfEffect()
	{
		if (m_bLoop)
			m_fAccTime = 0;
		else
		{
			m_effect = ILLUST_EFFECT.NONE;
			m_fEffectDuration = 0.0f;
			m_bEnabled = false;
		}
	}

	
	/// <summary>
	/// Enables the effect already in m_effect, restarts its time and records it as the last effect;
	/// NONE is ignored and leaves the effector as it was.
	/// </summary>
	public void StartEffect()
	{
		// not works in ILLUST_EFFECT.NONE;
		if (m_effect != ILLUST_EFFECT.NONE)
		{
			m_bEnabled = true;
			m_fAccTime = 0.0f;
			m_lastEffect = m_effect;
		}
	}
	
	/// <summary>
	/// An unforced STOP clears the chain flag, fades out over 0.3 s and queues the real STOP behind
	/// the fade. Any other unforced request made while an effect runs is queued. A forced request,
	/// or any request while idle, replaces the current effect at once and leaves existing queue
	/// entries in place.
	/// </summary>
	public void StartEffect(ILLUST_EFFECT effect, float fDuration, bool bLoop, bool bForceStart = false)
	{

		if (m_bInit == false)
			Awake();


		if (effect == ILLUST_EFFECT.STOP && bForceStart == false)
		{
			m_bChainedLight = false;
			StartEffect(ILLUST_EFFECT.FADEOUT, 0.30f, false, true);

			EffectParams param = new EffectParams(ILLUST_EFFECT.STOP, 0, false);
			m_waitingQ.Enqueue(param);
		}
		else if (m_bEnabled && m_effect != ILLUST_EFFECT.NONE && bForceStart == false)
		{
			EffectParams param = new EffectParams(effect, fDuration, bLoop);
			m_waitingQ.Enqueue(param);
		}
		else
		{
			m_effect = effect;
			m_fEffectDuration = fDuration;
			m_bLoop = bLoop;
	
			StartEffect();
		}
	}
	
	/// <summary>
	/// Applies a queued request directly, without the STOP and busy checks of the public overload.
	/// </summary>
	private void StartEffect(EffectParams effectParams)
	{
		m_effect = effectParams.Effect;
		m_fEffectDuration = effectParams.EffectDuration;
		m_bLoop = effectParams.Loop;
		
		StartEffect();
	}
	
	/// <summary>
	/// Stops at once with no fade and discards queued requests; renderer alphas stay as last
	/// written.
	/// </summary>
	public void StopEffect()
	{
		Initialize();
	}

	/// <summary>
	/// EndOfEffect runs first so a non-looping effect does not overwrite these values on the next
	/// frame; a looping effect only has its timer reset and keeps writing.
	/// </summary>
	public void SetAlphaAll(float fAlpha)
	{
		EndOfEffect();

		int numMeshRenderer = m_meshRendererArray.Length;
		for (int i=0;i<numMeshRenderer;i++)
		{
			Color color;
			color = m_meshRendererArray[i].material.color;
			color.a = fAlpha;
			m_meshRendererArray[i].material.color = color;
		}
	
		numMeshRenderer = m_textMeshArray.Length;
		for (int i=0;i<numMeshRenderer;i++)
		{
			Color color;
			color = m_textMeshArray[i].color;
			color.a = fAlpha;
			m_textMeshArray[i].color = color;
		}					

		numMeshRenderer = m_skinnedMeshRendererArray.Length;

		for (int i=0;i<numMeshRenderer;i++)
		{
			Color color;
			color = m_skinnedMeshRendererArray[i].material.color;
			color.a = fAlpha;
			m_skinnedMeshRendererArray[i].material.color = color;
		}
	}
}
