/*
 * Supplies per-level data and sets up the scene for it. InitLevel turns the 1-based chapter and
 * level into indices, copies targets and time for GameManager, enables the food items and menus
 * unlocked so far, and asks GameManager to announce new unlocks. GetChar, GetFamilyChance and
 * GetTable feed GameManager's customer pools and tables.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelManager : MonoBehaviour {

    public enum Coffee
    {
        COFFEE_ONE,
        COFFEE_TWO,
        COFFEE_THREE,
        COFFEE_FOUR,
        COFFEE_FIVE
    }

    /// <summary>
    /// PlayerPrefs keys for unlocked coffee cups; SetCoffeePrefs writes the first three.
    /// </summary>
    public const string COFFEE_ONE = "COFFEE_ONE";
    public const string COFFEE_TWO = "COFFEE_TWO";
    public const string COFFEE_THREE = "COFFEE_THREE";
    public const string COFFEE_FOUR = "COFFEE_FOUR";
    public const string COFFEE_FIVE = "COFFEE_FIVE";

    public LevelData levelData;

    public GameObject unlockItem;
    public GameObject coffeeMenu;
    public GameObject[] foodItems;
    public GameObject[] tables;
    public static LevelManager instance = null;

    public int targetMoney;
    public int targetHeart;
    public float levelTime;

    /// <summary>
    /// Set to true by InitLevel when the chapter enables each menu.
    /// </summary>
    public bool moatHinGar;
    public bool ohnMilk;
    public bool coffee;

    void Awake ()
    {
        instance = this;
    }

    void Update ()
    {

    }

    public void InitLevel(int ch, int lvl)
    {
        // Chapter and level arrive 1-based; chapter 1 level 1 reads chapters[0].levels[0].
        ch--;
        lvl--;

        targetMoney = levelData.chapters[ch].levels[lvl].targetMoney;
        targetHeart = levelData.chapters[ch].levels[lvl].targetHeart;
        levelTime = levelData.chapters[ch].levels[lvl].time;

        // The first two food items are available in every level.
        foodItems[0].SetActive(true);
        foodItems[1].SetActive(true);


        if (levelData.chapters[ch].moatHinGar)
        {
            foodItems[2].SetActive(true);
            foodItems[5].SetActive(true);
            moatHinGar = true;
        }

        if (levelData.chapters[ch].ohnMilk)
        {
            foodItems[3].SetActive(true);
            foodItems[4].SetActive(true);
            ohnMilk = true;
        }

        if (levelData.chapters[ch].coffee)
        {
            coffee = true;
            coffeeMenu.SetActive(true);
        }

        // Display Unlock Item
        DisplayUnlockItem(ch, lvl);

        if(ch == 0)
        {
            // Chapter 1 adds item 6 from level 2, item 7 from level 6 and item 8 from level 11;
            // chapter 2 repeats the pattern for items 9 to 11.
            if(lvl > 0)
            {
                foodItems[6].SetActive(true);
            }

            if (lvl > 4)
            {
                foodItems[7].SetActive(true);
            }

            if (lvl > 9)
            {
                foodItems[8].SetActive(true);
            }
        }

        if (ch == 1)
        {
            foodItems[6].SetActive(true);
            foodItems[7].SetActive(true);
            foodItems[8].SetActive(true);

            if (lvl > 0)
            {
                foodItems[9].SetActive(true);
            }

            if (lvl > 4)
            {
                foodItems[10].SetActive(true);
            }

            if (lvl > 9)
            {
                foodItems[11].SetActive(true);
            }
        }

        if (ch == 2)
        {
            foodItems[6].SetActive(true);
            foodItems[7].SetActive(true);
            foodItems[8].SetActive(true);
            foodItems[9].SetActive(true);
            foodItems[10].SetActive(true);
            foodItems[11].SetActive(true);

            // Coffee cups unlock at chapter 3 levels 1, 4 and 8. Levels in between keep whatever
            // coffee keys are already saved.
            if(lvl == 0)
            {
                SetCoffeePrefs(1);
                GameManager.instance.DisplayUnlockItem(GetChildSprite(CoffeePanel.instance.coffeeCups[0]), "R");
            }

            if (lvl == 3)
            {
                SetCoffeePrefs(2);
                GameManager.instance.DisplayUnlockItem(GetChildSprite(CoffeePanel.instance.coffeeCups[1]), "R");
            }

            if (lvl == 7)
            {
                SetCoffeePrefs(3);
                GameManager.instance.DisplayUnlockItem(GetChildSprite(CoffeePanel.instance.coffeeCups[2]), "R");
            }

            CoffeePanel.instance.DisplayCoffee();
        }

    }

    /// <summary>
    /// Clears the three coffee keys and then sets those up to id; id 2 leaves COFFEE_ONE and
    /// COFFEE_TWO at 1 with COFFEE_THREE deleted.
    /// </summary>
    private void SetCoffeePrefs(int id)
    {
        PlayerPrefs.DeleteKey(COFFEE_ONE);
        PlayerPrefs.DeleteKey(COFFEE_TWO);
        PlayerPrefs.DeleteKey(COFFEE_THREE);
        for (int i = 1; i <= id; ++i)
        {
            switch (i)
            {
                case 1:
                    PlayerPrefs.SetInt(COFFEE_ONE, 1);
                    break;
                case 2:
                    PlayerPrefs.SetInt(COFFEE_TWO, 1);
                    break;
                case 3:
                    PlayerPrefs.SetInt(COFFEE_THREE, 1);
                    break;
            }
        }
    }

    /// <summary>
    /// Percentage threshold GameManager compares with a 0 to 99 roll.
    /// </summary>
    public int GetFamilyChance(int ch, int lvl)
    {
        ch--;
        lvl--;

        return levelData.chapters[ch].levels[lvl].familyChance;
    }

    /// <summary>
    /// The coffee cup's picture is the Image on its first child.
    /// </summary>
    private Sprite GetChildSprite(GameObject item)
    {
        return item.transform.GetChild(0).GetComponent<Image>().sprite;
    }

    void DisplayUnlockItem(int chapter, int level)
    {
        switch (levelData.chapters [chapter].levels [level].unlockItem) {
            case Level.UnlockItem.NOONE:
                break;

            case Level.UnlockItem.PEL_KYAW:
                foodItems [6].SetActive (true);
                GameManager.instance.DisplayUnlockItem (foodItems [6].GetComponent<SpriteRenderer> ().sprite, string.Empty);
                break;

            case Level.UnlockItem.BUUTEE_KYAW:
                foodItems [7].SetActive (true);
                GameManager.instance.DisplayUnlockItem (foodItems [7].GetComponent<SpriteRenderer> ().sprite, string.Empty);
                break;

            case Level.UnlockItem.MDY_PEL_KYAW:
                foodItems [8].SetActive (true);
                GameManager.instance.DisplayUnlockItem (foodItems [8].GetComponent<SpriteRenderer> ().sprite, string.Empty);
                break;

            case Level.UnlockItem.OH_EGG:
                foodItems [9].SetActive (true);
                GameManager.instance.DisplayUnlockItem (foodItems [9].GetComponent<SpriteRenderer> ().sprite, string.Empty);
                break;

            case Level.UnlockItem.PEL_TWAY:
                foodItems [10].SetActive (true);
                GameManager.instance.DisplayUnlockItem (foodItems [10].GetComponent<SpriteRenderer> ().sprite, string.Empty);
                break;

            case Level.UnlockItem.EKYAR_KWAY:
                foodItems [11].SetActive (true);
                GameManager.instance.DisplayUnlockItem (foodItems [11].GetComponent<SpriteRenderer> ().sprite, string.Empty);
                break;

            // Milk and coffee unlocks show sprites from items 12 and 13 without enabling them, and
            // pass codes that make GameManager open the comic.
            case Level.UnlockItem.OHM_MILK:
                GameManager.instance.DisplayUnlockItem (foodItems [12].GetComponent<SpriteRenderer> ().sprite, "OM");
                break;

            case Level.UnlockItem.COFFEE:
                GameManager.instance.DisplayUnlockItem (foodItems [13].GetComponent<SpriteRenderer> ().sprite, "Coffee");
                break;
        }
    }

    public GameObject[] GetChar(int ch, int lvl)
    {
        ch--;
        lvl--;

        GameObject[] chars = levelData.chapters [ch].levels [lvl].chars;

        // A level with no characters borrows the list of chapter 3 level 10.
        if(chars.Length == 0)
        {
            chars = levelData.chapters [2].levels [9].chars;
        }
        return chars;
    }

    /// <summary>
    /// Unlike the other methods, ch stays 1-based. Chapter 1 uses tables 1 and 2, chapter 2 uses
    /// tables 1 to 3, chapters 3 and 4 use all four, and unused tables are hidden. Any other value
    /// returns two empty slots.
    /// </summary>
    public GameObject[] GetTable(int ch)
    {
        GameObject[] g = new GameObject[2];

        switch (ch)
        {
            case 1:
                g = new GameObject[2];
                g[0] = tables[1];
                g[1] = tables[2];
                tables[0].SetActive(false);
                tables[3].SetActive(false);
                break;

            case 2:
                g = new GameObject[3];
                g[0] = tables[1];
                g[1] = tables[2];
                g[2] = tables[3];
                tables[0].SetActive(false);
                break;

            case 3:
                g = new GameObject[4];
                g[0] = tables[0];
                g[1] = tables[1];
                g[2] = tables[2];
                g[3] = tables[3];
                break;

            case 4:
                g = new GameObject[4];
                g[0] = tables[0];
                g[1] = tables[1];
                g[2] = tables[2];
                g[3] = tables[3];
                break;
        }

        return g;
    }
  
}
