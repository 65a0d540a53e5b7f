/*
 * Makes a scene object react to EasyTouch input with particles, sounds and an animation clip.
 * Init, run from Start, makes sure there is a collider, adds or reuses an Animation, and builds
 * one child AudioSource per clip, or a single one when the same sound is shared. OnEnable
 * subscribes the tap handler, the touch-down and touch-up pair, or both, according to the event
 * flags, and OnDisable and OnDestroy unsubscribe using the same flags. Update finishes the
 * press-and-hold animation, runs the tap cooldown and crossfades back to the default clip after a
 * one-shot tap clip.
 */
using UnityEngine;


public class TbMediaArtObject : MonoBehaviour
{
	/// <summary>
	/// Tap cooldown in seconds: On_SimpleTap sets m_bCount, and Update adds deltaTime until m_fTime
	/// exceeds this value, so further taps are refused for just over one second.
	/// </summary>
	const float DEFAULT_THRESHOLD = 1.0f;

	public GameObject m_goDummy;
	public ParticleSystem[] m_particleArry;
	public AudioClip[] m_soundClipArry;
	public AnimationClip m_animeClip;
	/// <summary>
	/// The clip to return to after a tap clip: m_animeClip itself when Init had to add the
	/// Animation component, otherwise the component's existing clip.
	/// </summary>
	AnimationClip m_defaultAnimeClip = null;

	public Vector3 m_vOffset = new Vector3( 0.0f, 0.0f, 0.0f );
	public bool m_bUseConsecutiveParticles = false;
	public bool m_bUseTouchPosition = false;
	public bool m_bUseSameSound = false;
	public bool m_bLoopAnimation = false;
	public bool m_bPlayAnimeOnStart = false;

	public bool m_bEventOnTap = false;
	public bool m_bEventOnTouchDown = false;
	public bool m_bEventOnSwipe = false;

	/// <summary>
	/// Set when a tap plays m_animeClip over a different default clip, so Update can crossfade
	/// back.
	/// </summary>
	bool m_bCheckAnimeEnd = false;

	/// <summary>
	/// Direction of the press-and-hold animation: forward while touched, backward after release;
	/// both flags clear once the clip reaches an end.
	/// </summary>
	bool m_bAnimeForward = false;
	bool m_bAnimeReverse = false;
	bool m_bTouched = false;


	/// <summary>
	/// Holds one source per clip, or a single source when m_bUseSameSound is set.
	/// </summary>
	AudioSource[] m_soundSrcArry;
	/// <summary>
	/// The first AudioSource on this object or its children, so it may be one of the audio_
	/// children that Init creates; it plays on touch start and stops on touch up.
	/// </summary>
	AudioSource m_syncSound = null;
	Camera m_cam = null;
	Animation m_anime = null;
	int m_iCurIndex = 0;
	float m_fTime = 0.0f;
	bool m_bCount = false;

	// Use this for initialization
	void Start()
	{
		Init();

		// Seeds the global random generator from whole seconds elapsed; On_SimpleTap uses it to
		// pick a random particle.
		Random.seed = (int)Time.time;
	}

	// Update is called once per frame
	void Update()
	{
		// Touch-down mode only: forward play holds at the end with speed 0, and reverse play stops
		// at the start; the 0.98 and 0.02 checks snap normalizedTime to exactly 1 or 0.
		if( ( m_bEventOnTouchDown == true ) && ( m_anime.isPlaying == true ) )
		{
			if( m_bAnimeForward == true )
			{
				if( m_anime[m_animeClip.name].normalizedTime > 0.98f )
				{
					m_bAnimeForward = false;
					m_bAnimeReverse = false;

					m_anime[m_animeClip.name].normalizedTime = 1.0f;
					m_anime[m_animeClip.name].speed = 0.0f;
				}
			}
			else if( m_bAnimeReverse == true )
			{
				if( m_anime[m_animeClip.name].normalizedTime < 0.02f )
				{
					m_bAnimeReverse = false;
					m_bAnimeForward = false;

					m_anime[m_animeClip.name].normalizedTime = 0.0f;

					m_anime.Stop();
				}
			}
		}

		if( m_bCount == true )
		{
			if( m_fTime > DEFAULT_THRESHOLD )
			{
				m_bCount = false;
				m_fTime = 0.0f;
			}
			else
			{
				m_fTime += Time.deltaTime;
			}
		}

		// Once 70% of the one-shot tap clip has played, crossfade back to the looping default
		// clip.
		if( m_bCheckAnimeEnd == true )
		{
			if( m_anime[m_animeClip.name].normalizedTime > 0.7f )
			{
				m_anime.CrossFade( m_defaultAnimeClip.name );
				m_anime.wrapMode = WrapMode.Loop;
				m_bCheckAnimeEnd = false;
			}
		}
	}

	void Init()
	{
		m_bTouched = m_bAnimeForward = m_bAnimeReverse = false;
		m_iCurIndex = 0;
		m_cam = Camera.main;
		m_fTime = 0.0f;

		// The touch handlers raycast against this collider, so a BoxCollider is added when there
		// is none.
		if( gameObject.collider == null )
		{
			gameObject.AddComponent<BoxCollider>();
		}

		// Animation setup.
		if( m_animeClip != null )
		{
			GameObject goPlayMovie = gameObject;

			if( m_goDummy != null )
			{
				goPlayMovie = m_goDummy;
			}

			// An existing Animation keeps its own clip as the default, set to loop.
			if( goPlayMovie.GetComponent<Animation>() == null )
			{
				m_anime = goPlayMovie.AddComponent<Animation>();
				m_defaultAnimeClip = m_animeClip;
			}
			else
			{
				m_anime = goPlayMovie.GetComponent<Animation>();
				m_anime.wrapMode = WrapMode.Loop;
				m_defaultAnimeClip = m_anime.clip;
			}

			// The tap clip is registered under its own name, which every later Play call and state
			// lookup uses.
			m_anime.AddClip( m_animeClip, m_animeClip.name );

			m_anime.clip = m_defaultAnimeClip;
			m_anime.playAutomatically = false;

			if( m_bLoopAnimation == true )
			{
				m_anime.wrapMode = WrapMode.Loop;
			}
			else
			{
				m_anime.wrapMode = WrapMode.Once;
			}

			// When the default clip differs from the tap clip, the default loops whatever
			// m_bLoopAnimation says, and On_SimpleTap plays the tap clip once.
			if( m_animeClip != m_defaultAnimeClip )
			{
				m_anime.wrapMode = WrapMode.Loop;
			}

			if( m_bPlayAnimeOnStart == true )
			{
				m_anime.Play();
			}
		}

		// Audio setup.
		if( m_soundClipArry.Length > 0 )
		{
			if( m_bUseSameSound == false )
			{
				m_soundSrcArry = new AudioSource[m_soundClipArry.Length];
			}
			else
			{
				m_soundSrcArry = new AudioSource[1];
			}

			// Each clip gets a child named audio_i at the object's origin with volume 0.5; with
			// m_bUseSameSound the loop stops after the first clip.
			for( int i = 0; i < m_soundClipArry.Length; i++ )
			{
				GameObject goAudioObj = new GameObject( "audio_" + i );
				goAudioObj.transform.parent = transform;
				goAudioObj.transform.localPosition = Vector3.zero;

				AudioSource tempSource = goAudioObj.AddComponent<AudioSource>();
				tempSource.clip = m_soundClipArry[i];
				tempSource.playOnAwake = false;
				tempSource.volume = 0.5f;

				m_soundSrcArry[i] = tempSource;

				if( m_bUseSameSound == true )
				{
					break;
				}
			}
		}

		m_syncSound = GetComponentInChildren<AudioSource>();
	}

	void On_SimpleTap( Gesture gesture )
	{
		// Taps are ignored while the page shows its illustration, during the cooldown, while the
		// tap clip plays, when the camera is missing or disabled, or while the map is being
		// viewed.
		if( TbWorldManager.WorldManager.BookManager.CurPageScrt.GetShowIllust() == true )
		{
			return;
		}

		if( m_bCount == true )
		{
			return;
		}

		if( gameObject.collider == null )
		{
			return;
		}

		if( m_anime != null )
		{
			if( m_anime.IsPlaying( m_animeClip.name ) == true )
			{
				return;
			}
		}

		if( ( m_cam == null ) || ( m_cam.enabled == false ) )
		{
			return;
		}

		if( TbWonderLandMap.WonderLandMap.IsViewing == true )
		{
			return;
		}

		Ray ray = m_cam.ScreenPointToRay( gesture.position );
		RaycastHit hit;
		// Only a tap whose ray from the main camera hits this object's own collider counts.
		if( collider.Raycast( ray, out hit, Mathf.Infinity ) == true )
		{
			if( m_particleArry.Length > 0 )
			{
				// In consecutive mode the particle uses the stored index, and the index then
				// advances and wraps, so three particles give 0, 1, 2, 0. In random mode Range's
				// exclusive upper bound yields 0 to Length-1.
				int iCurIndex = m_iCurIndex;

				if( m_bUseConsecutiveParticles == false )
				{
					// Spray the random particle.
					iCurIndex = Random.Range( 0, m_particleArry.Length );
				}
				else
				{
					// Spray the particles one by one consecutively.
					m_iCurIndex++;
					if( m_iCurIndex >= m_particleArry.Length )
					{
						m_iCurIndex = 0;
					}
				}

				GameObject goParticle = GameObject.Instantiate( m_particleArry[iCurIndex].gameObject ) as GameObject;
				goParticle.transform.parent = transform;

				if( m_bUseTouchPosition == true )
				{
					goParticle.transform.position = hit.point;
				}
				else
				{
					goParticle.transform.position = transform.position + m_vOffset;
				}

				// The sound index follows the particle index, so each particle plays its matching
				// clip. A particle past the last clip plays none.
				if( m_soundSrcArry != null )
				{
					if( m_soundSrcArry.Length > 0 )
					{
						if( m_bUseSameSound == true )
						{
							iCurIndex = 0;
						}

						if( iCurIndex < m_soundSrcArry.Length && m_soundSrcArry[iCurIndex] != null )
						{
							m_soundSrcArry[iCurIndex].Play();
						}
					}
				}

				// The cooldown starts only when a particle spawns.
				m_bCount = true;
				goParticle.SetActive( true );
			}

			if( m_anime )
			{
				// Playing the tap clip once over a different default clip arms the return
				// crossfade in Update.
				if( m_anime.clip != m_animeClip )
				{
					m_anime.wrapMode = WrapMode.Once;
					m_bCheckAnimeEnd = true;
				}

				m_anime.Play( m_animeClip.name );
			}
		}
	}

	void On_TouchStart( Gesture gesture )
	{
		if( TbWorldManager.WorldManager.BookManager.CurPageScrt.GetShowIllust() == true )
		{
			return;
		}

		if( gameObject.collider == null )
		{
			return;
		}

		if( m_anime == null )
		{
			return;
		}

		if( ( m_cam == null ) || ( m_cam.enabled == false ) )
		{
			return;
		}

		if( TbWonderLandMap.WonderLandMap.IsViewing == true )
		{
			return;
		}

		Ray ray = m_cam.ScreenPointToRay( gesture.position );
		RaycastHit hit;
		if( collider.Raycast( ray, out hit, Mathf.Infinity ) == true )
		{
			if( m_syncSound != null )
			{
				m_syncSound.Play();
			}

			// Speed is reset to 1 because touch-up leaves it at -1 and Update may have set it to
			// 0.
			m_anime[m_animeClip.name].speed = 1.0f;
			m_bAnimeForward = true;
			m_bAnimeReverse = false;
			m_anime.Play( m_animeClip.name );
		}
	}

	void On_TouchUp( Gesture gesture )
	{
		if( TbWorldManager.WorldManager.BookManager.CurPageScrt.GetShowIllust() == true )
		{
			return;
		}

		if( gameObject.collider == null )
		{
			return;
		}

		if( m_anime != null )
		{
			if( m_anime.isPlaying == true )
			{
				if( m_syncSound != null )
				{
					m_syncSound.Stop();
				}

				// A negative speed plays the clip backward from its current point until Update
				// stops it near the start.
				m_anime[m_animeClip.name].speed = -1.0f;
				m_bAnimeForward = false;
				m_bAnimeReverse = true;
			}
		}
	}

	void OnEnable()
	{
		if( m_bEventOnTap == true )
		{
			EasyTouch.On_SimpleTap += On_SimpleTap;
		}

		if( m_bEventOnTouchDown == true )
		{
			EasyTouch.On_TouchStart += On_TouchStart;
			EasyTouch.On_TouchUp += On_TouchUp;
		}
	}

	void OnDestroy()
	{
		// Removing a handler that was never added to a C# event has no effect, so calling this
		// from both OnDisable and OnDestroy is harmless.
		Unsubscribe();
	}

	void OnDisable()
	{
		Unsubscribe();
	}

	void Unsubscribe()
	{
		if( m_bEventOnTap == true )
		{
			EasyTouch.On_SimpleTap -= On_SimpleTap;
		}

		if( m_bEventOnTouchDown == true )
		{
			EasyTouch.On_TouchStart -= On_TouchStart;
			EasyTouch.On_TouchUp -= On_TouchUp;
		}
	}
}
