/*
 * Drives one caption panel in a linked chain of illustration captions. Init sets the child text
 * mesh's font, gives the "Caption" child its own material, and spreads this caption's sound length
 * over itself and the captions that follow it without sound. Subclasses call Init, then
 * SetTextMesh, then View. View starts the effect maps once, shows the panel, plays the sound and,
 * when an end effect is set, waits ViewingTime, plays that effect and deactivates the object. Stop
 * skips the wait and runs the end effect at once, unless it has already begun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(TbIllustEffector))]
public class TbIllustBase : MonoBehaviour
{
	[SerializeField]
	private string	m_strScript;

	private TextMesh		m_textMesh;
	private MeshRenderer	m_captionPanel;

	private bool			m_bInitialized;

	[SerializeField]
	private AudioClip	m_sound;
	private float		m_fViewingTime;

	private TbIllustEffector	m_effector;
	private ILLUST_EFFECT		m_endEffect;
	private float				m_fEndEventDuration;

	[SerializeField]
	private TbIllustBase		m_next;
	private TbIllustBase		m_prev;

	[SerializeField]
	private List<TbIllustEffectMap>	m_effectMapList;
	/// <summary>
	/// Set once StartEffectMap has run, so each entry and FBX object is started only once per
	/// instance.
	/// </summary>
	private bool					m_bDidEffectMap;

	[SerializeField]
	private List<TbIllustFBXObject> m_fbxObjectList;

	/// <summary>
	/// True once the end effect has begun, whether by the timer or by Stop; after that Stop does
	/// nothing.
	/// </summary>
	private bool					m_bEndingEvent;

	public bool	ShakeCamera;
	public float	ShakeTime;


	protected bool IsInit
	{
		get
		{
			return m_bInitialized;
		}
	}

	protected string SoundSourceName
	{
		get
		{
			if (m_sound == null)
			{
				return null;
			}
			else
			{
				return m_sound.name;
			}
		}
	}

	public float SoundSourceLength
	{
		get
		{
			if (m_sound == null)
			{
				return 0f;
			}
			else
			{
				return m_sound.length;
			}
		}
	}

	public bool HasSoundResource
	{
		get
		{
			return (m_sound != null ? true : false);
		}
	}

	public float ViewingTime
	{
		get
		{
			return m_fViewingTime;
		}
		set
		{
			m_fViewingTime = value;
		}
	}

	public TbIllustBase Next
	{
		get
		{
			return m_next;
		}
		set
		{
			m_next = value;
		}
	}

	public TbIllustBase Prev
	{
		get
		{
			return m_prev;
		}
		set
		{
			m_prev = value;
		}
	}

	protected void Init()
	{
		// Returns without setting m_bInitialized, so IsInit stays false and a subclass that checks
		// it calls Init again on its next View.
		if (TbResourceManager.ResourceManager == null)
		{
			return;
		}

		m_textMesh = this.gameObject.GetComponentInChildren<TextMesh>();
		Font font = TbResourceManager.ResourceManager.GetFont();
		m_textMesh.font = font;
		m_textMesh.renderer.material = font.material;
		m_textMesh.offsetZ = -0.1f;

		m_captionPanel = this.transform.FindChild("Caption").gameObject.GetComponent<MeshRenderer>();
		// Each caption gets a new material, so SetMaterialColor and View change only this panel.
		Material newMat = new Material(Shader.Find("UnlitAlpha"));
		newMat.name = "MeshMat";
		newMat.color = Color.white;
		m_captionPanel.material = newMat;

		m_effector = this.gameObject.GetComponent<TbIllustEffector>();
		m_endEffect = ILLUST_EFFECT.NONE;

		//sound source exist..playing sound
		if (m_sound != null)
		{
			TbIllustBase temp = Next;
			int iSentence = 1;
			while (temp != null)
			{
				if (temp.HasSoundResource)
				{
					break;
				}
				else
				{
					++iSentence;
				}

				temp = temp.Next;
			}

			temp = this;

			for (int i = 0; i < iSentence; ++i)
			{
				// Every caption in the group uses this caption's clip length, not its own.
				temp.ViewingTime = (SoundSourceLength/iSentence);

				temp = temp.Next;
			}
		}

		m_bInitialized = true;
	}

	protected void SetMaterialColor(Color color)
	{
		m_captionPanel.material.color = color;
	}

	protected void SetTextMesh(Color fontColor, float fCharacterSize, int iFontSize, float fLineSpacing, int iCharPerLine, out int iNewLine, TextAnchor textAnchor = TextAnchor.MiddleCenter, TextAlignment textAlignment = TextAlignment.Center)
	{
		m_textMesh.color = fontColor;
		m_textMesh.characterSize = fCharacterSize;
		m_textMesh.fontSize = iFontSize;
		m_textMesh.lineSpacing = fLineSpacing;
		m_textMesh.anchor = textAnchor;
		m_textMesh.alignment = textAlignment;
		m_textMesh.text = TrimText(iCharPerLine, m_strScript, out iNewLine);

		// On every call with ShakeCamera set, finds the "scroll" child of the object tagged
		// "2DScene", adds a TbCameraShake there if it has none, and shakes it for ShakeTime.
		if (ShakeCamera)
		{
			GameObject cameraObj = GameObject.FindGameObjectWithTag("2DScene").transform.FindChild("scroll").gameObject;
			TbCameraShake camScr = cameraObj.GetComponent<TbCameraShake>();
			if (camScr == null)
			{
				camScr = cameraObj.AddComponent<TbCameraShake>();
			}
			camScr.Shake(ShakeTime, 0.04f);
		}

	}

	protected void SetTextMeshPosition(Vector3 vNewPos)
	{
		m_textMesh.transform.position = vNewPos;
	}

	/// <summary>
	/// Starts every non-null effect map, switching its effector's object on first if needed, then
	/// plays every non-null FBX object; null entries are skipped.
	/// </summary>
	public void StartEffectMap()
	{
		if (!m_bDidEffectMap)
		{
			int iCount = m_effectMapList.Count;

			for (int i = 0; i < iCount; i++)
			{
				TbIllustEffectMap map = m_effectMapList[i];
				if (map != null)
				{
					if (!map.EffectorObject.gameObject.activeInHierarchy)
					{
						map.EffectorObject.gameObject.SetActive(true);
					}
					map.EffectorObject.StartEffect(map.Effect, map.EffectDuration, map.Loop, map.ForceStart);
				}
			}

			iCount = m_fbxObjectList.Count;
			for (int i = 0; i < iCount; ++i)
			{
				if (m_fbxObjectList[i] != null)
				{
					m_fbxObjectList[i].Play();
				}
			}
			m_bDidEffectMap = true;
		}
	}

	protected void View(Vector3 vPanelSize, Texture texture, Vector3 vPanelPos)
	{
		StartEffectMap();
		
		m_captionPanel.transform.localScale = vPanelSize;
		m_captionPanel.transform.position = vPanelPos;
		m_captionPanel.material.mainTexture = texture;

		if (HasSoundResource)
		{
			TbWorldManager.WorldManager.SoundManager.Play(m_sound, false);
		}

		if (m_endEffect != ILLUST_EFFECT.NONE)
		{
			// Started by name so that Stop can cancel it with StopCoroutine("StartEndingEvent").
			StartCoroutine("StartEndingEvent");
		}
	}

	protected void View(Vector3 vPanelSize, Texture texture)
	{
		StartEffectMap();

		m_captionPanel.transform.localScale = vPanelSize;
		m_captionPanel.material.mainTexture = texture;

		if (HasSoundResource)
		{
			TbWorldManager.WorldManager.SoundManager.Play(m_sound, false);
		}

		if (m_endEffect != ILLUST_EFFECT.NONE)
		{
			StartCoroutine("StartEndingEvent"); 
		}
	}

	private IEnumerator StartEndingEvent()
	{
		yield return new WaitForSeconds(ViewingTime);
		m_bEndingEvent = true;
		StartEffect(m_endEffect, m_fEndEventDuration, false);
		yield return new WaitForSeconds(m_fEndEventDuration);
		// Deactivating the object ends the caption; the end effect is given m_fEndEventDuration to
		// play first.
		this.gameObject.SetActive(false);
	}

	private IEnumerator ForceStartEndingEvent()
	{
		m_bEndingEvent = true;
		StartEffect(m_endEffect, m_fEndEventDuration, false);
		yield return new WaitForSeconds(m_fEndEventDuration);
		this.gameObject.SetActive(false);
	}

	protected void SetEndEvent(ILLUST_EFFECT effect, float fDuration)
	{
		m_endEffect = effect;
		m_fEndEventDuration = fDuration;
	}

	protected void StartEffect(ILLUST_EFFECT effect, float fDuration, bool bLoop)
	{
		m_effector.StartEffect(effect, fDuration, bLoop);
	}

	public void Stop()
	{
		if (this.gameObject.activeInHierarchy)
		{
			// An inactive object cannot run coroutines, and once the ending has begun it is not
			// started again.
			if (!m_bEndingEvent)
			{
				StopCoroutine("StartEndingEvent");

				if (m_effector != null)
				{
					m_effector.StopEffect();
				}

				if (m_endEffect != ILLUST_EFFECT.NONE)
				{
					// Without an end effect, Stop only halts the running effect and leaves the
					// object active.
					StartCoroutine(ForceStartEndingEvent());
				}
			}
		}
	}

	/// <summary>
	/// Copies the text and inserts "\n" after a space only once at least iCharPerLine - 1
	/// characters have been counted on the line, so words are never split and a line may run
	/// longer. Example: iCharPerLine 4 and "ab cdef gh" gives "ab cdef \ngh" with iNewLine 1; the
	/// first space comes too early, and the second one breaks.
	/// </summary>
	static string TrimText(int iCharPerLine, string strSoure, out int iNewLine)
	{
		iNewLine = 0;
		int iCount = 0;
		int i = 0;
		bool bNewLine = false;
		string newString = string.Empty;
		string targetString = string.Empty;

		while (i < strSoure.Length)
		{
			targetString = strSoure[i++] + string.Empty;
			newString += targetString;
			++iCount;

			string strTemp = ((targetString == " " && bNewLine == true) ? "\n" : string.Empty);
			targetString = strTemp;

			if (strTemp == "\n")
			{
				// The count restarts for the new line, and the break flag is cleared until the
				// count reaches the limit again.
				iCount = 0;
				bNewLine = (iCount != 0);
				iNewLine += 1;
			}

			newString += targetString;

			bNewLine = iCount >= iCharPerLine - 1 ? true : bNewLine;

		}

		return newString;
		
	}
}
