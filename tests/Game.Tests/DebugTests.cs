/*
 * Drives a debug-mode level through the developer console and debug keys, then checks game state.
 * H opens the console, typed text produces suggestions, Return runs a command and writes it to the
 * log, the arrow keys move through suggestions and history, and Escape closes the console. Each
 * test starts its own level through Play.Level, and Press and Command step the game between
 * keystrokes so the UI has frames to react. The last test calls the phone number validator
 * directly, without a level.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DebugTests
{
    /// <summary>
    /// Holds one key for a single 1/60 s step, so each keystroke lands in its own frame.
    /// </summary>
    static void Press(KeyCode key) => Play.Hold(1f / 60f, key);

    /// <summary>Types into the selected field as the example's "TEXT line does, then presses Return.</summary>
    static void Command(string text)
    {
        // The text is set before stepping so the field can take it during the 0.1 s that follows.
        // Return then submits it.
        Input.inputString = text;
        Play.Seconds(0.1f);
        Press(KeyCode.Return);
        Play.Seconds(0.1f);
    }

    /// <summary>
    /// Returns the whole log. Earlier commands stay in it, so callers check only its end or search
    /// it.
    /// </summary>
    static string Log() => GameObject.Find("LevelUI/DeveloperUI/Window/Log").GetComponent<Text>().text;

    [Fact]
    public void OutsideDebugModeTheConsoleRemovesItself()
    {
        Play.Level();
        // Without debug: true the console component is gone by the time the level is playable, so
        // H has nothing to open.
        Assert.Null(Object.FindObjectOfType<DeveloperConsole>());
        Press(KeyCode.H);
        Assert.False(DeveloperConsole.isOpen);
    }

    [Fact]
    public void HOpensTheConsoleWhereTypingSuggestsAndReturnRunsAndLogsEscapeCloses()
    {
        Player p = Play.Level(debug: true);
        Press(KeyCode.H);
        Assert.True(DeveloperConsole.isOpen);
        Assert.True(PlayerInput.instance.inputDisabled);
        Input.inputString = "en";
        Play.Seconds(0.1f);
        Transform suggestions = GameObject.Find("LevelUI/DeveloperUI/Window/Suggestions").transform;
        // The expected order is pauseEnemies, then setEnemiesActive. Both names contain "En" with
        // a capital E, so the expected list implies that matching ignores case.
        Assert.Equal(new[] { "pauseEnemies", "setEnemiesActive" }, suggestions.Cast<Transform>().Select(t => t.GetComponent<Text>().text));
        Press(KeyCode.DownArrow);
        Assert.Equal("pauseEnemies", UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.GetComponent<Text>().text);
        // Two Returns, each followed by 0.1 s, take the selected suggestion through to a run. The
        // log then ends with it on a new line.
        Press(KeyCode.Return);
        Play.Seconds(0.1f);
        Press(KeyCode.Return);
        Play.Seconds(0.1f);
        Assert.EndsWith("\npauseEnemies", Log());

        Command("timeScale 0.5");
        Assert.Equal(0.5f, Time.timeScale);
        // UpArrow steps back through the commands already run, newest first: timeScale 0.5, then
        // pauseEnemies.
        Press(KeyCode.UpArrow);
        Play.Seconds(0.1f);
        Assert.Equal("timeScale 0.5", GameObject.Find("LevelUI/DeveloperUI/Window/InputField").GetComponent<InputField>().text);
        Press(KeyCode.UpArrow);
        Play.Seconds(0.1f);
        Assert.Equal("pauseEnemies", GameObject.Find("LevelUI/DeveloperUI/Window/InputField").GetComponent<InputField>().text);

        Press(KeyCode.Escape);
        Assert.False(DeveloperConsole.isOpen);
        Assert.False(PlayerInput.instance.inputDisabled);
    }

    [Fact]
    public void EachCommandDoesWhatConsoleCommandsSays()
    {
        Player p = Play.Level(debug: true);
        Press(KeyCode.H);
        Command("give fairy");
        Assert.NotNull(p.fairy);
        Command("pauseEnemies 1");
        Assert.True(EnemyManager.instance.pauseEnemies);
        Command("godMode 1");
        Assert.True(p.invincible);
        Command("showAppVersion 0");
        Assert.Null(GameObject.Find("LevelUI/Main/Version"));
        Command("showHUD 0");
        Assert.False(GameObject.Find("LevelUI/Main").GetComponent<Canvas>().enabled);
        Command("showHUD 1");
        // The test expects this name to map to character index 3.
        Command("setChar banana");
        Assert.Equal(3, Player.currentCharacter);
        Command("hideCursor 1");
        Assert.False(Cursor.visible);
        Command("hideCursor 0");
        Command("help");
        Assert.Contains("lvl, quit, timeScale, give, pauseEnemies", Log());
        Command("setEnemiesActive 0");
        Assert.False(EnemyManager.instance.gameObject.activeSelf);
        Command("lvl 1-2");
        // Play.Until waits up to 3 s for the 1-2 scene. H is pressed again there before quit is
        // typed.
        Play.Until("1-2", 3f);
        Press(KeyCode.H);
        Command("quit");
        Assert.True(Application.quitRequested);
        Press(KeyCode.Escape);
    }

    [Fact]
    public void F1ShowsTheOverlayAndToggleDebugFliesThePlayerFreely()
    {
        Player p = Play.Level(debug: true);
        Assert.Equal("v1.0\n[DEBUG BUILD]", GameObject.Find("LevelUI/Main/Version").GetComponent<Text>().text);
        // F1 toggles the overlay from whatever state it starts in. If it began shown, a second
        // press brings it back for the read below.
        bool shown = GameObject.Find("LevelUI/Main/DebugUI/Main") != null;
        Press(KeyCode.F1);
        Assert.Equal(!shown, GameObject.Find("LevelUI/Main/DebugUI/Main") != null);
        if (shown) Press(KeyCode.F1);
        Play.Seconds(0.1f);
        // With the player standing, only the ground contact is reported.
        Assert.Equal("Above: false\nBelow: true", GameObject.Find("LevelUI/Main/DebugUI/Main/collisionTextL").GetComponent<Text>().text);

        Press(KeyCode.F2);
        Assert.True(p.debugEnabled);
        Vector2 start = p.rb.position;
        Play.Hold(1f, KeyCode.W);
        // One second of W in debug flight rises 12 units, which is 12 units/s, compared to whole
        // units.
        Assert.Equal(start.y + 12f, p.rb.position.y, 0);
        Play.Hold(0.5f, KeyCode.LeftShift, KeyCode.D);
        // Half a second with LeftShift and D moves 12.5 units, which is 25 units/s, compared to
        // one decimal.
        Assert.Equal(start.x + 12.5f, p.rb.position.x, 1);
        Press(KeyCode.F2);
        Assert.False(p.debugEnabled);
    }

    [Fact]
    public void ThePhoneNumberValidatorFormatsDigitsAndTurnsAwayOthers()
    {
        var validator = new TMP_PhoneNumberValidator();
        string text = "";
        int pos = 0;
        foreach (char ch in "1234567890") validator.Validate(ref text, ref pos, ch);
        Assert.Equal("(123) 456-7890", text);
        // The formatted "(123) 456-7890" is 14 characters long, and the caret ends after the last
        // one.
        Assert.Equal(14, pos);
        // A rejected character returns (char)0 and leaves the text unchanged.
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'a'));
        Assert.Equal("(123) 456-7890", text);
    }
}
