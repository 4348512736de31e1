/*
 * Runs the ending screen. After five seconds a text starts blinking, and the first mouse click
 * after that plays the attached Animation, hides the text and stops the blinking. OnHome fades out
 * and then loads "MainMenu".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndingScript : MonoBehaviour
{
    public Text floatingText;
    /// <summary>
    /// Starts true so clicks during the first five seconds are ignored; ShowFloatingText clears it
    /// when the text appears.
    /// </summary>
    bool isPlayed = true;

    // Start is called before the first frame update
    void Start()
    {
        floatingText.gameObject.SetActive(false);
        StartCoroutine(ShowFloatingText());
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (isPlayed == false)
            {
                isPlayed = true;
                GetComponent<Animation>().Play();
                floatingText.gameObject.SetActive(false);
                // Ends the self-restarting DoFloating chain, so the text stays hidden.
                StopAllCoroutines();
            }
        }
    }

    public void OnHome()
    {
        StartCoroutine(ChangeLevel("MainMenu"));
    }

    IEnumerator ChangeLevel(string levelName)
    {
        float delay = GetComponent<Fade>().BeginFade(1);
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(levelName);
    }

    IEnumerator ShowFloatingText()
    {
        yield return new WaitForSeconds(5);
        floatingText.gameObject.SetActive(true);
        isPlayed = false;
        StartCoroutine(DoFloating());
    }

    IEnumerator DoFloating()
    {
        yield return new WaitForSeconds(0.5f);
        floatingText.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        floatingText.gameObject.SetActive(true);
        // Each pass starts a new copy of itself, giving an endless 0.5 s off, 0.5 s on cycle.
        StartCoroutine(DoFloating());
    }
}
