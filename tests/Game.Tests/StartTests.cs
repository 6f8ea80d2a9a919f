/*
 * Boot-time tests: from a fresh game they check which scenes load, in what order, and what the
 * splash screen does. The order of scene loads comes from Play.Loads, which records every scene
 * load since Play.Start.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootLoadsTheSplashAndKeepsTheManagers()
    {
        Play.Start();
        Play.Until("SplashScreen", 1f);
        GameManager manager = Object.FindObjectOfType<GameManager>();
        // The manager must have moved into the DontDestroyOnLoad scene, with the transition cutoff
        // at zero.
        Assert.Equal("DontDestroyOnLoad", manager.gameObject.scene.name);
        Assert.Equal(0f, manager.Get<Material>("transitionMaterial").GetFloat("_Cutoff"));
        Assert.NotNull(AudioManager.instance);
    }

    [Fact]
    public void StartingAtALevelPassesThroughSceneZeroAndBack()
    {
        Play.Start("1-2", debug: true);
        Play.Until("Preload", 1f);
        Play.Until("1-2", 1f);
        // Starting at a level loads it, then Preload, then the level again, and leaves exactly one
        // LoadPreloadScene.
        Assert.Equal(new[] { "1-2", "Preload", "1-2" }, Play.Loads);
        Assert.True(LoadPreloadScene.debugMode);
        Assert.Single(Object.FindObjectsOfType<LoadPreloadScene>());
    }

    [Fact]
    public void SplashFliesTheLogoInPlaysItsSoundAndLoadsTheTitle()
    {
        Play.Start();
        Play.Until("SplashScreen", 1f);
        // Seconds(0.01f) runs one frame, so Piece1's start position, x 14.6, is read.
        Play.Seconds(0.01f);
        Transform piece1 = GameObject.Find("Piece1").transform;
        Assert.Equal(14.6f, piece1.position.x, 3);
        Play.Seconds(1.4f);
        Assert.Equal(-1f, piece1.position.x, 3);
        Assert.False(piece1.gameObject.activeSelf);
        Assert.Contains(AudioManager.instance.soundEffects.UI, s => s.name == "LantatecLogo" && s.source.isPlaying);
        // The title must load 2 to 10 s after the splash sound has started.
        float seconds = Play.Until("NewTitle", 10f);
        Assert.InRange(seconds, 2f, 10f);
    }
}
