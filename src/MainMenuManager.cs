/*
 * Main menu screen. Play marks the previous scene and fades into level selection, and the test
 * button jumps straight to chapter 4 level 1 in TestScene. Info and settings panels slide in over
 * a blurred background, the sound toggle switches MusicPlayer on or off, and Escape quits.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class MainMenuManager : MonoBehaviour
{
    public GAui blurBackground;
    public GAui infoPanel;
    public GAui settingPanel;
    public GameObject crossImg;

    private AudioSource mainAudioSource;
    public AudioSource clickAudioSource;

    void Start()
    {
        // Needs a MusicPlayer instance already in the scene.
        mainAudioSource = MusicPlayer.instance.gameObject.GetComponent<AudioSource>();
        // Both panels are activated up front so their MoveIn animations can play later.
        infoPanel.gameObject.SetActive(true);
        settingPanel.gameObject.SetActive(true);
    }

    void Update ()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void OnClickPlay()
    {
        clickAudioSource.Play();
        PlayerPrefs.SetString("PREVIOUS_SCENE", "MainMenu");
        StartCoroutine(ChangeLevel());
    }

    IEnumerator ChangeLevel()
    {
        float delay = GetComponent<Fade>().BeginFade(1);
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene("LevelScene");
    }

    public void OnClickInfo()
    {
        blurBackground.gameObject.SetActive(true);
        blurBackground.MoveIn();
        infoPanel.MoveIn();
        clickAudioSource.Play();
    }

    public void OnClickInfoOk()
    {
        blurBackground.MoveOut();
        infoPanel.MoveOut();
    }

    public void OnClickSetting()
    {
        blurBackground.gameObject.SetActive(true);
        // A PLAY_MUSIC value of 0, which is also the result when the key is absent, shows the
        // muted cross.
        if (PlayerPrefs.GetInt("PLAY_MUSIC") == 0)
        {
            crossImg.SetActive(true);
        }
        blurBackground.MoveIn();
        settingPanel.MoveIn();
        clickAudioSource.Play();
    }

    public void OnClickToggleSound()
    {
        
        // The toggle follows whether music is actually playing, not the saved setting.
        if (mainAudioSource.isPlaying)
        {
            crossImg.SetActive(true);
            MusicPlayer.instance.PlayMusic(false);
        } else
        {
            crossImg.SetActive(false);
            MusicPlayer.instance.PlayMusic(true);
        }
    }

    public void OnClickSettingOk()
    {
        blurBackground.MoveOut();
        settingPanel.MoveOut();
    }

    public void OnClickTest()
    {
        clickAudioSource.Play();
        PlayerPrefs.SetString("PREVIOUS_SCENE", "MainMenu");
        // Chapter 4 matches the four-table layout in LevelManager.GetTable.
        PlayerPrefs.SetInt("CUR_CHAPTER", 4);
        PlayerPrefs.SetInt("CUR_LEVEL", 1);
        Debug.Log("Level " + this.gameObject.name + " is clicked.");
        SceneManager.LoadScene("TestScene");
    }
}
