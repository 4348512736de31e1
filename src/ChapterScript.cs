/*
 * Shows a chapter button's star total and lock state, and turns it into an unlocked, clickable
 * button. Start sums the saved per-level stars for chapter 2 or 3 and unlocks at once if that
 * chapter's unlock flag is 1. DoUnlockAnimation plays the Spine "unlock" clip first, while
 * DoUnlock hides the lock immediately. Both end in UnlockProperties.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class ChapterScript : MonoBehaviour
{
    public int chID;
    public Image chapterImage;
    public Text starText;
    public SkeletonGraphic lockImage ;
    public bool isUnlock = false;

    [HideInInspector]
    public int ch2TotalStar;
    [HideInInspector]
    public int ch3TotalStar;

    // Start is called before the first frame update
    void Start()
    {
        if(chID == 2)
        {
            // Adds up stars for levels 1 through the reached level stored under "CHAPTER-2". If
            // that key is missing it reads 0, so the loop is skipped and the total stays 0.
            for(int i = 1; i <= PlayerPrefs.GetInt("CHAPTER-2"); i++)
            {
                ch2TotalStar += PlayerPrefs.GetInt("LEVEL2-" + i, 0);
            }

            starText.text = ch2TotalStar.ToString()+"/45";
            
            if(PlayerPrefs.GetInt("ISCH2UNLOCK") == 1)
            {
                DoUnlock();
            }
        }
        else if(chID == 3)
        {
            for(int i = 1; i <= PlayerPrefs.GetInt("CHAPTER-3"); i++)
            {
                ch3TotalStar += PlayerPrefs.GetInt("LEVEL3-" + i, 0);
            }

            starText.text = ch3TotalStar.ToString()+"/30";

            if(PlayerPrefs.GetInt("ISCH3UNLOCK") == 1)
            {
                DoUnlock();
            }
        }
    }

    public void DoUnlockAnimation()
    {
        // LevelMenuController reads this count on later visits to reopen unlocked chapters without
        // animation.
        int curCount = PlayerPrefs.GetInt("CHAPTER_UNLOCK_COUNT");
        PlayerPrefs.SetInt("CHAPTER_UNLOCK_COUNT", curCount + 1);
        lockImage.AnimationState.SetAnimation(0, "unlock", false);
        // The colour reset and lock hiding wait for the clip's end, so the unlock animation stays
        // visible.
        lockImage.AnimationState.Complete += delegate
        {
            chapterImage.color = Color.white;
            lockImage.gameObject.SetActive(false);
        };

        UnlockProperties();
    }

    public void DoUnlock()
    {
        chapterImage.color = Color.white;
        lockImage.gameObject.SetActive(false);
        UnlockProperties();
    }

    void UnlockProperties()
    {
        isUnlock = true;
        GetComponent<Button>().interactable = true;
        chapterImage.gameObject.SetActive(false);
        Color col = GetComponent<Image>().color;
        col.a = 1;
        GetComponent<Image>().color = col;
    }
}
