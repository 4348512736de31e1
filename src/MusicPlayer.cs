/*
 * Keeps one background-music player alive across scene loads and stores the on/off choice in
 * PlayerPrefs under PLAY_MUSIC. Awake keeps a single shared instance, Start loads the menu clip
 * and applies the saved choice, and other scripts use PlayMusic and ChangeMusic through instance.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public static MusicPlayer instance;

    public AudioClip menuBgMusic;
    public AudioClip gameMusic;
    public bool isPlayMusic = true;

    AudioSource m_audioSource;

    private void Awake()  // Called when script is initialized
    {
        // The first player to wake becomes the shared instance and survives scene changes; any
        // later copy destroys itself so the music is not doubled.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else if (instance != this)
        {
            Destroy(this.gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        m_audioSource = GetComponent<AudioSource>();
        if(m_audioSource == null)
        {
            Debug.Log("There is no Audio Source attach to this object.");
        }

        m_audioSource.clip = menuBgMusic;

        // A missing key means a first run, so music defaults to on and 1 is stored; a stored 0
        // leaves the clip loaded but silent.
        if (PlayerPrefs.HasKey("PLAY_MUSIC"))
        {
            if(PlayerPrefs.GetInt("PLAY_MUSIC") == 1)
            {
                m_audioSource.Play();
                isPlayMusic = true;
            }
            else
            {
                isPlayMusic = false;
            }
        }
        else
        {
            PlayerPrefs.SetInt("PLAY_MUSIC", 1);
            m_audioSource.clip = menuBgMusic;
            m_audioSource.Play();
        }
    }

    /// <summary>
    /// The choice is written to PlayerPrefs before the source plays or pauses, so it also applies
    /// on later runs.
    /// </summary>
    public void PlayMusic(bool isPlay)
    {
        if(isPlay)
        {
            PlayerPrefs.SetInt("PLAY_MUSIC", 1);
            isPlayMusic = true;
            m_audioSource.Play();
        }
        else
        {
            PlayerPrefs.SetInt("PLAY_MUSIC", 0);
            isPlayMusic = false;
            m_audioSource.Pause();
        }
    }

    /// <summary>
    /// Only 1 selects the menu clip; any other number, 0 or 2 alike, selects the game clip, which
    /// starts only while music is enabled.
    /// </summary>
    public void ChangeMusic(int musicNum)
    {
        if(musicNum == 1)
        {
            m_audioSource.clip = menuBgMusic;
        }
        else
            m_audioSource.clip = gameMusic;

        if(isPlayMusic)
            m_audioSource.Play();
    }
}
