/*
 * Runs one level of the shop game. On Start it reads the chapter and level from PlayerPrefs and
 * has LevelManager load that level. DisplayTodayTask then copies the targets and the time limit,
 * and splits the level's characters into a family pool (tagged "NoMoney") and a paying pool.
 * StartGame starts the timer and a self-restarting SpawnCustomer coroutine, which takes a
 * character out of a pool and seats an instance of it at a free table; AddExitChar puts the
 * character back into its pool when it leaves. AddReward fills the money and heart bars and counts
 * stars. Once the timer runs out, the win or lose panel appears as soon as the shop is empty.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other scripts reach this manager through it.
    /// </summary>
    public static GameManager instance;

    /// <summary>
    /// Keeps the tutorial from starting and stops DisplayWonStar from saving stars or unlocking the
    /// next level.
    /// </summary>
    public bool isTestLevel;
    public GameObject wonParticle;
    public GameObject spawnPoint;
    public GameObject endPoint;

    [HideInInspector]
    public GameObject curSelectObject;

    public bool isMousePressing;
    public GameObject blackPanel;

    /// <summary>
    /// While set, the timer does not advance and GetEmptyChair hands out table 0; the first
    /// customer to leave clears it.
    /// </summary>
    public bool isTutorialMode;

    public GameObject pointer;
    public GameObject unlockItem;

    public GameObject comicPanel;

    public AudioClip getFoodSound;
    public AudioClip wrongFoodSound;

    [Space, Header("Money Bar UI")]
    public Image moneyProgressBar;
    public GameObject moneyBarStar1;
    public GameObject moneyBarStar2;

    [Space, Header("Heart Bar UI")]
    public Image heartProgressBar;
    public GameObject heartBarStar;

    [Space, Header("Timer Bar UI")]
    public Image timerProgressBar;
    public GAui closeSign;

    [Space, Header("Today Level")]
    public GAui todayLevelPanel;
    public Text requireMoney;
    public Text requireHeart;
    /// <summary>
    /// Targets are copied from LevelManager in DisplayTodayTask, so they are zero until that runs.
    /// </summary>
    private int m_targetMoney;
    private int m_targetHeart;
    private float m_levelTime;
    /// <summary>
    /// Stars lit so far, 0 to 3: two from the money bar and one from the heart bar; LevelWon can
    /// overwrite it.
    /// </summary>
    private int m_starCount;

    private int m_curMoney;
    private int m_curHeart;
    private float m_curLevelTime;

    /// <summary>
    /// Set once the timer fills; SpawnCustomer stops its chain and AddExitChar starts checking for
    /// the level result.
    /// </summary>
    private bool m_shopClose;
    private bool m_showCloseSign;
    /// <summary>
    /// Set by StartGame; until then Update leaves the timer at zero.
    /// </summary>
    private bool m_isTimerStart;

    /// <summary>
    /// Chapter and level are 1-based, as stored in PlayerPrefs; LevelManager subtracts one before
    /// indexing.
    /// </summary>
    private int m_curCh;
    private int m_curLvl;

    [Space, Header("Pause UI")]
    public GAui pausePanel;

    [Space, Header("Won UI")]
    public GAui wonUiPanel;
    public Text wonMoneyText;
    public GameObject moneyDone;
    public Text wonHeartText;
    public GameObject heartDone;
    public Text wonMoneyAmountText;
    public Text wonHeartAmountText;
    public GameObject[] wonStars;
    public GameObject moneyUI;
    public GameObject heartUI;

    [Space, Header("Lose UI")]
    public GAui loseUiPanel;
    public Text moneyNeedText;
    public GameObject moneyUnfinish;
    public Text heartNeedText;
    public GameObject heartUnfinish;


    [HideInInspector]
    public bool isUiShowing;

    /// <summary>
    /// Percentage threshold compared with Random.Range(0, 100) in SpawnCustomer.
    /// </summary>
    private int familyChance;
    
    /// <summary>
    /// Spawned customer instances still in the scene; the level result waits until this is empty
    /// after closing.
    /// </summary>
    private List<GameObject> m_comingCustomers = new List<GameObject>();
    private GameObject m_curActiveUI;

    /// <summary>
    /// Prefab pools. A prefab leaves its pool when spawned and returns through AddExitChar, so a
    /// list entry is never seated twice at once.
    /// </summary>
    private List<GameObject> familyList = new List<GameObject> ();
    private List<GameObject> customerList = new List<GameObject> ();
    private GameObject[] m_table;

    /// <summary>
    /// Starts true and turns false with each spawn; in tutorial mode SpawnCustomer waits until
    /// AddExitChar sets it back.
    /// </summary>
    private bool isTutorialFinish = true;
    /// <summary>
    /// Set when LevelManager announces an unlock during InitLevel, so StartGame shows the unlock
    /// panel again.
    /// </summary>
    private bool isDisplayUnlockItem = false;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        pointer.SetActive(false);
        wonParticle.SetActive(false);

        // A missing SHOW_TUTORIAL key means the tutorial runs, except in a test level.
        if (! PlayerPrefs.HasKey("SHOW_TUTORIAL") && !isTestLevel)
        {
            isTutorialMode = true;
        }

        m_curHeart = 0;
        m_curLevelTime = 0;
        m_curMoney = 0;

        if (MusicPlayer.instance != null)
        {
            MusicPlayer.instance.ChangeMusic(2);
        }

        foreach (GameObject star in wonStars)
        {
            star.SetActive(false);
        }
        // LevelManager.InitLevel may call back into DisplayUnlockItem, so the star and panel setup
        // above comes first.
        InitLevel();

        comicPanel.SetActive(true);
    }

    private void InitLevel()
    {
        m_curCh = PlayerPrefs.GetInt("CUR_CHAPTER");
        m_curLvl = PlayerPrefs.GetInt("CUR_LEVEL");

        // Must run before DisplayTodayTask, which reads the targets this fills in.
        LevelManager.instance.InitLevel(m_curCh, m_curLvl);
    }

    public void DisplayTodayTask()
    {
        isUiShowing = true;
        m_curActiveUI = todayLevelPanel.gameObject;

        m_targetMoney = LevelManager.instance.targetMoney;
        m_targetHeart = LevelManager.instance.targetHeart;
        m_levelTime = LevelManager.instance.levelTime;

        todayLevelPanel.gameObject.SetActive(true);
        todayLevelPanel.MoveIn();
        requireMoney.text = "Earn " + m_targetMoney.ToString() + " Kyats.";
        requireHeart.text = "Earn " + m_targetHeart.ToString() + " Hearts.";

        ShowBlackPanel();
        // ProcessLevel adds to the existing pools rather than replacing them.
        ProcessLevel();
    }

    public void StartGame()
    {
        // The timer starts here, but Update also waits for isTutorialMode to clear.
        m_isTimerStart = true;
        isUiShowing = false;
        StartCoroutine(SpawnCustomer());
        todayLevelPanel.MoveOut();
        blackPanel.SetActive(false);

        // Freezing time holds the spawn chain too, because WaitForSeconds counts scaled time;
        // OnClickOkUnlockPanel restores it.
        if (isDisplayUnlockItem)
        {
            unlockItem.GetComponent<GAui>().MoveIn();
            blackPanel.SetActive(true);
            isUiShowing = true;
            Time.timeScale = 0.0f;
        }
    }

    void ProcessLevel()
    {
        m_table = LevelManager.instance.GetTable(m_curCh);
        // Characters tagged "NoMoney" go to the family pool, all others to the paying pool.
        GameObject[] chars = LevelManager.instance.GetChar(m_curCh, m_curLvl);

        familyChance = LevelManager.instance.GetFamilyChance(m_curCh, m_curLvl);

        foreach (GameObject gb in chars)
        {
            if (gb.tag == "NoMoney")
            {
                familyList.Add(gb);
            } else {
                customerList.Add(gb);
            }
        }
    }

    public void DisplayUnlockItem(Sprite s, string str) {
        // "OM" and "Coffee" also open the comic panel on pages 1 and 2; "R" marks a coffee-cup
        // unlock and changes how the unlock panel is initialised.
        if (str == "OM")
        {
            comicPanel.SetActive(true);
            comicPanel.transform.GetChild(0).GetComponent<ComicScript>().UnlockFood(1);
        }
        else if (str == "Coffee")
        {
            comicPanel.SetActive(true);
            comicPanel.transform.GetChild(0).GetComponent<ComicScript>().UnlockFood(2);
        }

        m_curActiveUI = unlockItem.gameObject;

        isUiShowing = true;
        isDisplayUnlockItem = true;

        unlockItem.SetActive(true);
        if (str == "R")
        {
            unlockItem.GetComponent<UnlockPanelScript>().Init(s, true);
        } else {
            unlockItem.GetComponent<UnlockPanelScript>().Init(s, false);
        }
        ShowBlackPanel();
    }

    /// <summary>
    /// Undoes StartGame's freeze and hides the overlay.
    /// </summary>
    public void OnClickOkUnlockPanel()
    {
        unlockItem.GetComponent<GAui>().MoveOut();
        isUiShowing = false;
        Time.timeScale = 1.0f;
        blackPanel.SetActive(false);
    }

    public void AddReward(int money, int heart)
    {
        m_curMoney += money;
        m_curHeart += heart;

        // Image.fillAmount is clamped to 0..1, so the bars stay full after a target is passed.
        // With targetMoney 200, reaching 110 money gives 0.55 and lights the first money star, and
        // 200 lights the second.
        moneyProgressBar.fillAmount = (float)m_curMoney / m_targetMoney;
        heartProgressBar.fillAmount = (float)m_curHeart / m_targetHeart;

        if (moneyProgressBar.fillAmount >= 0.55f)
        {
            // The white colour marks a star already counted, so each star adds to m_starCount at
            // most once.
            if (moneyBarStar1.GetComponent<Image>().color != Color.white) {
                m_starCount++;
            }
            moneyBarStar1.GetComponent<Image>().color = Color.white;
            if (moneyProgressBar.fillAmount >= 1)
            {
                if (moneyBarStar2.GetComponent<Image>().color != Color.white)
                {
                    m_starCount++;
                }
                moneyBarStar2.GetComponent<Image>().color = Color.white;
            }
        }

        if (heartProgressBar.fillAmount >= 1)
        {
            if (heartBarStar.GetComponent<Image>().color != Color.white)
            {
                m_starCount++;
            }
            heartBarStar.GetComponent<Image>().color = Color.white;
            // Hearts are capped at the target once it is reached; money is not.
            m_curHeart = m_targetHeart;
        }
    }

    /// <summary>
    /// Each run waits 1.5 s and seats at most one customer. It then waits 2 to 4 s and starts a
    /// fresh run, so spawning continues until m_shopClose ends the chain at the top.
    /// </summary>
    IEnumerator SpawnCustomer()
    {
        if (m_shopClose)
        {
            yield break;
        }

        yield return new WaitForSeconds(1.5f);

        if (isTutorialMode && !isTutorialFinish)
        {
            // In the tutorial only one customer is served at a time; this polls every 1.5 s until
            // that customer leaves.
            StartCoroutine(SpawnCustomer());
            yield break;
        }

        GameObject emptyChair = GetEmptyChair();

        // A wait that outlasts closing time seats no one.
        if (emptyChair != null && !m_shopClose)
        {
            GameObject customer = null;

            int i = 0;

            // Range(0,100) gives 0 to 99, so a familyChance of 30 picks a family about 31% of the
            // time. An empty paying pool, its characters all in the shop, skips this turn.
            if (Random.Range(0, 100)  > familyChance) {
                if (customerList.Count == 0) {
                    StartCoroutine(SpawnCustomer());
                    yield break;
                }

                i = Random.Range(0, customerList.Count);
                customer = customerList[i];
                customerList.RemoveAt(i);
            } else {
                if (familyList.Count == 0) {
                    StartCoroutine(SpawnCustomer());
                    yield break;
                }

                i = Random.Range(0, familyList.Count);
                customer = familyList[i];
                familyList.RemoveAt(i);
            }

            // The prefab is stored on the instance as myPrefabs so it can be returned to its pool
            // when the customer leaves.
            GameObject g = Instantiate(customer, spawnPoint.transform.position, Quaternion.identity);
            g.GetComponent<CharScript>().SetChair(emptyChair);
            // Marking the table as owned keeps GetEmptyChair from handing it out again.
            emptyChair.GetComponent<TableScript>().customer = g;
            emptyChair.GetComponent<TableScript>().isOwn = true;

            isTutorialFinish = false;
            g.GetComponent<CharScript>().myPrefabs = customer;
            m_comingCustomers.Add(g);

        }

        float ran = Random.Range(2f, 4f);
        yield return new WaitForSeconds(ran);
        StartCoroutine(SpawnCustomer());
    }

    /// <summary>
    /// c is the prefab returned to its pool and customer is the instance to destroy. Once the shop
    /// is closed, the last customer to leave decides the result.
    /// </summary>
    public void AddExitChar(GameObject c, GameObject customer)
    {
        // The first departure ends the tutorial, which lets the timer run and spawning continue
        // normally.
        if (isTutorialMode)
        {
            isTutorialMode = false;
            isTutorialFinish = true;
        }

        if (c.tag == "NoMoney")
        {
            familyList.Add(c);
        } else { 
            customerList.Add(c);
        }
        m_comingCustomers.Remove(customer);
        Destroy(customer);

        if (m_shopClose && m_comingCustomers.Count == 0)
        {
            if (m_starCount > 0)
            {
                wonUiPanel.gameObject.SetActive(true);
                wonUiPanel.MoveIn();
                wonMoneyText.text = "Earn " + m_targetMoney.ToString() + " Kyats.";
                wonHeartText.text = "Earn " + m_targetHeart.ToString() + " Hearts.";
                wonMoneyAmountText.text = m_curMoney.ToString();
                wonHeartAmountText.text = m_curHeart.ToString();

                // The money tick uses the same 55% threshold as the first money star.
                if (m_curMoney >= m_targetMoney * 0.55f)
                {
                    moneyDone.SetActive(true);
                }

                if (m_curHeart >= m_targetHeart)
                {
                    heartDone.SetActive(true);
                }

                StartCoroutine(DisplayWonStar());
            } else
            {
                DisplayLosePanel();
            }
        }
    }

    public void OnClickNextLevel()
    {
        // Chapter 3 level 10 leads to the Ending scene instead of level selection.
        if (m_curLvl == 10 && m_curCh == 3)
        {
            StartCoroutine(ChangeLevel("Ending"));
        }
        else
        {
            PlayerPrefs.SetString("PREVIOUS_SCENE", "Game");
            StartCoroutine(ChangeLevel("LevelScene"));
        }
        Debug.Log("The current chapter is, Ch : " + m_curCh + " Lvl : " + m_curLvl);
    }

    /// <summary>
    /// Sets the star count directly, bypassing the bars; Update calls it for keys 1 to 3.
    /// </summary>
    public void LevelWon(int stars)
    {
        m_starCount = stars;
        StartCoroutine(DisplayWonStar());
    }

    IEnumerator DisplayWonStar()
    {
        isUiShowing = true;
        wonUiPanel.gameObject.SetActive(true);
        wonUiPanel.MoveIn();
        wonParticle.SetActive(true);

        m_curActiveUI = wonUiPanel.gameObject;

        if (!isTestLevel)
        {
            // Best stars per level are kept under keys like "LEVEL2-5" and are overwritten only by
            // a higher count.
            if (m_starCount > PlayerPrefs.GetInt("LEVEL" + m_curCh + "-" + m_curLvl, 0))
            {
                PlayerPrefs.SetInt("LEVEL" + m_curCh + "-" + m_curLvl, m_starCount);
            }

            // If the next level has no saved stars yet, CHAPTER-n records the next level number,
            // e.g. CHAPTER-2 becomes 6 after clearing level 5.
            if (!PlayerPrefs.HasKey("LEVEL" + m_curCh + "-" + (m_curLvl + 1)))
            {
                PlayerPrefs.SetInt("CHAPTER-" + m_curCh, m_curLvl + 1);
            }
        }

        ShowBlackPanel();
        yield return new WaitForSeconds(1);

        // Stars appear half a second apart; wonStars needs at least m_starCount entries.
        for (int i = 0; i < m_starCount; ++i)
        {
            wonStars[i].SetActive(true);
            yield return new WaitForSeconds(0.5f);
        }
    }

    void DisplayLosePanel()
    {
        m_curActiveUI = loseUiPanel.gameObject;
        loseUiPanel.gameObject.SetActive(true);
        loseUiPanel.MoveIn();

        // Each requirement is shown as unfinished using the same thresholds the win panel uses.
        if (m_curMoney < m_targetMoney * 0.55f)
        {
            moneyUnfinish.SetActive(true);
        } else
        {
            moneyUnfinish.SetActive(false);
        }

        if (m_curHeart < m_targetHeart)
        {
            heartUnfinish.SetActive(true);
        } else
        {
            heartUnfinish.SetActive(false);
        }
        ShowBlackPanel();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            LevelWon(1);
        }

        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            LevelWon(2);
        }

        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            LevelWon(3);
        }

        if (m_isTimerStart && !isTutorialMode)
        {
            m_curLevelTime += Time.deltaTime;
        }

        // With levelTime 90, 45 s of play fills the bar to 0.5; the clamp below holds it at
        // exactly full.
        timerProgressBar.fillAmount = m_curLevelTime / m_levelTime;

        if (timerProgressBar.fillAmount >= 1)
        {
            m_curLevelTime = m_levelTime;
            m_shopClose = true;
            // m_showCloseSign makes the close sign and the empty-shop result happen only once;
            // otherwise the last leaving customer triggers the result in AddExitChar.
            if (!m_showCloseSign)
            {
                m_showCloseSign = true;
                closeSign.MoveIn();
                if (m_comingCustomers.Count == 0)
                {
                    if (m_starCount > 0)
                    {
                        StartCoroutine(DisplayWonStar());
                    } else
                    {
                        DisplayLosePanel();
                    }
                }
            }
        }

        if (Input.GetKeyDown (KeyCode.Space)) {
            // The Space key starts another spawn chain alongside any running one.
            StartCoroutine(SpawnCustomer());
        }

        if (Input.GetMouseButtonUp(0))
        {
            if(curSelectObject != null)
            {
                curSelectObject.GetComponent<DragItems>().MouseUp();
            }
            // Releasing the mouse always clears the pressing flag, whether or not an item was
            // held.
            instance.isMousePressing = false;
        }
    }

    /// <summary>
    /// Returns the first table whose isOwn is false, or null when all are taken. In the tutorial it
    /// returns table 0 and marks it owned whatever its state.
    /// </summary>
    GameObject GetEmptyChair()
    {
        if (isTutorialMode)
        {
            m_table[0].GetComponent<TableScript>().isOwn = true;
            return m_table[0];
        }

        GameObject g = null;

        for (int i = 0; i < m_table.Length; ++i)
        {
            if (m_table[i].GetComponent<TableScript>().isOwn == true)
            {
                continue;
            }
            g = m_table[i];
            break;
        }
        return g;
    }

    void ShowBlackPanel()
    {
        blackPanel.SetActive(true);
    }

    public void OnClickPause()
    {
        m_curActiveUI = pausePanel.gameObject;
        pausePanel.gameObject.SetActive(true);
        pausePanel.MoveIn();
        Time.timeScale = 0.0f;
        isUiShowing = true;
        ShowBlackPanel();
    }

    public void OnClickContinue()
    {
        isUiShowing = false;
        Time.timeScale = 1.0f;
        pausePanel.MoveOut();
        blackPanel.SetActive(false);
    }

    /// <summary>
    /// Time is unfrozen before ChangeLevel, whose WaitForSeconds would otherwise never finish while
    /// paused.
    /// </summary>
    public void OnClickRestart()
    {
        DisplayTodayTask();
        pausePanel.MoveOut();
        Time.timeScale = 1.0f;
        StartCoroutine(ChangeLevel("Game"));
    }

    public void OnClickLevelMenu()
    {
        Time.timeScale = 1.0f;
        PlayerPrefs.SetString("PREVIOUS_SCENE", "GG");
        StartCoroutine(ChangeLevel("LevelScene"));
    }

    /// <summary>
    /// Fade.BeginFade returns how long the fade takes; the scene loads once it ends.
    /// </summary>
    IEnumerator ChangeLevel(string levelName)
    {
        float delay = GetComponent<Fade>().BeginFade(1);
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(levelName);
    }

    /// <summary>
    /// Clears the selection and the player's order object together; DestroySelectItem removes the
    /// held object instead.
    /// </summary>
    public void ClearSelectItem()
    {
        curSelectObject = null;
        PlayerScript.instance.ClearOrderObject();
    }

    public void DestroySelectItem()
    {
        Destroy(curSelectObject);
        curSelectObject = null;
    }
}
