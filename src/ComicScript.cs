/*
 * Shows the opening comic once. On first run the panel slides in and each click advances a page.
 * The last two sprites are kept for food-unlock screens, so reaching them starts the day and saves
 * SHOW_COMIC. Later runs go straight to StartGame. UnlockFood reuses the panel for those two
 * sprites, and the next click closes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ComicScript : MonoBehaviour
{
    public GameObject comicPanel;
    public GameObject bgImage;
    public Sprite[] sprComits;
    public GameObject text;
    private int m_count;
    private bool isDisplayUnlockItem;

    // Start is called before the first frame update
    void Start()
    {
        if (!PlayerPrefs.HasKey("SHOW_COMIC"))
        {
            m_count = 0;
        
            bgImage.SetActive(true);        
            GetComponent<Image>().sprite = sprComits[m_count];
            GetComponent<GAui>().MoveIn();
            StartCoroutine(FloatText());
        }
        else
        {
            StartGame(false);
        }
    }

    /// <summary>
    /// Blinks the prompt text, half a second on and half off, restarting itself for as long as the
    /// object stays active.
    /// </summary>
    IEnumerator FloatText()
    {
        float timer = 0.5f;
        text.GetComponent<Text>().enabled = true;
        yield return new WaitForSeconds(timer);
        text.GetComponent<Text>().enabled = false;
        yield return new WaitForSeconds(timer);
        StartCoroutine(FloatText());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void UnlockFood(int foodID)
    {
        isDisplayUnlockItem = true;
        GetComponent<GAui>().MoveIn();
        StartCoroutine(FloatText());
        if (foodID == 1)
        {
            GetComponent<Image>().sprite = sprComits[sprComits.Length - 2];
        } 
        else if (foodID == 2)
        {
            GetComponent<Image>().sprite = sprComits[sprComits.Length - 1];
        }
    }

    public void OnClick()
    {
        if (isDisplayUnlockItem)
        {
            isDisplayUnlockItem = false;
            StartGame(true);
            return;
        }

        // With six sprites, pages 0 to 3 are shown; the fourth click brings m_count to 4 and
        // starts the game.
        m_count++;
        if (m_count < sprComits.Length - 2)
        {
            GetComponent<Image>().sprite = sprComits[m_count];
        }

        if (m_count == sprComits.Length - 2)
        {
            StartGame(true);
            PlayerPrefs.SetInt("SHOW_COMIC", 1);
        }
    }

    public void StartGame(bool withComic)
    {
        // OnClick clears the flag before calling, so this return only blocks other calls while an
        // unlock screen shows.
        if (isDisplayUnlockItem)
        {
            return;
        }
        
        if (withComic)
        {
            GetComponent<GAui>().MoveOut();
        }
        else
        {
            comicPanel.SetActive(false);
            gameObject.SetActive(false);
        }
        bgImage.SetActive(false);
        text.SetActive(false);
        GameManager.instance.DisplayTodayTask();
        
    }
}
