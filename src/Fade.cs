/*
 * Draws a full-screen texture whose alpha moves toward 1 or 0 at fadeSpeed per second. BeginFade
 * sets the direction and returns the full sweep time, and each scene load starts a fade-in.
 */
using UnityEngine;

public class Fade : MonoBehaviour
{
    public Texture2D fadeTexture;
    public float fadeSpeed;

    private float alpha = 1;
    private int drawDepth = -1000;

    int fadeDirection = -1;

    // Start is called before the first frame update
    void Start()
    {

    }


    void OnGUI()
    {
        alpha += fadeDirection * fadeSpeed * Time.deltaTime;
        alpha = Mathf.Clamp01(alpha);
        GUI.depth = drawDepth;
        GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), fadeTexture);
    }

    public float BeginFade(int dir)
    {
        fadeDirection = dir;
        // For example, a fadeSpeed of 2 gives 0.5 s to go from 0 to 1.
        return (1 / fadeSpeed);
    }

    void OnLevelWasLoaded()
    {
        BeginFade(-1);
    }
}
