using UnityEngine;

/// <summary>
/// Spawns a copy of the particle prefab wherever it is touched, and plays the optional sound.
/// </summary>
public class TbIllustMagicTouchEffect : MonoBehaviour {
    [SerializeField]
    private ParticleSystem m_particle;

    [SerializeField]
    private AudioClip m_sound;

    private TbSoundManager m_soundManager;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    void Awake()
    {
        m_soundManager = TbWorldManager.WorldManager.SoundManager;
    }

    public void TouchEffect(Vector3 vPos)
    {
        ParticleSystem particle = Instantiate(m_particle) as ParticleSystem;
        particle.startSize = 0.3f;
        // GetComponentsInChildren includes the root system, so every system in the copy is moved
        // to the GUI layer and drawn by the camera that renders that layer. The child systems
        // get size 0.5; the root keeps its 0.3.
        foreach (ParticleSystem child in particle.GetComponentsInChildren<ParticleSystem>())
        {
            child.gameObject.layer = LayerMask.NameToLayer("GUI Layer");
            if (child != particle)
                child.startSize = 0.5f;
        }
        particle.transform.parent = this.transform;
        particle.gameObject.layer = LayerMask.NameToLayer("GUI Layer");
        particle.transform.position = vPos;
        particle.gameObject.SetActive(true);

        if (m_soundManager != null && m_sound != null)
        {
            m_soundManager.Play(m_sound, false);
        }
        particle.Play(true);
    }
}
