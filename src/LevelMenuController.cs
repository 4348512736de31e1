/*
 * Drives the chapter and level select menu. Start totals saved stars for all three chapters.
 * Arriving from MainMenu, it quietly restores chapter unlocks earned earlier; otherwise it either
 * plays one pending chapter unlock or reopens the current chapter's levels. It then scrolls the
 * list toward the current level. GenerateLevel fills contentObject with level buttons kept in
 * m_levelList, which ClearLevel destroys when the panel closes.
 */
using Spine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelMenuController : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, before any Start runs, so level buttons can read pins and the Fade from their
    /// own Start.
    /// </summary>
    public static LevelMenuController instance = null;

    public GameObject levelPrefab;
    public GameObject contentObject;
    int levelCount;

    public Text chStarText;
    public Text totalStarText;

    [Header("UI Session")]
    public GAui chapterPanel;
    public GAui levelSelectPanel;
    public GAui infoPanel;
    public GAui levelPanel;
    public GameObject levelBG;
    public GAui requireBox;
    public Text requireText;

    public Sprite[] pins;

    public GameObject[] chapters;

    int ch1TotalStar;
    int ch2TotalStar;
    int ch3TotalStar;

    int overallStar;

    /// <summary>
    /// Chapter 2 needs 35 stars from chapter 1 alone; chapter 3 needs 70 across all chapters.
    /// </summary>
    int starsToUnlockCh2 = 35;
    int starsToUnlockCh3 = 70;

    #region List Sessions
    List<GameObject> m_levelList = new List<GameObject>();
    #endregion

    void Awake()
    {
        instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        if (!PlayerPrefs.HasKey("CHAPTER_UNLOCK_COUNT"))
        {
            // Chapter 1 counts as unlocked from the first run, so a count of 3 means both later
            // chapters are open.
            PlayerPrefs.SetInt("CHAPTER_UNLOCK_COUNT", 1);
        }
        
        levelBG.SetActive(false);

        // Each chapter total sums levels 1 through its reached level. An absent "CHAPTER-n" key
        // reads 0, giving a total of 0.
        for (int i = 1; i <= PlayerPrefs.GetInt("CHAPTER-1"); i++)
        {
            ch1TotalStar += PlayerPrefs.GetInt("LEVEL1-" + i, 0);
        }

        for (int i = 1; i <= PlayerPrefs.GetInt("CHAPTER-2"); i++)
        {
            ch2TotalStar += PlayerPrefs.GetInt("LEVEL2-" + i, 0);
        }

        for (int i = 1; i <= PlayerPrefs.GetInt("CHAPTER-3"); i++)
        {
            ch3TotalStar += PlayerPrefs.GetInt("LEVEL3-" + i, 0);
        }

        overallStar = ch1TotalStar + ch2TotalStar + ch3TotalStar;

        // The unlock count decides what reopens: 2 opens chapter 2, and 3 opens chapters 2 and 3,
        // with no animation.
        if(PlayerPrefs.GetString("PREVIOUS_SCENE") == "MainMenu")
        {
            if(PlayerPrefs.GetInt("CHAPTER_UNLOCK_COUNT") == 3)
            {
                chapters[1].GetComponent<ChapterScript>().DoUnlock();
                chapters[2].GetComponent<ChapterScript>().DoUnlock();
            }
            else if(PlayerPrefs.GetInt("CHAPTER_UNLOCK_COUNT") == 2)
            {
                chapters[1].GetComponent<ChapterScript>().DoUnlock();
            }
        }
        else
        {
            MusicPlayer.instance.ChangeMusic(1);
            // The HasKey checks make each unlock happen once. Only one branch runs per Start, so
            // if both thresholds are newly met, chapter 3 unlocks on a later visit.
            if (ch1TotalStar >= starsToUnlockCh2 && !PlayerPrefs.HasKey("ISCH2UNLOCK"))
            {
                if (!chapters[1].GetComponent<ChapterScript>().isUnlock)
                {
                    chapters[1].GetComponent<ChapterScript>().DoUnlockAnimation();
                }
                else
                {
                    chapters[1].GetComponent<ChapterScript>().DoUnlock();
                }
                // Saved right away, so later visits skip this branch even though the animation is
                // still playing.
                PlayerPrefs.SetInt("ISCH2UNLOCK", 1);
            }
            else if (overallStar >= starsToUnlockCh3 && !PlayerPrefs.HasKey("ISCH3UNLOCK"))
            {
                if (!chapters[2].GetComponent<ChapterScript>().isUnlock)
                {
                    chapters[2].GetComponent<ChapterScript>().DoUnlockAnimation();
                }
                PlayerPrefs.SetInt("ISCH3UNLOCK", 1);
            }
            else
            {
                // With no unlock pending, the chapter just played reopens with a 0.1 s move-in
                // instead of the 2 s used on a click.
                GenerateLevel(PlayerPrefs.GetInt("CUR_CHAPTER"));
                levelPanel.m_MoveIn.Time = 0.1f;
                levelPanel.MoveIn();
                levelBG.SetActive(true);
            }
        }

        chStarText.text = ch1TotalStar.ToString()+"/45";
        totalStarText.text = overallStar.ToString();

        

        float curPivotX = 0;

        int curLvl = PlayerPrefs.GetInt("CUR_LEVEL", 0);
        int curChapter = PlayerPrefs.GetInt("CUR_CHAPTER", 1);

        // Levels below 5 scroll to the start. For example, chapter 1 level 9 gives a pivot of 9/15
        // = 0.6, and chapter 3 level 8 gives 8/10 = 0.8.
        if (curLvl < 5) curLvl = 0;
        else if (curLvl > 12)curLvl = 15;

        if(curChapter == 1 || curChapter == 2)
        {
            curPivotX = curLvl / 15f;
        }
        else
        {
            curPivotX = curLvl / 10f;
        }

        contentObject.GetComponent<RectTransform>().pivot = new Vector2(curPivotX, 0.5f);
    }

    void GenerateLevel(int chNum)
    {
        // Levels up to the reached level (default 1) get Init with their saved stars, or 0 if none
        // are saved. Later levels keep the prefab's locked look.
        int reachedLevel = PlayerPrefs.GetInt("CHAPTER-" + chNum, 1);
        // 15 and 10 levels line up with the 45 and 30 star maximums shown on the chapter buttons,
        // three stars per level.
        if (chNum == 1 || chNum == 2)
        {
            levelCount = 15;
        }
        else
        {
            levelCount = 10;
        }

        for (int i = 1; i <= levelCount; i++)
        {
            GameObject obj = Instantiate(levelPrefab, contentObject.transform.position, Quaternion.identity);
            obj.transform.SetParent(contentObject.transform, false);
            obj.name = "Level" + chNum + "-" + i;

            obj.GetComponent<LevelScript>().SetNum(chNum + " - " + i);

            m_levelList.Add(obj);

            if (i <= reachedLevel)
            {
                if (PlayerPrefs.HasKey("LEVEL" + chNum + "-" + i))
                {
                    obj.GetComponent<LevelScript>().Init(PlayerPrefs.GetInt("LEVEL" + chNum + "-" + i), chNum, i);
                }
                else
                {
                    obj.GetComponent<LevelScript>().Init(0, chNum, i);
                }
            }
        }
    }
    // Update is called once per frame
    void Update()
    {

    }

    #region Public Function
    public void OnClickChapter(ChapterScript chapterScript)
    {
        int chNum = chapterScript.chID;
        
        if (chapterScript.isUnlock)
        {
            // Creates the reached-level key on first entry, so level 1 becomes playable and is
            // counted in star sums.
            if (!PlayerPrefs.HasKey("CHAPTER-" + chNum))
            {
                PlayerPrefs.SetInt("CHAPTER-" + chNum, 1);
            }

            GenerateLevel(chNum);
            levelPanel.m_MoveIn.Time = 2;
            levelPanel.MoveIn();
            levelBG.SetActive(true);

            Debug.Log("You Click Chapter " + chNum);

        }
        else
        {
            Debug.Log("You Click Chapter " + chNum);
            requireBox.MoveIn();

            if (chNum == 2)
            {
                // For example, with 20 chapter-1 stars this shows "Require 15".
                requireText.text = "Require " + (starsToUnlockCh2 - ch1TotalStar);
            }
            else
            {
                requireText.text = "Require " + (starsToUnlockCh3 - overallStar);
            }
        }
    }

    public void OnClickChapterOne()
    {
        if (!PlayerPrefs.HasKey("CHAPTER-" + 1))
        {
            PlayerPrefs.SetInt("CHAPTER-" + 1, 1);
        }

        GenerateLevel(1);

        levelPanel.m_MoveIn.Time = 2;
        levelPanel.MoveIn();
        levelBG.SetActive(true);
    }

    public void OnClickBackChapter()
    {
        StartCoroutine(ChangeLevel());
    }

    IEnumerator ChangeLevel()
    {
        float delay = GetComponent<Fade>().BeginFade(1);
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene("MainMenu");
    }

    //When click level back button
    public void OnClickBackLevel()
    {
        levelPanel.m_MoveIn.Time = 2;
        levelPanel.MoveOut();
        // The buttons are destroyed after 0.5 s, so they stay visible while the panel slides out.
        StartCoroutine(ClearLevel());
        levelBG.SetActive(false);
    }

    IEnumerator ClearLevel()
    {
        yield return new WaitForSeconds(0.5f);

        // Removing index 0 each time empties the list, so the next GenerateLevel starts with no
        // leftover buttons.
        while (m_levelList.Count != 0)
        {
            Destroy(m_levelList[0]);
            m_levelList.RemoveAt(0);
        }
    }

    public void OnCloseRequireBox()
    {
        requireBox.MoveOut();
    }


    #endregion

}
