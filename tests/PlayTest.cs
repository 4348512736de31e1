using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the player afresh, with empty prefs, and fails on anything a script threw.</summary>
public abstract class PlayTest : IDisposable
{
    protected PlayTest()
    {
        Engine.Reset();
        PlayerPrefs.path = null;
        UnityEngine.Random.InitState(2);
    }

    public void Dispose() => Assert.Empty(Engine.errors);

    /// <summary>Runs the player's commands and returns what they printed.</summary>
    protected static string Play(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach (string line in lines) Player.Run(line, output);
        return output.ToString();
    }

    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>Whether the player's show lists an object of that name.</summary>
    protected static bool Shown(string name) => Play("show").Split('\n').Any(l => l.Split(':')[0].Split('/').Last() == name);

    /// <summary>Starts at the main menu, as the player does, then loads the scene as the game would.</summary>
    protected static void Enter(string scene)
    {
        Player.Start();
        SceneManager.LoadScene(scene);
        Play("wait 0.1");
    }
}
