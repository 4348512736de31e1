/*
 * Controls one level button in the level list. LevelMenuController calls SetNum on every button
 * but Init only on reached levels. Init unlocks the button, shows its saved stars and records its
 * chapter and level. A click stores those as CUR_CHAPTER and CUR_LEVEL and fades into "Game" using
 * the menu's Fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using UnityEngine.SceneManagement;

public class LevelScript : MonoBehaviour
{
    public Image pinImage;
    public Text levelNumText;
    public SkeletonGraphic lockImg;
    public GameObject[] stars;

    int m_curChapter;
    int m_curLevel;

    // Start is called before the first frame update
    void Start()
    {
        // Picks a random pin sprite from the menu's shared array for each button.
        pinImage.sprite = LevelMenuController.instance.pins[Random.Range(0, LevelMenuController.instance.pins.Length)];
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetNum(string strNum)
    {
        levelNumText.text = strNum;
    }

    public void Init(int starCount, int ch, int lvl)
    {
        m_curChapter = ch;
        m_curLevel = lvl;

        levelNumText.text = ch + " - " + lvl;
        GetComponent<Button>().interactable = true;
        lockImg.gameObject.SetActive(false);
        GetComponent<Image>().color = Color.white;

        // Turns on the first starCount star objects; a count of 0 leaves them all hidden.
        for (int i = 0; i < starCount; i++)
        {
            stars[i].SetActive(true);
        }
    }

    public void OnClick()
    {
        // LevelMenuController.Start reads these back to reopen this chapter and scroll to this
        // level.
        PlayerPrefs.SetInt("CUR_CHAPTER", m_curChapter);
        PlayerPrefs.SetInt("CUR_LEVEL", m_curLevel);
        StartCoroutine(ChangeLevel());
    }

    IEnumerator ChangeLevel()
    {
        float delay = LevelMenuController.instance.gameObject.GetComponent<Fade>().BeginFade(1);
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene("Game");
    }
}
