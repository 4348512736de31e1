/*
 * Shows an unlock picture. Init sets the sprite, at its native size if asked, and shows the hidden
 * panel half a second later; OK passes the dismissal to the GAui component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnlockPanelScript : MonoBehaviour
{
    public Image unlockImage;
    public GameObject panel;

    // Start is called before the first frame update
    void Start()
    {
        panel.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Init(Sprite spr, bool setNative)
    {
        unlockImage.sprite = spr;
        if(setNative)
            unlockImage.SetNativeSize();

        StartCoroutine(ShowBox());
    }

    IEnumerator ShowBox()
    {
        yield return new WaitForSeconds(0.5f);
        panel.SetActive(true);
    }

    public void OnClickOk()
    {
        GetComponent<GAui>().MoveOut();
    }
}
