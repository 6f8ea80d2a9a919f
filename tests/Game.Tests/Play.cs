// Test helper: starts the game as the example does, on the stand-in engine, and runs its frames.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
    public static readonly List<string> Loads = new List<string>();

    /// <summary>The test's own Application.persistentDataPath.</summary>
    public static string DataFolder;

    static Play()
    {
        SceneManager.Loaded += Loads.Add;
    }

    /// <summary>A fresh engine and data folder with the example's scenes, started at the given scene.</summary>
    public static void Start(string scene = "Preload", bool debug = false)
    {
        // The game's statics as a new process has them: a test may end mid-level or with the console open.
        CleanUpLevel.ResetLevel();
        DeveloperConsole.isOpen = false;
        CharacterSwapUI.slowmo = false;
        Player.currentCharacter = 0;
        Host.Reset();
        DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataFolder);
        Loads.Clear();
        Debug.isDebugBuild = debug;
        Scenes.Register();
        SceneManager.LoadScene(scene);
        Host.Step(1f / 60f);
    }

    /// <summary>Starts the game at a level, as the editor plays it, and waits for the player to land.</summary>
    public static Player Level(string scene = "1-1", bool debug = false)
    {
        Start(scene, debug);
        Until("Preload", 1f);
        Until(scene, 1f);
        Seconds(0.5f);
        return Player.instance;
    }

    /// <summary>Holds the keys for the given seconds, then lets go.</summary>
    public static void Hold(float seconds, params KeyCode[] keys)
    {
        Input.SetKeys(keys);
        Seconds(seconds);
        Input.SetKeys(new KeyCode[0]);
    }

    /// <summary>Presses a key for one frame and runs one more.</summary>
    public static void Press(KeyCode key)
    {
        Input.SetKeys(new[] { key });
        Host.Step(1f / 60f);
        Input.SetKeys(new KeyCode[0]);
        Host.Step(1f / 60f);
    }

    /// <summary>Moves the pointer over the object at the path and clicks it.</summary>
    public static void Click(string path)
    {
        UnityEngine.EventSystems.EventSystem.PointAt(GameObject.Find(path));
        Press(KeyCode.Mouse0);
    }

    public static void Seconds(float seconds)
    {
        for (float t = 0f; t < seconds; t += 1f / 60f) Host.Step(1f / 60f);
    }

    /// <summary>Runs frames until the scene is active, at most the given seconds; returns the seconds it took.</summary>
    public static float Until(string scene, float limit = 20f)
    {
        float t = 0f;
        while (SceneManager.GetActiveScene().name != scene && t < limit)
        {
            Host.Step(1f / 60f);
            t += 1f / 60f;
        }
        Assert.Equal(scene, SceneManager.GetActiveScene().name);
        return t;
    }
}
