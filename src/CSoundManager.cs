using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// CSoundManager is a sound and music handling class.
/// Allows for switching music smoothly, playing sounds and editing volume options.
/// Easily create and destoy a CSoundManager by calling its functions fetch() and clear()
/// Each unfinished MainController CAN have one CSoundManager only -
/// making sure it is created once per program should be done in StartUpManager.
/// </summary>
public class CSoundManager {
    #region constants
    public enum BGM
    {
        menu,
        ingame,
        none
    }
    
    public enum SFX
    {
        foldPaper,
        menuSwipe,
        redo,
        undo,
        button,
        level_win,
        level_fail,
        level_locked,
        level_select,
        border,
        unlock_star,
        unlock_level,
        unlock_package,
        none
    }
    
    private const string c_strPath = "sound/";
    private const string c_strPathMusic = "sound/music/";
    private const string c_strPathSounds = "sound/effects/";
    private const string c_strMuteMusicKey = "muteMusic";
    private const string c_strMuteSFXKey = "muteSFX";
    /// <summary>
    /// Length in seconds of a music crossfade; update advances it with the frame delta.
    /// </summary>
    private const float c_fBlendTime = 3f;
    #endregion
    #region members
    private GameObject m_goAnchor;
    private GameObject m_goAnchorSFX;
    private AudioSource m_audioSourceFront;
    private AudioSource m_audioSourceBack;
    private float m_fVolume;
    private float m_fBlendTimer;
    private bool m_bMuteSFX;

    private Dictionary<BGM, AudioClip> m_dicBGMs;
    private Dictionary<SFX, AudioClip> m_dicSFXs;
    private Dictionary<SFX, AudioSource> m_dicSFXPlayers;

    private BGM m_bgmPlayingCurrently;
    #endregion

    
    /// <summary>
    /// Creates a new CSoundManager with all audio resources, game objects and default settings.
    /// </summary>
    private CSoundManager()
    {
        m_goAnchor = new GameObject();
        m_goAnchor.name = "MusicSource";
        m_goAnchorSFX = new GameObject();
        m_goAnchorSFX.name = "AudioSource";

        // A stored value above zero means muted; a missing key reads as 0, so music starts
        // unmuted.
        bool bMusicIsMuted = PlayerPrefs.GetInt(c_strMuteMusicKey) > 0;

        m_audioSourceFront = m_goAnchor.AddComponent<AudioSource>();
        m_audioSourceFront.loop = true;
        m_audioSourceFront.volume = 1f;
        m_audioSourceFront.mute = bMusicIsMuted;
        // Two looping sources let the old track fade out while the new one fades in.
        m_audioSourceBack = m_goAnchor.AddComponent<AudioSource>();
        m_audioSourceBack.loop = true;
        // This sets the front source a second time; the back source keeps its default volume until
        // update or Volume changes it.
        m_audioSourceFront.volume = 1f;
        m_audioSourceBack.mute = bMusicIsMuted;
        m_fVolume = m_audioSourceFront.volume;

        // create dictionaries of all sounds and music tracks, and load SFX clips
        m_dicBGMs = loadMusic();
        m_dicSFXs = loadSound();
        m_dicSFXPlayers = new Dictionary<SFX, AudioSource>();
        m_bgmPlayingCurrently = BGM.none;

        m_bMuteSFX = PlayerPrefs.GetInt(c_strMuteSFXKey) > 0;
    }

    #region management

    /// <summary>
    /// Private class instance.
    /// </summary>
    private static CSoundManager s_cInstance = null;

    /// <summary>
    /// Returns the current instance of the CSoundManager. Creates a new one, if none exists. 
    /// There can be only one CSoundManager per game process.
    /// </summary>
    /// <returns>CSoundManager instance.</returns>
    public static CSoundManager fetch()
    {
        if (s_cInstance == null)
        {
            s_cInstance = new CSoundManager();
        }
        return s_cInstance;
    }

    /// <summary>
    /// Resets and removes all structures and storage in the CSoundManager
    /// - useful for when the game is closing.
    /// </summary>
    public static void clear()
    {
        // clear() needs fetch() to have been called first, because it reads the instance without a
        // null check.
        s_cInstance.m_audioSourceFront.Stop();
        s_cInstance.m_audioSourceBack.Stop();
        GameObject.Destroy(s_cInstance.m_goAnchor);
        GameObject.Destroy(s_cInstance.m_goAnchorSFX);
        s_cInstance = null;
    }
    #endregion

    /// <summary>
    /// Loads all BGM into memory and assigns them to their respective enums.
    /// </summary>
    /// <returns>Dictionary of all BGM clips.</returns>
    private Dictionary<BGM, AudioClip> loadMusic()
    {
        Dictionary<BGM, AudioClip> dict = new Dictionary<BGM, AudioClip>();
        dict[BGM.menu] = Resources.Load<AudioClip>(c_strPathMusic + "music01");
        dict[BGM.ingame] = Resources.Load<AudioClip>(c_strPathMusic + "music00");
        return dict;
    }

    /// <summary>
    /// Loads all SFX into memory and assigns them to their respective enums.
    /// </summary>
    /// <returns>Dictionary of all SFX clips.</returns>
    private Dictionary<SFX, AudioClip> loadSound()
    {
        Dictionary<SFX, AudioClip> dict = new Dictionary<SFX, AudioClip>();
        dict[SFX.undo] = Resources.Load<AudioClip>(c_strPathSounds + "undo00");
        dict[SFX.redo] = Resources.Load<AudioClip>(c_strPathSounds + "redo00");
        dict[SFX.menuSwipe] = Resources.Load<AudioClip>(c_strPathSounds + "swipe00");
        dict[SFX.foldPaper] = Resources.Load<AudioClip>(c_strPathSounds + "fold00");
        dict[SFX.border] = Resources.Load<AudioClip>(c_strPathSounds + "border00");
        dict[SFX.button] = Resources.Load<AudioClip>(c_strPathSounds + "button00");
        
        dict[SFX.level_win] = Resources.Load<AudioClip>(c_strPathSounds + "levelWin00");
        dict[SFX.level_fail] = Resources.Load<AudioClip>(c_strPathSounds + "levelFail00");
        
        dict[SFX.level_locked] = Resources.Load<AudioClip>(c_strPathSounds + "level_locked00");
        
        dict[SFX.level_select] = Resources.Load<AudioClip>(c_strPathSounds + "level_select00");
        
        dict[SFX.unlock_star] = Resources.Load<AudioClip>(c_strPathSounds + "unlock_star00");
        dict[SFX.unlock_level] = Resources.Load<AudioClip>(c_strPathSounds + "unlock_level00");
        dict[SFX.unlock_package] = Resources.Load<AudioClip>(c_strPathSounds + "unlock_package00");
        
        return dict;
    }

    /// <summary>
    /// Handle intra-frame management and music blending - must be called each frame.
    /// </summary>
    public void update(float dt)
    {
        // m_fBlendTimer starts at 0, so the first update calls fade the front source in from
        // silence before any track is played.
        if (m_fBlendTimer < c_fBlendTime)
        {
            m_fBlendTimer = Mathf.Min(c_fBlendTime, m_fBlendTimer + dt);
            // Volumes stay proportional to m_fVolume; at 1.5 s of 3 s with volume 0.8, both
            // sources play at 0.4.
            m_audioSourceFront.volume = m_fVolume * m_fBlendTimer / c_fBlendTime;
            m_audioSourceBack.volume = m_fVolume * (c_fBlendTime - m_fBlendTimer) / c_fBlendTime;
        }
        else if (m_audioSourceBack.isPlaying)
        {
            m_audioSourceBack.Stop();
        }
    }
    
    /// <summary>
    /// Play a background music track, with smooth transitioning from the old track.
    /// </summary>
    /// <param name="music">Constant of the background music track to play.</param>
    /// <param name="force">If TRUE, forces restart of the track, even if the same background music track is already playing.</param>
    public void playTrack(BGM music, bool force = false)
    {
        if (music != m_bgmPlayingCurrently || force)
        {
            // Stopping the back source first cuts off any fade that is still running before the
            // sources are swapped.
            m_audioSourceBack.Stop();
            AudioSource temp = m_audioSourceBack;
            m_audioSourceBack = m_audioSourceFront;
            m_audioSourceFront = temp;
            try
            {
                // BGM.none has no clip, so it lands in the catch and leaves the new front source
                // stopped and silent.
                m_audioSourceFront.clip = m_dicBGMs[music];
                m_audioSourceFront.volume = 0f;
                m_audioSourceFront.Play();
                m_bgmPlayingCurrently = music;
                m_fBlendTimer = 0;
            }
            catch (KeyNotFoundException)
            {
                m_bgmPlayingCurrently = BGM.none;
                Debug.Log("Music could not be started: " + music);
            }
        }
        m_audioSourceFront.loop = true;
        m_audioSourceBack.loop = true;
    }
    
    /// <summary>
    /// Play a sound effect track immediately, unless sound effects are muted.
    /// </summary>
    /// <param name="sound">Constant of the sound effect track to play.</param>
    public void playSound(SFX sound)
    {
        if (m_bMuteSFX)
        {
            return;
        }
        if (!m_dicSFXPlayers.ContainsKey(sound))
        {
            // One AudioSource is made per effect the first time it plays, so the same effect
            // restarts itself while different effects overlap.
            m_dicSFXPlayers[sound] = m_goAnchorSFX.AddComponent<AudioSource>();
        }
        // An SFX value without a loaded clip, such as SFX.none, throws KeyNotFoundException here.
        m_dicSFXPlayers[sound].clip = m_dicSFXs[sound];
        m_dicSFXPlayers[sound].volume = 1f;
        m_dicSFXPlayers[sound].Play();
    }
	
    #region accessors

	/// <summary>
	/// Gets or sets the volume setting for the music stream.
	/// </summary>
	public float Volume {
        get
        {
            return m_fVolume;
        }
        set
        {
            m_fVolume = value;
            // Recomputes both volumes from the current fade position, so changing volume mid-fade
            // keeps the blend ratio.
            m_audioSourceBack.volume = m_fVolume * (c_fBlendTime - m_fBlendTimer) / c_fBlendTime;
            m_audioSourceFront.volume = m_fVolume * m_fBlendTimer / c_fBlendTime;
        }
    }

    /// <summary>
    /// Gets or sets whether music is muted.
    /// If true, music is muted and UNITY sets all music channels to 0 dB.
    /// </summary>
    public bool MuteMusic
	{
        get
	    {
            return m_audioSourceFront.mute;
        }
        set
	    {
            // The setting is saved before the sources change, so it persists even if the tracking
            // call throws.
            PlayerPrefs.SetInt(c_strMuteMusicKey, (value ? 1 : 0));
			m_audioSourceFront.mute = value;
            m_audioSourceBack.mute = value;
            CTrackingManager.fetch().sendSoundMusicEvent(value);
        }
    }

    /// <summary>
    /// Gets or sets whether sound effects are muted.
    /// Sound effects must be muted and unmuted when loaded/dropped, as opposed to modifying the stream.
    /// </summary>
    public bool MuteSFX
	{
        get
	    {
            return m_bMuteSFX;
        }
        set
	    {
            m_bMuteSFX = value;
            PlayerPrefs.SetInt(c_strMuteSFXKey, (value ? 1 : 0));
            // Only sources that exist already are muted; m_bMuteSFX makes playSound skip later
            // effects.
            AudioSource[] aAudioSources = m_goAnchorSFX.GetComponents<AudioSource>();
            for(int i = 0; i < aAudioSources.Length; i++)
            {
                aAudioSources[i].mute = value;
            }
            CTrackingManager.fetch().sendSoundEffectsEvent(value);
        }
    }
    #endregion
}
