/*
 * Loads every asset under Resources/Audio at Init and keeps a pool of AudioSource GameObjects for
 * short sounds, plus a separate BGM source. Play and CreateSound take a free pooled source, adding
 * one when all are busy, name it after the sound and record its start and end times in its
 * TbSound. Each frame Update stops pooled sources past their end time and runs the BGM volume fade
 * state machine. Pause, Stop, FadeOut and PlayCont later find pooled sources by GameObject name.
 * Start calls Init, which creates the lists every other method uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class TbSoundManager : TbBasic {
    TbSound m_currentSoundScrt = null;
    /// <summary>
    /// Names kept in the same order as m_audioResources, so an index found here selects the
    /// matching clip.
    /// </summary>
    List<string> m_strSoundNameList;
    GameObject m_goCurrendAudio;
    GameObject m_goBgmAudio;
    AudioClip m_nextAudioClip;
    public GameObject BGMAudio
    {
        get { return m_goBgmAudio; }
    }
    /// <summary>
    /// BGM fade state for Update: 0 idle, 1 fading in, 2 fading out and then swapping or stopping,
    /// any other value fading out and then pausing.
    /// </summary>
    int m_iBGMState = 0;

    float m_fNarrationVolume = 0.5f;
    float m_fBGMVolume = 0.5f;
    AudioClip[] m_audioResources;
    /// <summary>
    /// Grows beyond m_iPoolCount when GetAudioObject finds every source busy; entries are matched
    /// by GameObject name.
    /// </summary>
    List<GameObject> m_audioObjectPoolList;
    const int m_iPoolCount = 5;
    /// <summary>
    /// Round-robin cursor into the pool; it stays on the last source handed out.
    /// </summary>
    int m_iCurAudioObjectPos = 0;
    GameObject m_goFadeOutAudio;

    void Start()
    {
        Init();
    }

    public void SetBGMVolume(float fVol)
    {
        // Takes effect at once only while playing; otherwise it is the level at which the next
        // fade-in stops.
        m_fBGMVolume = fVol;
        if(m_goBgmAudio.audio.isPlaying)
        {
            m_goBgmAudio.audio.volume = fVol;
        }
    }
    public void SetNarrationVolume(float fVol)
    {
        // Stopped or paused pooled sources keep their old volume until GetAudioObject hands them
        // out again.
        m_fNarrationVolume = fVol;
        foreach(GameObject goSoundAudioScrt in m_audioObjectPoolList)
        {
            if(goSoundAudioScrt.audio.isPlaying)
            {
                goSoundAudioScrt.audio.volume = fVol;
            }
        }
    }
    public void PauseAllSound()
    {
        foreach(GameObject goSoundAudioScrt in m_audioObjectPoolList)
        {
            if (goSoundAudioScrt.audio.isPlaying)
            {
                // The flag marks which sources ContinueAllSound should resume.
                goSoundAudioScrt.GetComponent<TbSound>().m_bPause = true;
                goSoundAudioScrt.audio.Pause();
            }
        }
    }

    public void ContinueAllSound()
    {
        foreach (GameObject goSoundAudioScrt in m_audioObjectPoolList)
        {
            TbSound sound = goSoundAudioScrt.GetComponent<TbSound>();
            if (sound.m_bPause)
            {
                sound.m_bPause = false;
                // Play on a paused AudioSource resumes from where it paused.
                goSoundAudioScrt.audio.Play();
            }
        }
    }

    void Update()
    {
        CheckAudioStop();
        //배경음 음량 제어
        if (m_iBGMState > 0)
        {
            //커지기
            if (m_iBGMState == 1)
            {
                // Volume moves by deltaTime, so a fade takes about one second per unit of volume;
                // reaching a 0.5 target takes about half a second.
                m_goBgmAudio.audio.volume += Time.deltaTime;
                if (m_goBgmAudio.audio.volume > m_fBGMVolume)
                {
                    m_goBgmAudio.audio.volume = m_fBGMVolume+0.001f;
                    m_iBGMState = 0;
                }
            }
            //작아지고 곡 바꾸기
            else if(m_iBGMState == 2)
            {
                m_goBgmAudio.audio.volume -= Time.deltaTime;
                if (m_goBgmAudio.audio.volume < 0.01f)
                {
                    m_goBgmAudio.audio.volume = 0;
                    m_goBgmAudio.audio.Stop();
                    if (m_nextAudioClip != null)
                    {
                        // The swapped-in clip keeps the source's current loop setting, since
                        // PlayBGM's bLoop is not applied on this path.
                        m_goBgmAudio.audio.clip = m_nextAudioClip;
                        m_goBgmAudio.audio.time = 0; ;
                        m_goBgmAudio.audio.Play();
                        m_nextAudioClip = null;
                        m_iBGMState = 1;
                    }
                    else
                    {
                        m_iBGMState = 0;
                    }
                }
            }
            //작아지기
            else
            {
                m_goBgmAudio.audio.volume -= Time.deltaTime;
                if (m_goBgmAudio.audio.volume < 0.01f)
                {
                    m_goBgmAudio.audio.volume = 0;
                    // Pause keeps the playback position so PlayBGMCont can resume.
                    m_goBgmAudio.audio.Pause();
                    m_iBGMState = 0;
                }
            }
        }
    }
    public override void Init()
    {
        m_currentSoundScrt = null;

        m_strSoundNameList = new List<string>();
        // Each asset is cast to AudioClip; anything else becomes null and CreateSoundNameList
        // fails reading its name, so the folder must hold only clips.
        UnityEngine.Object[] audios = Resources.LoadAll("Audio");
        m_audioResources = new AudioClip[audios.Length];
        for(int i=0;i<audios.Length;i++)
        {
            m_audioResources[i] = audios[i] as AudioClip;
        }

        CreateSoundNameList();

        m_audioObjectPoolList = new List<GameObject>();
        for (int i = 0; i < m_iPoolCount; ++i)
        {
            // Pool objects start unnamed; CreateSound names them after the sound, which is how
            // later lookups find them.
            GameObject goAudioPool = new GameObject();
            goAudioPool.AddComponent<AudioSource>();
            goAudioPool.AddComponent<TbSound>();
            goAudioPool.transform.parent = transform;
            m_audioObjectPoolList.Add(goAudioPool);
        }

        // BGM has its own source outside the pool, so pool name lookups and CheckAudioStop never
        // touch it.
        m_goBgmAudio = new GameObject("BGM", typeof(AudioSource));
        m_goBgmAudio.transform.parent = transform;

        m_bInitialized = true;
    }

    /// <summary>
    /// Walks the pool from the cursor until a source is not playing; a paused source also counts as
    /// free and can be taken over. If all are busy, a new one is added. Example: five playing
    /// sources with cursor 2 check 2, 3, 4, 0, 1, then the count passes 5 and index 5 is created.
    /// The cursor stays on the result, so a source not yet playing is returned again by the next
    /// call.
    /// </summary>
    GameObject GetAudioObject()
    {
        AudioSource audioComponent = m_audioObjectPoolList[m_iCurAudioObjectPos].GetComponent<AudioSource>();
        TbSound scriptSoundComponent = m_audioObjectPoolList[m_iCurAudioObjectPos].GetComponent<TbSound>();

        int chechEmergencyCount = 1;
        while (audioComponent.isPlaying)
        {
            ++chechEmergencyCount;
            if (chechEmergencyCount > m_audioObjectPoolList.Count)
            {
                GameObject goNew = new GameObject();
                audioComponent = goNew.AddComponent<AudioSource>();
                goNew.AddComponent<TbSound>();
                goNew.transform.parent = transform;
                m_iCurAudioObjectPos = m_audioObjectPoolList.Count;
                m_audioObjectPoolList.Add(goNew);
                break;
            }
            m_iCurAudioObjectPos = (m_iCurAudioObjectPos + 1) % m_audioObjectPoolList.Count;
            audioComponent = m_audioObjectPoolList[m_iCurAudioObjectPos].GetComponent<AudioSource>();
        }

        // Resets the reused source so no earlier clip, position or faded volume carries over.
        audioComponent.clip = null;
        audioComponent.time = 0;
        audioComponent.volume = m_fNarrationVolume;

        return audioComponent.gameObject;
    }
    void CreateSoundNameList()
    {
        int nResourceNumber = m_audioResources.Length;
        for (int i = 0; i < nResourceNumber; ++i)
        {
            m_strSoundNameList.Add(m_audioResources[i].name);
        }
    }

    GameObject CreateSound(AudioClip audioClip)
    {
        GameObject goCreatedSound = GetAudioObject();
        goCreatedSound.name = audioClip.name;
        goCreatedSound.GetComponent<AudioSource>().clip = audioClip;

        m_currentSoundScrt = goCreatedSound.GetComponent<TbSound>();
        m_currentSoundScrt.m_fStartTime = 0;
        // The end time equals the clip length, so CheckAudioStop lets these play to their end.
        m_currentSoundScrt.m_fEndTime = audioClip.length;
        m_currentSoundScrt.m_bPause = false;
        return goCreatedSound;
    }

    /// <summary>
    /// Prepares a source with a start and end window but does not play it; PlayAudioObject, the
    /// only code that seeks to m_fStartTime, is reached only from Play.
    /// </summary>
    public GameObject CreateSound(string sName, float fStart, float fEnd, AudioClip audio)
    {
        GameObject goCreatedSound = GetAudioObject();
        goCreatedSound.name = sName;
        goCreatedSound.GetComponent<AudioSource>().clip = audio;

        m_currentSoundScrt = goCreatedSound.GetComponent<TbSound>();
        m_currentSoundScrt.m_fStartTime = fStart;
        m_currentSoundScrt.m_fEndTime = fEnd;
        m_currentSoundScrt.m_bPause = false;

        return goCreatedSound;
    }

    public void CreateSound(string strName, float fStart, float fEnd, int iIndex)
    {
        // iIndex follows the order Resources.LoadAll returned at Init.
        CreateSound( strName, fStart, fEnd, m_audioResources[iIndex]);
    }

    /// <summary>
    /// Checks the names loaded at Init, not the pooled sources.
    /// </summary>
    public bool IsThereASoundCreated(string strName)
    {
        int nSoundNameCount = m_strSoundNameList.Count;
        for (int i = 0; i < nSoundNameCount; ++i)
        {
            if (m_strSoundNameList[i].CompareTo(strName) == 0)
            {
                return true;
            }
        }
        return false;
    }

    int GetSoundListIndexByName(string strName)
    {
        return m_strSoundNameList.IndexOf(strName);
    }

    public void Play(string strResourceName, bool bLoop = false)
    {
        int index = GetSoundListIndexByName(strResourceName);

        // An unknown name gives index -1, and indexing the clip array with it throws.
        PlayAudioObject(CreateSound(m_audioResources[index]), bLoop);
    }

    public void Play(AudioClip clip, bool bLoop = false)
    {
        PlayAudioObject(CreateSound(clip), bLoop);
    }

    public void PlayBGM(AudioClip clip, bool bLoop = true)
    {        
        //실행중인 배경음
        //작아지다 바뀌어라!
        if (m_goBgmAudio.audio.isPlaying && m_goBgmAudio.audio.clip != clip)
        {
            // A different clip already playing is queued behind a fade-out; a later call before
            // the swap replaces the queued clip.
            m_iBGMState = 2;
            m_nextAudioClip = clip;
        }
        else
        {
            // Otherwise, even when the same clip is playing, the source restarts from the
            // beginning at volume 0 and fades in.
            m_iBGMState = 1;
            m_goBgmAudio.audio.clip = clip;
            m_goBgmAudio.audio.time = 0;
            m_goBgmAudio.audio.volume = 0;
            m_goBgmAudio.audio.loop = bLoop;
            m_goBgmAudio.audio.Play();
        }
    }
    public void StopBGM()
    {
        if (m_goBgmAudio.audio.isPlaying)
        {
            //작아지다 중지!
            m_iBGMState = 2;
            // A clip queued by PlayBGM would start after the fade.
            m_nextAudioClip = null;
        }
    }
    public void PauseBGM()
    {
        if (m_goBgmAudio.audio.isPlaying)
        {
            // Update fades this down and then pauses rather than stops.
            m_iBGMState = 3;
        }
    }
    public void PlayBGMCont()
    {
        // Resumes at the paused position, fading in from 0 to the stored BGM volume.
        if (m_goBgmAudio.audio != null)
        {
            m_iBGMState = 1;
            m_goBgmAudio.audio.volume = 0;
            m_goBgmAudio.audio.Play();
        }
    }

    /// <summary>
    /// The fade looks up the source by name, so it reaches the first playing pooled source with
    /// that name.
    /// </summary>
    public void StopLastSound()
    {
        UnityEngine.Debug.Log("StopLastSound()");
        if (m_goCurrendAudio)
        {
            FadeOut(m_goCurrendAudio.name);
            // Cleared so a second call does nothing until the next Play.
            m_goCurrendAudio = null;
        }

    }

    /// <summary>
    /// Pause and PlayCont act only on the first name match, and names repeat when a clip plays
    /// twice. Stop passes over stopped matches and FadeOut over matches not playing.
    /// </summary>
    public void Pause(string strResourceName)
    {
        int iAudioObjectCount = m_audioObjectPoolList.Count;
        for (int i = 0; i < iAudioObjectCount; ++i)
        {
            if (m_audioObjectPoolList[i].name.CompareTo(strResourceName) == 0)
            {
                m_audioObjectPoolList[i].audio.Pause();
                // The flag lets Stop find the source and ContinueAllSound resume it.
                m_audioObjectPoolList[i].GetComponent<TbSound>().m_bPause = true;
                break;
            }
        }
    }

    public void Stop(AudioClip audioClip)
    {
        Stop(audioClip.name);
    }

    public void Stop(string strResourceName)
    {
        int iAudioObjectCount = m_audioObjectPoolList.Count;
        for (int i = 0; i < iAudioObjectCount; ++i)
        {
            // Matches sources that are playing or flagged as paused, since a paused source does
            // not report isPlaying.
            if (m_audioObjectPoolList[i].name.CompareTo(strResourceName) == 0 &&
                (m_audioObjectPoolList[i].audio.isPlaying || m_audioObjectPoolList[i].GetComponent<TbSound>().m_bPause))
            {
                m_audioObjectPoolList[i].audio.Stop();
                // Clearing the flag keeps ContinueAllSound from restarting it.
                m_audioObjectPoolList[i].GetComponent<TbSound>().m_bPause = false;
                break;
            }
        }
    }

    public void FadeOut(AudioClip audioClip)
    {
        FadeOut(audioClip.name);
    }

    public void FadeOut(string strResourceName)
    {
        int iAudioObjectCount = m_audioObjectPoolList.Count;
        for (int i = 0; i < iAudioObjectCount; ++i)
        {
            // The first check skips pool entries whose GameObject has been destroyed.
            if (m_audioObjectPoolList[i] && m_audioObjectPoolList[i].name.CompareTo(strResourceName) == 0)
            {
                if (m_audioObjectPoolList[i].audio.isPlaying)
                {
                    // Only the first playing match is faded.
                    StartCoroutine(CoFadeOut(m_audioObjectPoolList[i].gameObject));
                    break;
                }
            }
        }
    }

    IEnumerator CoFadeOut(GameObject goFadeOutAudio)
    {
        // Each 0.1 s step halves the volume (Lerp with t 0.5); from 0.5 it falls below 0.01 after
        // six steps, about 0.6 s. The loop also ends if the source stops or is paused meanwhile.
        while(goFadeOutAudio.audio.isPlaying && goFadeOutAudio.audio.volume > 0.01f)
        {
            goFadeOutAudio.audio.volume = Mathf.Lerp(goFadeOutAudio.audio.volume, 0f, 0.5f);
            yield return new WaitForSeconds(0.1f);
        }
        // Left at volume 0; GetAudioObject sets the narration volume again on reuse.
        goFadeOutAudio.audio.volume = 0f;
        goFadeOutAudio.audio.Stop();
        goFadeOutAudio.GetComponent<TbSound>().m_bPause = false;
    }

    public void StopContainStringAll( string strResourceName )
    {
        int iAudioObjectCount = m_audioObjectPoolList.Count;
        for (int i = 0; i < iAudioObjectCount; ++i)
        {
            // Substring match, so every source whose name contains the text is stopped; m_bPause
            // is not cleared, so ContinueAllSound would start a paused match again.
            if (m_audioObjectPoolList[i].name.Contains(strResourceName))
            {
                m_audioObjectPoolList[i].audio.Stop();
            }
        }
    }

    public void PlayCont(string strResourceName)
    {
        int iAudioObjectCount = m_audioObjectPoolList.Count;
        for (int i = 0; i < iAudioObjectCount; ++i)
        {
            if (m_audioObjectPoolList[i].name.CompareTo(strResourceName) == 0)
            {
                // Resumes a paused source, or starts a stopped one, on the first name match.
                m_audioObjectPoolList[i].audio.Play();
                m_audioObjectPoolList[i].GetComponent<TbSound>().m_bPause = false;
                break;
            }
        }
    }

    public void PlayCont(string strResourceName, float fTime)
    {
        int iAudioObjectCount = m_audioObjectPoolList.Count;
        for (int i = 0; i < iAudioObjectCount; ++i)
        {
            if (m_audioObjectPoolList[i].name.CompareTo(strResourceName) == 0)
            {
                // Seeks before playing, which can also start a window set by CreateSound at its
                // fStart.
                m_audioObjectPoolList[i].audio.time = fTime;
                m_audioObjectPoolList[i].audio.Play();
                m_audioObjectPoolList[i].GetComponent<TbSound>().m_bPause = false;
                break;
            }
        }
    }


    /// <summary>
    /// Records the source as current for StopLastSound, seeks to its start time (0 for sources from
    /// Play) and applies the loop flag.
    /// </summary>
    void PlayAudioObject(GameObject goSound, bool bLoop=false)
    {
		m_goCurrendAudio = goSound;
		m_currentSoundScrt = goSound.GetComponent<TbSound> ();
		goSound.audio.time = m_currentSoundScrt.m_fStartTime;
		goSound.audio.loop = bLoop;
		goSound.audio.Play ();
    }

    /// <summary>
    /// Runs every frame from Update and enforces m_fEndTime, stopping a source on the first frame
    /// its time passes that value, so up to one frame late; a looping clip whose end time equals
    /// its length wraps around before passing it.
    /// </summary>
    void CheckAudioStop()
    {
        int iAudioObjectCount = m_audioObjectPoolList.Count;
        for (int i = 0; i < iAudioObjectCount; ++i)
        {
            if (m_audioObjectPoolList[i].audio.isPlaying &&
                m_audioObjectPoolList[i].audio.time > m_audioObjectPoolList[i].GetComponent<TbSound>().m_fEndTime)
            {
                m_audioObjectPoolList[i].audio.Stop();
            }
        }
    }
}
