/*
 * Exercises the options screen end to end by driving scenes through simulated time and simulated
 * key, axis, mouse and pointer input, then checking the object hierarchy, live game singletons,
 * PlayerPrefs and the saved prefs file. Most tests reach the options through TitleOptions or
 * LevelOptions, and the gamepad tests get there through raw button and stick presses. Click and
 * Press hold input for one 1/60 s step, release it, then let 0.1 s pass before the next assertion.
 * Object paths are built from the Frame, Keys and Book prefixes, so a renamed object fails in
 * GameObject.Find. Some tests start a second scene mid-test and set prefs or joystick names
 * between Play.Start and the Preload wait.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class OptionsTests
{
    /// <summary>
    /// The options frame sits under LevelUI in both the title and a level, so one prefix serves
    /// every test.
    /// </summary>
    const string Frame = "LevelUI/Main/Options/Frame/";

    /// <summary>Starts the title, waits out its intro, presses a key and opens the options from the menu.</summary>
    static void TitleOptions(bool started = false)
    {
        // Passing started skips Play.Start, so a caller can start the scene itself and set prefs
        // or joystick names before the waits below.
        if (!started) Play.Start("NewTitle");
        Play.Until("Preload", 1f);
        Play.Until("NewTitle", 1f);
        Play.Seconds(4f);
        // The menu is clicked only after the 4 s intro, this Space press and a further second.
        Press(KeyCode.Space);
        Play.Seconds(1f);
        Click("Canvas/Menu/Options");
    }

    /// <summary>Starts a level, pauses it and opens the options from the pause menu.</summary>
    static void LevelOptions()
    {
        // Escape opens the pause menu, and its Options button is then clicked.
        Play.Level();
        Press(KeyCode.Escape);
        Click("LevelUI/Main/PauseMenu/Buttons/Options");
    }

    static void Press(params KeyCode[] keys)
    {
        // Holds the given keys for one 1/60 s host step, so the game sees a single down and up.
        // Called with no keys, it still advances time, and the tests rely on that to let axis or
        // mouse changes be read.
        Input.SetKeys(keys);
        Host.Step(1f / 60f);
        // Clears every key so the press does not carry into the following steps.
        Input.SetKeys(new KeyCode[0]);
        Play.Seconds(0.1f);
    }

    static void Click(string path)
    {
        GameObject target = GameObject.Find(path);
        // A missing path fails the test here rather than as a null reference later.
        Assert.NotNull(target);
        // Placing the pointer and pressing Mouse0 through Press sends the click through the same
        // input path as a real one.
        EventSystem.PointAt(target);
        Press(KeyCode.Mouse0);
    }

    /// <summary>
    /// GameObject.Find returns only active objects, so an inactive object counts as not shown.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;

    /// <summary>
    /// Throws if the path is missing or has no Text component, which fails the test.
    /// </summary>
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;

    /// <summary>
    /// Reads the prefs file from disk, so asserts on it show the value was written out and not only
    /// held in memory.
    /// </summary>
    static string Prefs() => File.ReadAllText(Path.Combine(Play.DataFolder, "PlayerPrefs.json"));

    [Fact]
    public void OptionsOpenFromTheTitleAndThePauseMenuAndCloseBackToEach()
    {
        TitleOptions();
        Assert.True(Shown(Frame + "General"));
        // Only pointing at the tab, with no click, must bring up its tooltip text.
        EventSystem.PointAt(GameObject.Find(Frame + "Tabs/VideoTab"));
        Assert.Equal("Screen and camera", Text(Frame + "Tabs/VideoTab/Tooltip/Text"));
        Click(Frame + "Tabs/AudioTab");
        // Switching tabs replaces the page: Audio appears and General is gone.
        Assert.True(Shown(Frame + "Audio") && !Shown(Frame + "General"));
        Click(Frame + "Tabs/VideoTab");
        Click(Frame + "Video/WindowMode");
        // Opening the dropdown records it in OptionsMain.openDropdown. Choosing an item must clear
        // that and leave nothing selected, after which Escape closes the whole frame back to the
        // title menu.
        Assert.Same(GameObject.Find(Frame + "Video/WindowMode").GetComponent<Dropdown>(), OptionsMain.openDropdown);
        Click(Frame + "Video/WindowMode/Dropdown List/Item 2: Windowed");
        Assert.Null(OptionsMain.openDropdown);
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        Press(KeyCode.Escape);
        Assert.False(Shown(Frame));
        Assert.True(Shown("Canvas/Menu"));

        LevelOptions();
        // In a level, the options replace the pause menu, and the Exit and Save tab brings the
        // pause menu back with time still stopped at 0.
        Assert.False(Shown("LevelUI/Main/PauseMenu"));
        Click(Frame + "Tabs/ExitAndSaveTab");
        Assert.False(Shown(Frame));
        Assert.True(Shown("LevelUI/Main/PauseMenu"));
        Assert.Equal(0f, Time.timeScale);
    }

    [Fact]
    public void WithAGamepadTheFirstPressSelectsTheFirstTabAndTheShouldersChangeTabsWithTheSquare()
    {
        Play.Start("NewTitle");
        PlayerPrefs.SetInt("GamepadEnabled", 1);
        TitleOptions(true);
        // With the gamepad enabled and nothing selected, the first right shoulder press (button 5)
        // selects GeneralTab rather than moving past it. The second press moves to AudioTab and
        // shows its tooltip, selection square and page.
        Press(KeyCode.JoystickButton5);
        Assert.Equal("GeneralTab", EventSystem.current.currentSelectedGameObject.name);
        Press(KeyCode.JoystickButton5);
        Assert.Equal("AudioTab", EventSystem.current.currentSelectedGameObject.name);
        Assert.True(Shown(Frame + "Tabs/AudioTab/Tooltip") && Shown(Frame + "Tabs/AudioTab/SelectionSquare"));
        Assert.True(Shown(Frame + "Audio"));
        Press(KeyCode.JoystickButton5);
        // With the gamepad enabled, the third tab shows the Gamepad page rather than Keyboard.
        Assert.True(Shown(Frame + "Gamepad") && !Shown(Frame + "Keyboard"));
        // From the third tab, three left shoulder presses go 2, 1, 0, 0. The expected GeneralTab
        // means the last press must not wrap to the final tab.
        Press(KeyCode.JoystickButton4);
        Press(KeyCode.JoystickButton4);
        Press(KeyCode.JoystickButton4);
        Assert.Equal("GeneralTab", EventSystem.current.currentSelectedGameObject.name);
        Assert.True(Shown(Frame + "General"));
    }

    [Fact]
    public void AudioSlidersSetTheVolumesAtOnceAndTheyAreAppliedAgainAtStart()
    {
        TitleOptions();
        Click(Frame + "Tabs/AudioTab");
        // Clicking a slider selects it so the arrow keys move it. The test expects two left
        // presses to give a master volume of 0.3, and one right press on music to give 0.6, shown
        // as 60%.
        Click(Frame + "Audio/Master/Slider");
        Press(KeyCode.LeftArrow);
        Press(KeyCode.LeftArrow);
        Assert.Equal(0.3f, AudioListener.volume, 3);
        Click(Frame + "Audio/Music/Slider");
        Press(KeyCode.RightArrow);
        Assert.Equal(0.6f, AudioManager.instance.musicVolumeMultiplier, 3);
        Assert.Equal("60%", Text(Frame + "Audio/Music/Percentage"));
        // Carriage returns are stripped so the expected JSON layout matches whatever line endings
        // the file was written with.
        Assert.Contains("\"Music volume\": {\n    \"type\": \"float\",\n    \"value\": 0.6", Prefs().Replace("\r", ""));

        // The title is restarted and the prefs are set before Preload, so the asserts below check
        // that start-up reads them back. These compare exactly, without the 3-digit tolerance used
        // above.
        Play.Start("NewTitle");
        PlayerPrefs.SetFloat("Master volume", 0.3f);
        PlayerPrefs.SetFloat("Music volume", 0.6f);
        Play.Until("Preload", 1f);
        Play.Until("NewTitle", 1f);
        Play.Seconds(0.1f);
        Assert.Equal(0.3f, AudioListener.volume);
        Assert.Equal(0.6f, AudioManager.instance.musicVolumeMultiplier);
    }

    static void Pick(string dropdown, string item)
    {
        Click(Frame + "Video/" + dropdown);
        // Dropdown items are found by their generated names, which hold the item's index and
        // label.
        Click(Frame + "Video/" + dropdown + "/Dropdown List/" + item);
    }

    [Fact]
    public void VideoSettingsApplyAtOnceAnUnconfirmedResolutionRevertsAfterFiveSecondsAndTheSlidersScaleTheWheel()
    {
        LevelOptions();
        Click(Frame + "Tabs/VideoTab");
        Pick("WindowMode", "Item 2: Windowed");
        // The window mode applies at once, with no prompt.
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

        // A new resolution applies at once and opens a keep prompt. After 1 s it shows (4). With
        // no answer by 5.5 s in total, the prompt is gone and the width is back at 1920, and the
        // dropdown index and the saved ScreenWidth have reverted too.
        Pick("Resolution", "Item 1: 1024x768");
        Assert.Equal(1024, Screen.width);
        Play.Seconds(1f);
        Assert.Equal("Do you want to keep this resolution?\n (4)", Text("LevelUI/Main/Options/Prompt/Text"));
        Play.Seconds(4.5f);
        Assert.False(Shown("LevelUI/Main/Options/Prompt"));
        Assert.Equal(1920, Screen.width);
        Assert.Equal(7, GameObject.Find(Frame + "Video/Resolution").GetComponent<Dropdown>().value);
        Assert.Contains("\"ScreenWidth\": {\n    \"type\": \"int\",\n    \"value\": 1920", Prefs().Replace("\r", ""));

        Pick("Resolution", "Item 3: 1366x768");
        // Answering Yes keeps the resolution: 6 s later, past the countdown, the width is still
        // 1366 and the windowed mode chosen earlier has survived the change.
        Click("LevelUI/Main/Options/Prompt/Yes");
        Play.Seconds(6f);
        Assert.Equal(1366, Screen.width);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

        Click(Frame + "Video/UIScale/Slider");
        // One step of the UI scale slider is expected to update both the options scaler and the
        // character wheel scaler at once.
        Press(KeyCode.RightArrow);
        Assert.Equal(new Vector2(800f, 577.5f), GameObject.Find("LevelUI/Main/Options").GetComponent<CanvasScaler>().referenceResolution);
        Assert.Equal(new Vector2(760f, 600f), GameObject.Find("LevelUI/CharWheel").GetComponent<CanvasScaler>().referenceResolution);
        Click(Frame + "Video/CameraZoom/Slider");
        // The camera zoom slider writes straight to CameraController.instance.defaultZoomFactor,
        // and one left press is expected to give 0.975.
        Press(KeyCode.LeftArrow);
        Assert.Equal(0.975f, CameraController.instance.defaultZoomFactor, 3);
    }

    [Fact]
    public void EachGeneralToggleChangesTheLiveSettingAndIsSaved()
    {
        LevelOptions();
        // Each toggle is clicked once, flipping its state from level start. The asserts then fix
        // the results: AutoSprint ends off and the other five end on.
        foreach (string toggle in new[] { "AutoSprint", "DoubleTap", "LockCharacterWheel", "HideAbilityIcons", "Gamepad", "VineStabDown" })
        {
            Click(Frame + "General/" + toggle);
        }
        Assert.False(PlayerInput.instance.autoSprint);
        Assert.True(PlayerInput.instance.doubleTapToSprint);
        Assert.True(LevelHUD.instance.lockCharacterWheel && LevelHUD.instance.hideAbilityUI);
        Assert.True(InputControl.instance.gamepadEnabled && InputControl.instance.vineStabDown);
        // Checkmark visibility follows each toggle: hidden for AutoSprint and shown for
        // VineStabDown.
        Assert.False(Shown(Frame + "General/AutoSprint/Checkmark"));
        Assert.True(Shown(Frame + "General/VineStabDown/Checkmark"));
        // Saved keys differ from some toggle names: DoubleTap saves as DoubleTapSprint and Gamepad
        // as GamepadEnabled.
        foreach (string key in new[] { "DoubleTapSprint", "LockCharacterWheel", "HideAbilityIcons", "GamepadEnabled", "VineStabDown" })
        {
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        }
        Assert.Equal(0, PlayerPrefs.GetInt("AutoSprint"));
        Assert.Contains("\"AutoSprint\": {\n    \"type\": \"int\",\n    \"value\": 0", Prefs().Replace("\r", ""));
    }

    /// <summary>
    /// Rows sit at PageN/Action under this prefix, and each has a Button whose Text shows the bound
    /// key.
    /// </summary>
    const string Keys = Frame + "Keyboard/Pages/";

    /// <summary>Clicks a keyboard row's button, then presses the key to bind.</summary>
    static void Bind(string row, KeyCode key)
    {
        // Clicking the row's button makes it wait for a key, and the next Press supplies the new
        // bind.
        Click(Keys + row + "/Button");
        Press(key);
    }

    [Fact]
    public void AKeyBindIsSavedAndUsedInTheLevelAConflictSwapsARestrictedKeyIsDeniedAndResetRestores()
    {
        LevelOptions();
        Click(Frame + "Tabs/ControlsTab");
        Bind("Page1/Attack", KeyCode.J);
        Assert.Equal("J", Text(Keys + "Page1/Attack/Button/Text"));
        // F1 is refused, and the Interact label keeps showing E.
        Bind("Page1/Interact", KeyCode.F1);
        Assert.Equal("E", Text(Keys + "Page1/Interact/Button/Text"));
        // D already belongs to Right, so the bind is held and a replace prompt names the other
        // action.
        Bind("Page1/Jump", KeyCode.D);
        Assert.Equal("Key is already used by \"Right\"!\nReplace?", Text("LevelUI/Main/Options/Prompt/Text"));
        // A key pressed while the prompt asks is no new bind.
        Press(KeyCode.Return);
        // Yes swaps the two: Jump takes D and Right takes Jump's old Space.
        // ControlMapping.occupied must be false again once the swap is done.
        Click("LevelUI/Main/Options/Prompt/Yes");
        Play.Seconds(0.1f);
        Assert.False(ControlMapping.occupied);
        Assert.Equal("D", PlayerPrefs.GetString("Jump Keyboard"));
        Assert.Equal("Space", PlayerPrefs.GetString("Right Keyboard"));

        Press(KeyCode.Escape);
        Click("LevelUI/Main/PauseMenu/Buttons/Resume");
        // Back in play, holding Space for 0.5 s must move the player right and D must jump, so the
        // level reads the new binds.
        Play.Hold(0.5f, KeyCode.Space);
        Assert.True(Player.instance.velocity.x > 0f);
        Press(KeyCode.D);
        Assert.True(Player.instance.velocity.y > 0f);

        Press(KeyCode.Escape);
        Click("LevelUI/Main/PauseMenu/Buttons/Options");
        Click(Frame + "Tabs/ControlsTab");
        // Reset asks first. Yes restores Jump to Space, Attack to LeftShift, and Right's saved key
        // to D.
        Click(Frame + "Keyboard/Reset");
        Click("LevelUI/Main/Options/Prompt/Yes");
        Assert.Equal(KeyCode.Space, PlayerInput.instance.keyboardControls.jump);
        Assert.Equal("LeftShift", Text(Keys + "Page1/Attack/Button/Text"));
        Assert.Equal("D", PlayerPrefs.GetString("Right Keyboard"));
    }

    [Fact]
    public void ASwapKeyMustShowAsOneCharacter()
    {
        LevelOptions();
        Click(Frame + "Tabs/ControlsTab");
        // Two Next clicks reach the last of three pages.
        Click(Frame + "Keyboard/Next");
        Click(Frame + "Keyboard/Next");
        Assert.Equal("3/3", Text(Frame + "Keyboard/Page"));
        // LeftAlt is refused for the swap row, which keeps UpArrow. Keypad1 is accepted and saved
        // under its KeyCode name.
        Bind("Page3/SwapToCardinal", KeyCode.LeftAlt);
        Assert.Equal(KeyCode.UpArrow, PlayerInput.instance.keyboardControls.swapToCardinal);
        Bind("Page3/SwapToCardinal", KeyCode.Keypad1);
        Assert.Equal(KeyCode.Keypad1, PlayerInput.instance.keyboardControls.swapToCardinal);
        Assert.Equal("Keypad1", PlayerPrefs.GetString("SwapToCardinal Keyboard"));
    }

    /// <summary>Pushes the gamepad's stick down for a frame, as the input module's navigation reads it.</summary>
    static void StickDown(int times = 1)
    {
        // Each push lasts one step and then returns to 0, so navigation sees one separate move per
        // loop.
        for (int i = 0; i < times; i++)
        {
            Input.SetAxis("Vertical", -1f);
            Host.Step(1f / 60f);
            Input.SetAxis("Vertical", 0f);
            Play.Seconds(0.1f);
        }
    }

    static void Trigger(string axis)
    {
        // Triggers are read as axes, not buttons, so a trigger press is a full push of the named
        // axis for one step.
        Input.SetAxis(axis, 1f);
        Host.Step(1f / 60f);
        Input.SetAxis(axis, 0f);
        Play.Seconds(0.1f);
    }

    /// <summary>
    /// The sprite name is compared against a KeyCode name, or against QuestionMark while a row
    /// waits for input.
    /// </summary>
    static string Icon(string row) => GameObject.Find(Frame + "Gamepad/" + row + "/Button/Icon").GetComponent<Image>().sprite.name;

    [Fact]
    public void WithAGamepadAButtonBindSwapsTheTriggersBindAsButtons9And10AndResetRestores()
    {
        Play.Level();
        InputControl.instance.gamepadEnabled = true;
        // Button 7, one stick down and button 0 open the options, and two right shoulder presses
        // reach the Gamepad page.
        Press(KeyCode.JoystickButton7);
        StickDown();
        Press(KeyCode.JoystickButton0);
        Press(KeyCode.JoystickButton5);
        Press(KeyCode.JoystickButton5);
        Assert.True(Shown(Frame + "Gamepad"));
        // Moving down to the Jump row and pressing button 0 starts a bind, shown by the
        // QuestionMark icon.
        StickDown();
        Press(KeyCode.JoystickButton0);
        Assert.Equal("QuestionMark", Icon("Jump"));
        // With no further answer, Jump takes button 2 and Kick takes Jump's old button 0.
        Press(KeyCode.JoystickButton2);
        Assert.Equal(KeyCode.JoystickButton2, PlayerInput.instance.gamepadControls.jump);
        Assert.Equal(KeyCode.JoystickButton0, PlayerInput.instance.gamepadControls.kick);
        Assert.Equal("JoystickButton0", Icon("Attack"));

        // The trigger binds are saved as JoystickButton9 for the left trigger and JoystickButton10
        // for the right, while Sprint keeps button 4.
        StickDown(2);
        Press(KeyCode.JoystickButton0);
        Trigger("GamepadLT");
        StickDown(2);
        Press(KeyCode.JoystickButton0);
        Trigger("GamepadRT");
        Assert.Equal("JoystickButton9", PlayerPrefs.GetString("Interact Gamepad"));
        Assert.Equal("JoystickButton10", PlayerPrefs.GetString("ActivateSwap Gamepad"));
        Assert.Equal("JoystickButton4", PlayerPrefs.GetString("Sprint Gamepad"));
        // The level reads the left trigger as button 9: bound to it, Interact fires on it and not on the right one.
        Input.SetAxis("GamepadRT", 1f);
        Assert.False(PlayerInput.instance.CheckInteractInput());
        Input.SetAxis("GamepadRT", 0f);
        Input.SetAxis("GamepadLT", 1f);
        Assert.True(PlayerInput.instance.CheckInteractInput());
        Input.SetAxis("GamepadLT", 0f);

        // One stick down and button 0 open the reset prompt with Yes selected. A second button 0
        // confirms it, which restores Jump's button 0 and sets Sprint's saved bind to
        // JoystickButton10.
        StickDown();
        Press(KeyCode.JoystickButton0);
        Assert.Equal("Yes", EventSystem.current.currentSelectedGameObject.name);
        Press(KeyCode.JoystickButton0);
        Assert.Equal("JoystickButton0", Icon("Jump"));
        Assert.Equal("JoystickButton10", PlayerPrefs.GetString("Sprint Gamepad"));
        Assert.False(ControlMapping.occupied);
    }

    const string Book = "LevelUI/Main/HelpUI/Book/";

    [Fact]
    public void HelpOpensFromPauseTheShouldersFlipPagesWithASoundAndCancelReturnsToPause()
    {
        Play.Level();
        InputControl.instance.gamepadEnabled = true;
        // With vineStabDown set, the help text is expected to describe the hold-down form of the
        // vine stab.
        InputControl.instance.vineStabDown = true;
        Press(KeyCode.JoystickButton7);
        StickDown();
        Input.SetAxis("Horizontal", 1f);
        // The horizontal push is read during this empty Press and moves the selection onto Help.
        Press();
        Input.SetAxis("Horizontal", 0f);
        Assert.Equal("Help", EventSystem.current.currentSelectedGameObject.name);
        Press(KeyCode.JoystickButton0);
        Assert.True(Shown(Book + "Pages/Basics") && !Shown("LevelUI/Main/PauseMenu"));
        // Transform.Find also reaches inactive children, which GameObject.Find does not, so this
        // text is checked even though its page is not shown.
        Assert.StartsWith("VINE STAB:\nHold down", GameObject.Find(Book + "Pages").transform.Find("Pistachio/VineStab").GetComponent<Text>().text);
        Assert.Equal("Basics", EventSystem.current.currentSelectedGameObject.name);

        // The right shoulder turns to the next page and must start a PageTurn UI sound. Two left
        // presses from the second page, 1 to 0 to 0, must stay on Basics without wrapping.
        Press(KeyCode.JoystickButton5);
        Assert.True(Shown(Book + "Pages/Cardinal") && !Shown(Book + "Pages/Basics"));
        Assert.Contains(AudioManager.instance.soundEffects.UI, s => s.name.StartsWith("PageTurn") && s.source.isPlaying);
        Press(KeyCode.JoystickButton4);
        Press(KeyCode.JoystickButton4);
        Assert.True(Shown(Book + "Pages/Basics"));
        Assert.Equal(11f, GameObject.Find(Book + "Bookmarks/Exit").GetComponent<RectTransform>().anchoredPosition.y);

        // Button 1 cancels: the book closes, the pause menu returns and Help is selected again.
        Press(KeyCode.JoystickButton1);
        Assert.False(Shown(Book));
        Assert.True(Shown("LevelUI/Main/PauseMenu"));
        Assert.Equal("Help", EventSystem.current.currentSelectedGameObject.name);
    }

    static InputControl.eInputState Device => InputControl.instance.GetInputState();

    [Fact]
    public void InputControlTakesTheGamepadOnlyWhenEnabledSelectsItsButtonAndHidesTheCursorOutsideLevelUI()
    {
        Play.Start("NewTitle");
        // The joystick name makes a pad present, yet button 3 must leave the state on mouse and
        // keyboard until gamepadEnabled is set.
        Input.SetJoystickNames("Pad");
        TitleOptions(true);
        // Escape closes the options first, so the gamepad presses land on the title menu.
        Press(KeyCode.Escape);
        Press(KeyCode.JoystickButton3);
        Assert.Equal(InputControl.eInputState.MouseKeyboard, Device);
        InputControl.instance.gamepadEnabled = true;
        Press(KeyCode.JoystickButton3);
        Assert.Equal(InputControl.eInputState.Controller, Device);
        // Taking the gamepad selects Play, and the cursor stays visible on this screen.
        Assert.Equal("Play", EventSystem.current.currentSelectedGameObject.name);
        Assert.True(Cursor.visible);
        // The mouse move, read during the next empty Press, hands control back to mouse and
        // keyboard and clears the selection.
        Input.mousePosition = new Vector3(100f, 100f);
        Press();
        Assert.Equal(InputControl.eInputState.MouseKeyboard, Device);
        Assert.Null(EventSystem.current.currentSelectedGameObject);

        Play.Start("Credits");
        Input.SetJoystickNames("Pad");
        PlayerPrefs.SetInt("GamepadEnabled", 1);
        Play.Until("Preload", 1f);
        Play.Until("Credits", 1f);
        Press(KeyCode.JoystickButton3);
        // In Credits, taking the gamepad hides the cursor, and a keyboard key shows it again.
        Assert.False(Cursor.visible);
        Press(KeyCode.Return);
        Assert.True(Cursor.visible);
    }

    [Fact]
    public void TheUILayoutFollowsTheScreenTheFontSizesAndTheMainScale()
    {
        TitleOptions();
        // The world canvas and character wheel are off on the title and on in a level.
        Assert.False(Shown("LevelUI/WorldCanvas") || Shown("LevelUI/CharWheel"));
        // Get reads a member named fonts from FontFix, and the first font's texture must use point
        // filtering.
        Assert.Equal(FilterMode.Point, GameObject.Find("LevelUI").GetComponent<FontFix>().Get<Font[]>("fonts")[0].material.mainTexture.filterMode);

        LevelOptions();
        Assert.True(Shown("LevelUI/WorldCanvas") && Shown("LevelUI/CharWheel"));
        Click(Frame + "Tabs/VideoTab");
        Pick("Resolution", "Item 2: 1280x1024");
        // At 1280x1024, the background must match the screen size and the prompt text must be size
        // 30.
        Assert.Equal(new Vector2(1280f, 1024f), GameObject.Find(Frame + "Background").GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(30, GameObject.Find("LevelUI/Main/Options/Prompt/Text").GetComponent<Text>().fontSize);
        Click("LevelUI/Main/Options/Prompt/Yes");
        Click(Frame + "Video/UIScale/Slider");
        // One left step of UI scale must change the world canvas reference resolution and the tab
        // text's outline distance.
        Press(KeyCode.LeftArrow);
        Assert.Equal(new Vector2(800f, 622.5f), GameObject.Find("LevelUI/WorldCanvas").GetComponent<CanvasScaler>().referenceResolution);
        Assert.Equal(new Vector2(1.5f, -1.5f), GameObject.Find(Frame + "Tabs").GetComponentInChildren<UnityEngine.UI.Extensions.BestFitOutline>(true).effectDistance);

        Press(KeyCode.Escape);
        Click("LevelUI/Main/PauseMenu/Buttons/Help");
        RectTransform book = GameObject.Find("LevelUI/Main/HelpUI/Book").GetComponent<RectTransform>();
        // At this resolution and scale, the book's anchors are expected to reach below the bottom
        // edge.
        Assert.Equal(new Vector2(0f, -0.3125f), book.anchorMin);
        Assert.Equal(new Vector2(1f, 0.9375f), book.anchorMax);

        Play.Start("WorldMap", true);
        Play.Until("Preload", 1f);
        Play.Until("WorldMap", 1f);
        Play.Seconds(0.1f);
        WorldMapTextOutline name = Object.FindObjectOfType<WorldMapTextOutline>();
        // The world map's name label is expected to get its outline offset along x only.
        Assert.Equal(new Vector2(1.75f, 0f), name.GetComponent<UnityEngine.UI.Extensions.BestFitOutline>().effectDistance);
    }
}
