using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// Does the engine's part: loads MainMenu, then takes a player's input as typed commands, one a line.
/// </summary>
public static class Player
{
    public static bool quit;

    static Player()
    {
        Application.quitting += () => quit = true;
    }

    static void Main()
    {
        PlayerPrefs.path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "noodle-shop", "prefs.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(PlayerPrefs.path));
        PlayerPrefs.Load();
        Start();
        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            Run(line, Console.Out);
            PlayerPrefs.Save();
        }
        PlayerPrefs.Save();
    }

    public static void Start()
    {
        quit = false;
        Engine.build = Scenes.Build;
        Engine.Load("MainMenu");
        Engine.Frame();
    }

    public static void Run(string line, TextWriter output)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        Vector3? from, to;
        switch (w[0])
        {
            case "click":
                Button button = Visible().FirstOrDefault(g => g.name == w.ElementAtOrDefault(1))?.GetComponent<Button>();
                if (button == null)
                {
                    output.WriteLine(w.ElementAtOrDefault(1) + " is no visible button");
                    return;
                }
                if (button.interactable) button.onClick.Invoke();
                Engine.Frame();
                break;
            case "tap":
                if (w.Length > 1)
                {
                    if ((from = Where(w[1], output)) == null) return;
                    Input.mousePosition = from.Value;
                }
                Engine.Frame(mouseDown: true);
                Engine.Frame(mouseUp: true);
                break;
            case "drag":
                if (w.Length < 3) goto default;
                if ((from = Where(w[1], output)) == null || (to = Where(w[2], output)) == null) return;
                Input.mousePosition = from.Value;
                Engine.Frame(mouseDown: true);
                for (int i = 1; i <= 10; i++)
                {
                    Input.mousePosition = Vector3.Lerp(from.Value, to.Value, i / 10f);
                    Engine.Frame();
                }
                Engine.Frame(mouseUp: true);
                break;
            case "key":
                if (!Enum.TryParse(w.ElementAtOrDefault(1), out KeyCode key)) goto default;
                Engine.Frame(key: key);
                break;
            case "wait":
                if (!float.TryParse(w.ElementAtOrDefault(1), out float seconds)) goto default;
                for (int i = 0; i < Math.Round(seconds / Engine.Step) && !quit; i++) Engine.Frame();
                break;
            case "show":
                foreach (GameObject g in Visible()) output.WriteLine(PathOf(g) + Describe(g));
                break;
            case "prefs":
                foreach (string p in PlayerPrefs.Lines()) output.WriteLine(p.Replace('\t', ' '));
                break;
            default:
                output.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>Active objects that no moved-out GAui hides.</summary>
    static IEnumerable<GameObject> Visible() => Engine.objects.Where(g => g.activeInHierarchy && !Hidden(g.transform)).ToList();

    static bool Hidden(Transform t) => t != null && (t.GetComponent<GAui>() is GAui ui && !ui.isMovedIn || Hidden(t.parent));

    static Vector3? Where(string place, TextWriter output)
    {
        string[] xy = place.Split(',');
        if (xy.Length == 2 && float.TryParse(xy[0], out float x) && float.TryParse(xy[1], out float y)) return new Vector3(x, y);
        GameObject g = Visible().FirstOrDefault(o => o.name == place);
        if (g != null) return g.transform.position;
        output.WriteLine(place + " is not on the screen");
        return null;
    }

    static string PathOf(GameObject g) => g.transform.parent == null ? g.name : PathOf(g.transform.parent.gameObject) + "/" + g.name;

    static string Describe(GameObject g)
    {
        List<string> parts = new List<string>();
        Text text = g.GetComponent<Text>();
        if (text != null && text.enabled) parts.Add("\"" + text.text + "\"");
        Image image = g.GetComponent<Image>();
        if (image != null)
        {
            if (image.sprite != null) parts.Add("sprite " + image.sprite.name);
            if (image.fillAmount < 1) parts.Add("fill " + image.fillAmount.ToString("0.##"));
            if (image.color != Color.white) parts.Add("colour " + image.color);
        }
        SpriteRenderer renderer = g.GetComponent<SpriteRenderer>();
        if (renderer != null && renderer.sprite != null) parts.Add("sprite " + renderer.sprite.name);
        Button button = g.GetComponent<Button>();
        if (button != null) parts.Add(button.interactable ? "button" : "button, not interactable");
        if (g.GetComponent<Collider2D>() != null) parts.Add("at " + g.transform.position);
        AudioSource audio = g.GetComponent<AudioSource>();
        if (audio != null && audio.isPlaying) parts.Add("playing " + audio.clip.name);
        SkeletonGraphic skeleton = g.GetComponent<SkeletonGraphic>();
        if (skeleton != null && skeleton.AnimationState.Queue(0).Count > 0) parts.Add("animation " + string.Join(", then ", skeleton.AnimationState.Queue(0).Select(e => e.Name)));
        SkeletonAnimation spine = g.GetComponent<SkeletonAnimation>();
        if (spine != null) parts.Add("animation " + spine.AnimationName);
        Animator animator = g.GetComponent<Animator>();
        if (animator != null && animator.playing != null) parts.Add("animator " + animator.playing);
        Animation animation = g.GetComponent<Animation>();
        if (animation != null && animation.isPlaying) parts.Add("animation playing");
        return parts.Count == 0 ? "" : ": " + string.Join(", ", parts);
    }
}
