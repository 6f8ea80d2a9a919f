/*
 * Title-screen tests that press keys and click objects by hierarchy path. Each test starts a fresh
 * game in "NewTitle", which goes through Preload and back. ToMenu waits out the intro until the
 * camera can be steered, and ToSlots also opens the save slots. WriteSave puts JSON save files in
 * Play.DataFolder, so it must run after Play.Start has set that folder and before the slots are
 * shown; this is why those tests call Play.Start themselves and pass started: true. The local
 * Hold, Press and Click count frames, not seconds.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    [Fact]
    public void IntroThenAnyKeyShowsTheMenuAndPlayShowsTheSlots()
    {
        Play.Start("NewTitle");
        Play.Until("Preload", 1f);
        Play.Until("NewTitle", 1f);
        TitleButtons buttons = UnityEngine.Object.FindObjectOfType<TitleButtons>();
        Play.Seconds(1f);
        // A key pressed during the intro must not skip it; the menu only exists after the intro is
        // over.
        Press(KeyCode.Space);
        Assert.False(buttons.introFinished);
        Assert.Null(GameObject.Find("Canvas/Menu"));
        Play.Seconds(3f);
        Assert.True(buttons.introFinished);
        Assert.NotNull(GameObject.Find("Canvas/TitleCard/PressAnyButton"));
        Assert.Equal("Title", AudioManager.instance.music.Single(m => m.loopMusicSource.isPlaying).name);
        // The first key after the intro replaces PressAnyButton with the menu.
        Press(KeyCode.Space);
        Assert.NotNull(GameObject.Find("Canvas/Menu/Play"));
        Assert.Null(GameObject.Find("Canvas/TitleCard/PressAnyButton"));
        Play.Seconds(0.5f);
        Click("Canvas/Menu/Play");
        Play.Seconds(1f);
        Assert.Null(GameObject.Find("Canvas/TitleCard"));
        Assert.NotNull(GameObject.Find("Canvas/Files/File3"));
        Assert.NotNull(GameObject.Find("Canvas/FileButtons/Back"));
        // Back closes the slots and brings back the menu.
        Click("Canvas/FileButtons/Back");
        Assert.Null(GameObject.Find("Canvas/Files"));
        Assert.NotNull(GameObject.Find("Canvas/Menu/Play"));
    }

    [Fact]
    public void CreditsAndOptionsOpenAndCloseAndQuitQuits()
    {
        ToMenu();
        Click("Canvas/Menu/Credits");
        Assert.NotNull(GameObject.Find("Canvas/CreditsScreen"));
        Assert.Null(GameObject.Find("Canvas/Menu"));
        Click("Canvas/CreditsScreen/Back");
        Assert.Null(GameObject.Find("Canvas/CreditsScreen"));
        Assert.NotNull(GameObject.Find("Canvas/Menu"));

        Click("Canvas/Menu/Options");
        // Options opens in the level UI's pause menu, hides the title card and keeps the pause
        // menu from opening on its own.
        Assert.NotNull(GameObject.Find("LevelUI/Main/Options/Frame"));
        Assert.Null(GameObject.Find("Canvas/TitleCard"));
        Assert.False(PauseMenu.instance.canOpen);
        Click("LevelUI/Main/Options/Frame/Tabs/ExitAndSaveTab");
        Assert.Null(GameObject.Find("LevelUI/Main/Options/Frame"));
        Assert.NotNull(GameObject.Find("Canvas/Menu"));
        Assert.NotNull(GameObject.Find("Canvas/TitleCard"));

        Assert.False(Application.quitRequested);
        Click("Canvas/Menu/Quit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void StickAndKeysChangeTheSpinWithinItsLimits()
    {
        Play.Start("NewTitle");
        // Gamepad input is enabled and a pad is named before the menu is reached, so the right
        // stick is read.
        PlayerPrefs.SetInt("GamepadEnabled", 1);
        Input.SetJoystickNames("Gamepad");
        ToMenu(started: true);
        TitleCamera cam = TitleCamera.instance;
        Assert.Equal(20f, cam.rotSpeed);

        // Full left on the stick for 2 s drives the spin speed to its lower limit, -50, from the
        // starting 20.
        Input.SetAxis("RightThumbstickX", -1f);
        Play.Seconds(2f);
        Assert.Equal(-50f, cam.rotSpeed);
        Input.SetAxis("RightThumbstickX", 0f);
        // 45 frames of D from -50 leave the speed between -9 and -1, and one more frame with no
        // key lands it on -10.
        Hold(KeyCode.D, 45);
        Assert.InRange(cam.rotSpeed, -9f, -1f);
        Host.Step(1f / 60f);
        Assert.Equal(-10f, cam.rotSpeed);
        // 120 frames of D reach the upper limit, 50, and go no further.
        Hold(KeyCode.D, 120);
        Assert.Equal(50f, cam.rotSpeed);

        // Outside debug mode, L makes no free camera.
        Press(KeyCode.L);
        Assert.Null(GameObject.Find("DebugCamera"));
    }

    [Fact]
    public void InDebugModeLTogglesTheFreeCamera()
    {
        Play.Start("NewTitle", debug: true);
        ToMenu(started: true);
        Transform free = GameObject.Find("TitleCamera/Main Camera").transform.Find("DebugCamera");
        // In debug mode, L detaches the free camera from its parent and turns it on; 30 frames of
        // W move it more than 4 units without changing the spin.
        Press(KeyCode.L);
        Assert.True(free.gameObject.activeSelf);
        Assert.Null(free.parent);
        Vector3 start = free.position;
        float spin = TitleCamera.instance.rotSpeed;
        Hold(KeyCode.W, 30);
        Assert.True((free.position - start).magnitude > 4f);
        Assert.Equal(spin, TitleCamera.instance.rotSpeed);
        // A second L puts it back under Main Camera at the local origin and turns it off.
        Press(KeyCode.L);
        Assert.False(free.gameObject.activeSelf);
        Assert.Equal("Main Camera", free.parent.name);
        Assert.Equal(Vector3.zero, free.localPosition);
    }

    [Fact]
    public void SetDressingRunsEachFrame()
    {
        ToMenu();
        TextWriter console = Console.Out;
        var log = new StringWriter();
        // Console output is captured for two seconds of frames and restored in finally even if a
        // frame throws, so the check below can look for logged exceptions.
        Console.SetOut(log);
        Transform bird = GameObject.Find("BirdPivot").transform;
        float birdYaw = bird.eulerAngles.y;
        try
        {
            Play.Seconds(2f);
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.NotEqual(birdYaw, bird.eulerAngles.y);
        Assert.True(GameObject.Find("Water/Tiles").transform.childCount > 10);
        Transform cam = TitleCamera.instance.transform;
        // The palm must face the same way as the camera, within 0.001.
        Assert.True((cam.forward - GameObject.Find("Islands/Island1/Palm").transform.forward).magnitude < 0.001f);
        GameObject boat = GameObject.Find("Boat");
        Assert.Contains(boat.GetComponent<SpriteRenderer>().sprite, boat.GetComponent<DirectionalSprite>().Get<Sprite[]>("sprites"));
    }

    [Fact]
    public void SlotsShowTheirSaveFilesAndAClickLoadsTheWorldMap()
    {
        Play.Start("NewTitle");
        // Slot 2 holds 42 gems and 3725 s of play (1 h 2 min 5 s), shown as "1:02"; slot 1 has no
        // file and shows EMPTY.
        WriteSave(2, 42, 3725f, 3, 2, 4);
        ToSlots(started: true);
        Assert.Equal(new[] { "FILE 2", "42", "2", "1:02" }, Labels(2));
        Assert.Equal(new[] { "EMPTY", "-", "-", "-" }, Labels(1));

        // Clicking the empty slot 1 starts a new game there; the direct ClickFile on slot 2 that
        // follows must not replace it, because file 1 is written, gems stay 0 and the world map
        // still loads.
        Click("Canvas/Files/File1");
        GameObject.Find("Canvas/Files/File2").GetComponent<SaveFile>().ClickFile();
        Assert.True(File.Exists(Path.Combine(Play.DataFolder, "DEMO3DATA1.txt")));
        Assert.Equal(0, PlayerData.playerValues.gems);
        Play.Until("WorldMap", 3f);
    }

    [Fact]
    public void EraseModeAsksAndYesDeletesWhileNoKeeps()
    {
        Play.Start("NewTitle");
        WriteSave(1, 5, 60f);
        WriteSave(2, 42, 3725f, 3);
        ToSlots(started: true);
        // In erase mode the Erase button reads CANCEL.
        Click("Canvas/FileButtons/Erase");
        Assert.Equal("CANCEL", GameObject.Find("Canvas/FileButtons/Erase/Text").GetComponent<Text>().text);

        // Slot 3 has no save, so picking it asks nothing.
        Click("Canvas/Files/File3");
        Assert.Null(GameObject.Find("Canvas/Prompt"));
        Click("Canvas/Files/File1");
        Assert.NotNull(GameObject.Find("Canvas/Prompt/YesNo"));
        // No closes the prompt and keeps file 1.
        Click("Canvas/Prompt/YesNo/No");
        Assert.Null(GameObject.Find("Canvas/Prompt"));
        Assert.True(File.Exists(Path.Combine(Play.DataFolder, "DEMO3DATA1.txt")));

        Click("Canvas/Files/File2");
        Click("Canvas/Prompt/YesNo/Yes");
        Assert.False(File.Exists(Path.Combine(Play.DataFolder, "DEMO3DATA2.txt")));
        // After Yes deletes file 2, 1.5 s later slot 2 shows EMPTY and can no longer be clicked,
        // while Erase stays usable because slot 1 still has a save.
        Play.Seconds(1.5f);
        Assert.Equal(new[] { "EMPTY", "-", "-", "-" }, Labels(2));
        Assert.Equal("FILE 1", Labels(1)[0]);
        Assert.False(GameObject.Find("Canvas/Files/File2").GetComponent<Button>().interactable);
        Assert.True(GameObject.Find("Canvas/FileButtons/Erase").GetComponent<Button>().interactable);
    }

    [Fact]
    public void AFailedDeleteShowsTheOKPrompt()
    {
        Play.Start("NewTitle");
        WriteSave(2, 42, 3725f);
        ToSlots(started: true);
        Click("Canvas/FileButtons/Erase");
        Click("Canvas/Files/File2");
        // The file is removed behind the game's back, so Yes has nothing to delete and the error
        // prompt with OK appears in place of YesNo.
        File.Delete(Path.Combine(Play.DataFolder, "DEMO3DATA2.txt"));
        Click("Canvas/Prompt/YesNo/Yes");
        Assert.Null(GameObject.Find("Canvas/Prompt/YesNo"));
        Assert.StartsWith("Insufficient user permissions.", GameObject.Find("Canvas/Prompt/Text").GetComponent<Text>().text);
        Assert.False(GameObject.Find("Canvas/Files/File2").GetComponent<Button>().interactable);
        // The OK prompt keeps slot 2 disabled until it is dismissed; after that the slot is
        // clickable again and still titled FILE 2.
        Click("Canvas/Prompt/OK");
        Assert.Null(GameObject.Find("Canvas/Prompt"));
        Assert.True(GameObject.Find("Canvas/Files/File2").GetComponent<Button>().interactable);
        Assert.Equal("FILE 2", Labels(2)[0]);
    }

    [Fact]
    public void AYesThatAsksAgainLeavesTheNextPromptItsAnswer()
    {
        ToSlots();
        TitlePrompt prompt = UnityEngine.Object.FindObjectOfType<TitlePrompt>();
        bool confirmed = false;
        // The first Yes opens a second prompt from its own callback; that prompt must stay open
        // and its Yes must run the inner callback.
        prompt.OpenPromptYesNo("Sure?", () => prompt.OpenPromptYesNo("Really sure?", () => confirmed = true));
        Click("Canvas/Prompt/YesNo/Yes");
        Assert.Equal("Really sure?", GameObject.Find("Canvas/Prompt/Text").GetComponent<Text>().text);
        Click("Canvas/Prompt/YesNo/Yes");
        Assert.True(confirmed);
    }

    /// <summary>Boots from "NewTitle" through scene 0 and back, waits out the intro, presses a key and waits until the spin can be steered.</summary>
    static void ToMenu(bool started = false)
    {
        // Set started when the test has already called Play.Start, for example to write saves or
        // set input first.
        if (!started) Play.Start("NewTitle");
        Play.Until("Preload", 1f);
        Play.Until("NewTitle", 1f);
        // Four seconds cover the intro; the loop then gives at most 300 frames (5 s) for the
        // camera to become controllable.
        Play.Seconds(4f);
        Press(KeyCode.Space);
        Play.Seconds(0.5f);
        for (int i = 0; i < 300 && !TitleCamera.instance.controllable; i++) Host.Step(1f / 60f);
        Assert.True(TitleCamera.instance.controllable);
    }

    static void ToSlots(bool started = false)
    {
        ToMenu(started);
        Click("Canvas/Menu/Play");
        // 1.5 s lets the slots finish appearing before the test clicks them.
        Play.Seconds(1.5f);
    }

    /// <summary>
    /// Writes save slot n as JSON: levels "1-1", "1-2" and so on, one for each coinsPerLevel entry,
    /// with fixed stats and coins named Coin0, Coin1 and so on.
    /// </summary>
    static void WriteSave(int n, int gems, float playTime, params int[] coinsPerLevel)
    {
        var values = new PlayerValues { gems = gems, playTime = playTime };
        for (int i = 0; i < coinsPerLevel.Length; i++)
        {
            var stats = new PlayerLevelStats("1-" + (i + 1), 10, 60f, 100);
            stats.challengeCoins.AddRange(Enumerable.Range(0, coinsPerLevel[i]).Select(c => "Coin" + c));
            values.playerLevelStats.Add(stats);
        }
        Directory.CreateDirectory(Play.DataFolder);
        File.WriteAllText(Path.Combine(Play.DataFolder, "DEMO3DATA" + n + ".txt"), JsonUtility.ToJson(values, true));
    }

    static string[] Labels(int n)
    {
        // Reads the four labels of slot n in the order title, gems, challenge coins, play time.
        return new[] { "FileTitle", "Gems", "ChallengeCoins", "PlayTime" }
            .Select(l => GameObject.Find("Canvas/Files/File" + n + "/" + l).GetComponent<Text>().text).ToArray();
    }

    /// <summary>
    /// Sets the keys again on every frame, so the key is down for exactly that many frames, then
    /// released.
    /// </summary>
    static void Hold(KeyCode key, int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            Input.SetKeys(new[] { key });
            Host.Step(1f / 60f);
        }
        Input.SetKeys(new KeyCode[0]);
    }

    static void Press(KeyCode key)
    {
        // One frame down and one frame up, so a press is seen as both down and release.
        Hold(key, 1);
        Host.Step(1f / 60f);
    }

    static void Click(string path)
    {
        // Aims the pointer at the object at the path, then presses the left mouse button.
        EventSystem.PointAt(GameObject.Find(path));
        Press(KeyCode.Mouse0);
    }
}
