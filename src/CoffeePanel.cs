/*
 * Runs the coffee station as a singleton. Clicking an idle cup starts a timed fill, and Update
 * grows that cup's fill image until its coffeeTimes entry is reached. The finished coffee then
 * waits on the desk as coffeeClickItem. Clicking it spawns a draggable CoffeeScript for that cup
 * and frees the desk. A rejected full cup comes back through RestoreCoffee, and CharScript reads
 * the active cups to choose orders.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoffeePanel : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so it is set before any Start method runs in the loaded scene.
    /// </summary>
    public static CoffeePanel instance = null;
    
    public GameObject coffeeClickItem;
    public GameObject coffeeOrderItem;
    public GameObject[] coffeeCups;
    public float[] coffeeTimes;

    private float m_curCoffeeMakeTime;
    private bool m_isMakeCoffee;
    private int m_curCupID;
    /// <summary>
    /// False while a finished coffee waits on the desk; no new cup can start until it is taken.
    /// </summary>
    private bool m_isDeskClear;
    private GameObject m_curCoffeeObj;
    private bool m_isMaking;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        coffeeClickItem.SetActive(false);
        m_isDeskClear = true;
        m_isMaking = false;
        foreach (GameObject cup in coffeeCups)
        {
            cup.GetComponent<Image>().fillAmount = 0;
        }
    }

    /// <summary>
    /// Shows each of the first five cups whose unlock key is saved; cups without a key keep their
    /// current active state.
    /// </summary>
    public void DisplayCoffee()
    {
        if (PlayerPrefs.HasKey(LevelManager.COFFEE_ONE))
        {
            coffeeCups[0].SetActive(true);
        }
        if (PlayerPrefs.HasKey(LevelManager.COFFEE_TWO))
        {
            coffeeCups[1].SetActive(true);
        }
        if (PlayerPrefs.HasKey(LevelManager.COFFEE_THREE))
        {
            coffeeCups[2].SetActive(true);
        }
        if (PlayerPrefs.HasKey(LevelManager.COFFEE_FOUR))
        {
            coffeeCups[3].SetActive(true);
        }
        if (PlayerPrefs.HasKey(LevelManager.COFFEE_FIVE))
        {
            coffeeCups[4].SetActive(true);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Fill grows linearly, e.g. a coffeeTimes value of 4 gives a fill of 0.25 after one
        // second. At the limit, the cup resets to empty and its child sprite is shown on the desk
        // item.
        if (m_isMakeCoffee)
        {
            m_curCoffeeMakeTime += Time.deltaTime;
            coffeeCups[m_curCupID].GetComponent<Image>().fillAmount = m_curCoffeeMakeTime / coffeeTimes[m_curCupID];
            if (m_curCoffeeMakeTime >= coffeeTimes[m_curCupID])
            {
                m_isMakeCoffee = false;
                m_isDeskClear = false;
                m_curCoffeeMakeTime = 0;
                coffeeClickItem.GetComponent<Image>().sprite = coffeeCups[m_curCupID].transform.GetChild(0).GetComponent<Image>().sprite;
                coffeeClickItem.SetActive(true);
                coffeeCups[m_curCupID].GetComponent<Image>().fillAmount = 0;
            }
        }
    }
    
    public List<GameObject> GetCoffeeCups()
    {
        List<GameObject> cupsList = new List<GameObject>();

        foreach (GameObject cup in coffeeCups)
        {
            if (cup.activeInHierarchy)
            {
                cupsList.Add(cup);
            }
        }

        return cupsList;
    }

    public void RestoreCoffee(int id)
    {
        coffeeClickItem.SetActive(true);
        m_isDeskClear = false;
        coffeeClickItem.GetComponent<Image>().sprite = coffeeCups[id].transform.GetChild(0).GetComponent<Image>().sprite;
    }

    /// <summary>
    /// Ignored while a coffee is filling or while one still waits on the desk.
    /// </summary>
    public void OnClickCoffeeCup(int cupID)
    {
        if (m_isMakeCoffee || !m_isDeskClear)
        {
            return;
        }
        m_curCupID = cupID;
        GetComponent<AudioSource>().Play();
        m_isMakeCoffee = true;
    }

    public void OnClickCoffeeOrderItem()
    {
        coffeeClickItem.SetActive(false);
        m_isDeskClear = true;
        // Spawns at a fixed screen point converted to world space; Init makes the cup follow the
        // mouse at once.
        Vector2 spawnPos = Camera.main.ScreenToWorldPoint(new Vector2(690, -470));
        GameObject coffeeObj = Instantiate(coffeeOrderItem, spawnPos, Quaternion.identity);
        coffeeObj.GetComponent<CoffeeScript>().Init(m_curCupID);
    }

    public void OnClickCoffeeMenu()
    {
        GetComponent<GAui>().MoveIn();
        GameManager.instance.isUiShowing = true;
    }

    public void OnCoseCoffeeMenu()
    {
        GetComponent<GAui>().MoveOut();
        GameManager.instance.isUiShowing = false;
    }
}
