// The options menu and the help book, under the pause menu's screen canvas as the title and the
// levels hold them (PauseAndOptions): the tabs with their tooltip, the selection square, the prompt,
// each settings section with the controls its script finds, and the help book's pages and bookmarks.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// The order is the ControlType order: each row's controlType is the enum value of its index,
    /// so Jump is 0 and SwapToBanana is 12. The gamepad section uses the first five.
    /// </summary>
    static readonly string[] KeyboardActions = { "Jump", "Attack", "Interact", "Sprint", "ActivateSwap", "Up", "Left", "Down", "Right", "SwapToCardinal", "SwapToAzura", "SwapToPistachio", "SwapToBanana" };
    /// <summary>
    /// These are the rows per keyboard page, used in order: 5 + 4 + 4 = 13, one per action. Page 1
    /// holds Jump to ActivateSwap, page 2 the four directions and page 3 the four swaps. The sizes
    /// must add up to the action count.
    /// </summary>
    static readonly int[] KeyboardPageSizes = { 5, 4, 4 };

    /// <summary>The level UI's world canvas follows the main UI's scale; its pixel font is drawn unfiltered.</summary>
    static void UIScalers(LevelUIMain ui, CanvasScaler mainScaler)
    {
        ui.worldCanvas.AddComponent<CanvasScaler>();
        // LevelUIScaler on the world canvas is given the main UI's scaler. The font's material
        // takes the PixelFont texture, and FontFix gets that one font.
        Set(ui.worldCanvas.AddComponent<LevelUIScaler>(), "mainUICanvasScaler", mainScaler);
        Font font = new Font { name = "PixelFont", material = new Material(Shader.Find("Font")) { mainTexture = Texture("PixelFont") } };
        Set(ui.gameObject.AddComponent<FontFix>(), "fonts", new[] { font });
    }

    /// <summary>PlayerInput's gamepad button glyphs, large and 16 pixels: a blank sprite for each joystick button.</summary>
    static void GamepadGlyphs(PlayerInput input)
    {
        // There are twenty glyphs, JoystickButton0 to JoystickButton19, each named after its key
        // and given a sprite of the same name. The 16 pixel list is the same array.
        input.keyCodeSprites = Enumerable.Range(0, 20).Select(i => KeyCode.JoystickButton0 + i)
            .Select(k => new PlayerInput.KeycodeSprite { name = k.ToString(), key = k, sprite = Placeholder(k.ToString()) }).ToArray();
        input.keyCodeSprites16x = input.keyCodeSprites;
    }

    /// <summary>Fills the options frame: the five tabs, the sections they show, the selection square and the prompt.</summary>
    static void OptionsMenu(OptionsMain main, GameObject frame)
    {
        // The prompt's script goes on the options object itself, and the background image is sized
        // by ImageSizeToScreenSize.
        OptionsPrompt prompt = main.gameObject.AddComponent<OptionsPrompt>();
        RectTransform background = TitleRect("Background", frame.transform, 0f, 0f);
        background.gameObject.AddComponent<Image>();
        Set(main.gameObject.AddComponent<ImageSizeToScreenSize>(), "image", background);
        OptionTabs optionTabs = frame.AddComponent<OptionTabs>();
        RectTransform square = TitleRect("SelectionSquare", frame.transform, 0f, 0f);
        square.gameObject.AddComponent<Image>();
        Set(frame.AddComponent<OptionsSelectionSquare>(), "selectionObj", square);

        Transform tabRow = TitleRect("Tabs", frame.transform, 0f, 200f);
        RectTransform tooltip = TitleRect("Tooltip", tabRow, 0f, -50f);
        Text tip = TitleLabel("Text", tooltip, "", 0f, 0f);
        tip.fontSize = 24;
        tip.gameObject.AddComponent<VVTextOutline>();
        string[] names = { "General", "Audio", "Controls", "Video", "ExitAndSave" };
        string[] tips = { "Gameplay and interface", "Volume", "Keyboard and gamepad", "Screen and camera", "Save and go back" };
        // There are six sections: the first four tabs' (General, Audio, Controls, Video), then
        // Keyboard and Gamepad, which no tab shows directly. ExitAndSave has no section.
        GameObject[] sections = names.Take(4).Concat(new[] { "Keyboard", "Gamepad" }).Select(n => TitleRect(n, frame.transform, 0f, 0f).gameObject).ToArray();
        GameObject[] tabs = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            GameObject section = i < 4 ? sections[i] : null;
            // The Controls tab calls OpenOptions, ExitAndSave closes the options, and each other
            // tab switches to its section. section is declared inside the loop, so each lambda
            // keeps its own. Tabs sit 150 apart, from x -300 to 300.
            UnityAction click = i == 2 ? optionTabs.OpenOptions : i == 4 ? main.CloseOptions : () => optionTabs.SwitchTab(section);
            tabs[i] = TitleUIButton(names[i] + "Tab", tabRow, names[i].ToUpper(), (i - 2) * 150f, 0f, click).gameObject;
            OptionsTabTooltip tab = tabs[i].AddComponent<OptionsTabTooltip>();
            tab.tooltip = tooltip;
            Set(tab, "displayText", tips[i]);
            Set(tab, "tooltipWidth", 200f);
            Set(tab, "tabToShowOnSelect", section);
            Set(tabs[i].AddComponent<OptionsOnHighlight>(), "selectOnBack", tabs[4]);
        }
        // Indexes 4 and 5 are the keyboard and gamepad sections.
        Set(optionTabs, "defaultTab", sections[0]);
        Set(optionTabs, "sections", sections);
        Set(optionTabs, "tabs", tabs);
        Set(optionTabs, "keyboardControlsTab", sections[4]);
        Set(optionTabs, "gamepadControlsTab", sections[5]);
        Set(optionTabs, "thisTab", frame);

        GeneralSection(sections[0], tabs[0]);
        AudioSection(sections[1], tabs[1]);
        // The Controls section holds only this image, which main is given along with the keyboard
        // and gamepad sprites set below.
        Image controls = TitleRect("ControlsImage", sections[2].transform, 0f, 0f).gameObject.AddComponent<Image>();
        KeyboardSection(sections[4], tabs[2]);
        GamepadSection(sections[5], tabs[2]);
        // The video section gets main's own CanvasScaler and the same prompt created at the top.
        VideoSection(sections[3], tabs[3], prompt, main.GetComponent<CanvasScaler>());

        // The confirm box is hidden once built, and only its Yes button is stored.
        GameObject box = TitleRect("Prompt", main.transform, 0f, 0f).gameObject;
        prompt.promptFrame = box;
        prompt.promptText = TitleLabel("Text", box.transform, "", 0f, 50f);
        prompt.promptText.gameObject.AddComponent<UITextScale>().ratio = 3f;
        prompt.confirmButton = TitleUIButton("Yes", box.transform, "YES", -100f, -60f, prompt.ConfirmAction).gameObject;
        TitleUIButton("No", box.transform, "NO", 100f, -60f, prompt.CancelAction);
        box.SetActive(false);

        Set(main, "optionsTabTooltip", tabs[0].GetComponent<OptionsTabTooltip>());
        Set(main, "generalButton", tabs[0]);
        Set(main, "controlsImage", controls);
        Set(main, "keyboardSprite", Placeholder("KeyboardControls"));
        Set(main, "controllerSprite", Placeholder("GamepadControls"));
    }

    /// <summary>A setting's button, highlighted with the selection square and going back to its tab.</summary>
    static Button OptionButton(string name, Transform parent, string label, float y, UnityAction onClick, GameObject tab)
    {
        // The button is placed at x 0 and height y in its parent, and selectOnBack points at the
        // tab it belongs to.
        Button button = TitleUIButton(name, parent, label, 0f, y, onClick);
        Set(button.gameObject.AddComponent<OptionsOnHighlight>(), "selectOnBack", tab);
        return button;
    }

    static void GeneralSection(GameObject section, GameObject tab)
    {
        GeneralToggles toggles = section.AddComponent<GeneralToggles>();
        (string field, string name, UnityAction click)[] rows =
        {
            ("checkmarkAutoSprint", "AutoSprint", toggles.ToggleAutoSprint),
            ("checkmarkDoubleTap", "DoubleTap", toggles.ToggleDoubleTap),
            ("checkmarkLockWheelUI", "LockCharacterWheel", toggles.ToggleCharacterWheelLock),
            ("checkmarkHideAbilityIcons", "HideAbilityIcons", toggles.ToggleAbilityIcons),
            ("checkmarkGamepad", "Gamepad", toggles.ToggleGamepad),
            ("checkmarkVineStab", "VineStabDown", toggles.ToggleVineStab)
        };
        for (int i = 0; i < rows.Length; i++)
        {
            // There are six rows 50 apart, from y 120 down to -130. Each has a Checkmark image 120
            // left of its button, stored in the field named in its row.
            Button row = OptionButton(rows[i].name, section.transform, rows[i].name.ToUpper(), 120f - i * 50f, rows[i].click, tab);
            GameObject check = TitleRect("Checkmark", row.transform, -120f, 0f).gameObject;
            check.AddComponent<Image>().sprite = Placeholder("Checkmark");
            Set(toggles, rows[i].field, check);
        }
    }

    /// <summary>A slider row: the row object, its Slider child at 0.5 (the scene's value) and its Percentage label.</summary>
    static Slider SliderRow(string name, Transform parent, float y, GameObject tab)
    {
        RectTransform row = TitleRect(name, parent, 0f, y);
        TitleLabel("Label", row, name.ToUpper(), -200f, 0f);
        Slider slider = TitleRect("Slider", row, 0f, 0f).gameObject.AddComponent<Slider>();
        // This sets the Slider's serialized m_Value instead of going through the value property.
        // The Percentage label starts at the matching 50%.
        Set(slider, "m_Value", 0.5f);
        Set(slider.gameObject.AddComponent<OptionsOnHighlight>(), "selectOnBack", tab);
        TitleLabel("Percentage", row, "50%", 200f, 0f);
        // Callers reach the row through the returned slider's parent.
        return slider;
    }

    static void AudioSection(GameObject section, GameObject tab)
    {
        string[] names = { "Master", "Music", "Sound" };
        for (int i = 0; i < names.Length; i++)
        {
            // The rows sit at y 100, 40 and -20. AudioSetting on each row gets its index: 0 for
            // Master, 1 for Music and 2 for Sound.
            Set(SliderRow(names[i], section.transform, 100f - i * 60f, tab).transform.parent.gameObject.AddComponent<AudioSetting>(), "nSlider", i);
        }
    }

    static void KeyboardSection(GameObject section, GameObject tab)
    {
        KeyboardControlMapping mapping = section.AddComponent<KeyboardControlMapping>();
        OptionsKeyboardPages paging = section.AddComponent<OptionsKeyboardPages>();
        Transform pageContainer = TitleRect("Pages", section.transform, 0f, 0f);
        // The row and enum types are non-public nested types found by name. rows is an array of
        // that row type, so it can go straight into the mapping's field.
        Type rowType = typeof(KeyboardControlMapping).GetNestedType("KeyboardControlUI", BindingFlags.NonPublic);
        Type controlType = typeof(KeyboardControlMapping).GetNestedType("ControlType", BindingFlags.NonPublic);
        Array rows = Array.CreateInstance(rowType, KeyboardActions.Length);
        GameObject[] pages = new GameObject[KeyboardPageSizes.Length];
        // p counts pages, n counts rows in the page and i counts rows overall, so i runs on across
        // pages: page 2 starts at i 5. Each page lays out its rows from y 100 down in steps of 50.
        for (int p = 0, i = 0; p < pages.Length; p++)
        {
            pages[p] = TitleRect("Page" + (p + 1), pageContainer, 0f, 0f).gameObject;
            for (int n = 0; n < KeyboardPageSizes[p]; n++, i++)
            {
                // The lambda captures index, a copy made for this row; capturing i would give
                // every button its final value of 13.
                int index = i;
                RectTransform container = TitleRect(KeyboardActions[i], pages[p].transform, 0f, 100f - n * 50f);
                TitleLabel("Label", container, KeyboardActions[i].ToUpper(), -150f, 0f);
                OptionButton("Button", container, "", 0f, () => mapping.KeyboardRequestOptionChange(index), tab);
                object row = Activator.CreateInstance(rowType);
                Set(row, "name", KeyboardActions[i]);
                Set(row, "container", container);
                Set(row, "controlType", Enum.ToObject(controlType, i));
                rows.SetValue(row, i);
            }
        }
        Set(mapping, "keyboardPageContainer", pageContainer);
        Set(mapping, "keyboardButtons", rows);
        // Reset sits below the pages at y -200, and the paging buttons and page label at y -150.
        Set(mapping, "resetButton", OptionButton("Reset", section.transform, "RESET", -200f, mapping.ResetKeyboardControls, tab));
        Set(paging, "pages", pages);
        Set(paging, "previousButton", TitleUIButton("Previous", section.transform, "<", -100f, -150f, paging.PreviousPage));
        Set(paging, "nextButton", TitleUIButton("Next", section.transform, ">", 100f, -150f, paging.NextPage));
        Set(paging, "pageText", TitleLabel("Page", section.transform, "", 0f, -150f));
    }

    static void GamepadSection(GameObject section, GameObject tab)
    {
        GamepadControlMapping mapping = section.AddComponent<GamepadControlMapping>();
        Type rowType = typeof(GamepadControlMapping).GetNestedType("GamepadControlUI", BindingFlags.NonPublic);
        Type controlType = typeof(GamepadControlMapping).GetNestedType("ControlType", BindingFlags.NonPublic);
        // There are five rows, the first five actions (Jump to ActivateSwap) with controlType 0 to
        // 4, each with an Icon image on its button.
        Array rows = Array.CreateInstance(rowType, 5);
        for (int i = 0; i < rows.Length; i++)
        {
            int index = i;
            RectTransform container = TitleRect(KeyboardActions[i], section.transform, 0f, 100f - i * 50f);
            TitleLabel("Label", container, KeyboardActions[i].ToUpper(), -150f, 0f);
            Button button = OptionButton("Button", container, "", 0f, () => mapping.GamepadRequestOptionChange(index), tab);
            TitleRect("Icon", button.transform, 0f, 0f).gameObject.AddComponent<Image>();
            object row = Activator.CreateInstance(rowType);
            Set(row, "name", KeyboardActions[i]);
            Set(row, "buttonRect", container);
            Set(row, "controlType", Enum.ToObject(controlType, i));
            rows.SetValue(row, i);
        }
        Set(mapping, "gamepadButtons", rows);
        Set(mapping, "questionMarkSprite", Placeholder("QuestionMark"));
        OptionButton("Reset", section.transform, "RESET", -200f, mapping.ResetGamepadControls, tab);
    }

    static void VideoSection(GameObject section, GameObject tab, OptionsPrompt prompt, CanvasScaler scaler)
    {
        VideoSettings video = section.AddComponent<VideoSettings>();
        // Window mode has three options. Resolution has Native first and then eleven sizes, twelve
        // in all. The listeners ignore the new value and call VideoSettings, which is given the
        // controls below.
        Dropdown window = OptionDropdown("WindowMode", section.transform, 120f, tab, "Fullscreen", "Borderless window", "Windowed");
        window.onValueChanged.AddListener(v => video.SetWindowMode());
        string[] sizes = { "1024x768", "1280x1024", "1366x768", "1440x900", "1600x900", "1680x1050", "1920x1080", "2560x1080", "2560x1440", "3440x1440", "3840x2160" };
        Dropdown resolution = OptionDropdown("Resolution", section.transform, 60f, tab, new[] { "Native" }.Concat(sizes).ToArray());
        resolution.onValueChanged.AddListener(v => video.SetResolution());
        Slider uiScale = SliderRow("UIScale", section.transform, 0f, tab);
        uiScale.onValueChanged.AddListener(v => video.UpdateUIScale());
        Slider zoom = SliderRow("CameraZoom", section.transform, -60f, tab);
        zoom.onValueChanged.AddListener(v => video.UpdateCameraZoom());
        Set(video, "optionsPrompt", prompt);
        // UIScale and cameraZoom get the slider rows, the sliders' parents, while the sliders
        // themselves go into the two Slider fields.
        Set(video, "UIScale", uiScale.transform.parent);
        Set(video, "cameraZoom", zoom.transform.parent);
        Set(video, "windowDropdown", window);
        Set(video, "resolutionDropdown", resolution);
        Set(video, "screenCanvasScaler", scaler);
        Set(video, "camZoomSlider", zoom);
        Set(video, "UIScaleSlider", uiScale);
    }

    /// <summary>In a level, the video page's sliders also scale the character wheel's canvas and set the camera zoom each frame (VideoSliders).</summary>
    static void LevelVideoSliders(LevelUIMain ui)
    {
        // The Video section must already exist under Options/Frame; if the path is missing, video
        // is null and the next line throws.
        Transform video = ui.screenCanvas.transform.Find("Options/Frame/Video");
        VideoSliders sliders = video.gameObject.AddComponent<VideoSliders>();
        Set(sliders, "UIScale", video.Find("UIScale"));
        Set(sliders, "cameraZoom", video.Find("CameraZoom"));
        // The scaler given here is a new one on the character wheel, not the screen canvas's own.
        Set(sliders, "screenCanvasScaler", ui.charWheel.gameObject.AddComponent<CanvasScaler>());
    }

    /// <summary>A dropdown with its options' texts, as the scene lists them.</summary>
    static Dropdown OptionDropdown(string name, Transform parent, float y, GameObject tab, params string[] options)
    {
        Dropdown dropdown = TitleRect(name, parent, 0f, y).gameObject.AddComponent<Dropdown>();
        // Options are added to the Dropdown's own m_Options list, with each option's m_Text set by
        // field.
        List<Dropdown.OptionData> list = dropdown.Get<List<Dropdown.OptionData>>("m_Options");
        foreach (string text in options)
        {
            var option = new Dropdown.OptionData();
            Set(option, "m_Text", text);
            list.Add(option);
        }
        Set(dropdown.gameObject.AddComponent<OptionsOnHighlight>(), "selectOnBack", tab);
        OptionsDropdownGeneric generic = dropdown.gameObject.AddComponent<OptionsDropdownGeneric>();
        EventTrigger trigger = dropdown.gameObject.AddComponent<EventTrigger>();
        // A pointer click opens the dropdown, and Select and Deselect close it.
        Trigger(trigger, EventTriggerType.PointerClick, generic.OnDropdownOpen);
        Trigger(trigger, EventTriggerType.Select, generic.OnDropdownCloseCursor);
        Trigger(trigger, EventTriggerType.Deselect, generic.OnDropdownClose);
        return dropdown;
    }

    /// <summary>An EventTrigger entry calling the handler on the event, as the scene wires the dropdown's open and close.</summary>
    static void Trigger(EventTrigger trigger, EventTriggerType id, UnityAction handler)
    {
        var entry = new EventTrigger.Entry { eventID = id };
        // EventTrigger's callback passes event data; this wrapper drops it and calls the
        // parameterless handler.
        entry.callback.AddListener(e => handler());
        trigger.triggers.Add(entry);
    }

    /// <summary>The help book: a page for each bookmark after the first (the exit), opened by the pause menu's Help button.</summary>
    static void HelpBook(Transform screen, Transform pauseButtons)
    {
        HelpUI help = Make("HelpUI", screen).AddComponent<HelpUI>();
        GameObject book = TitleRect("Book", help.transform, 0f, 0f).gameObject;
        book.AddComponent<UICanvasScale>().screenRatioScale = true;
        Transform pages = TitleRect("Pages", book.transform, 0f, 0f);
        Transform bookmarks = TitleRect("Bookmarks", book.transform, 0f, 250f);
        // The Exit bookmark comes first, at x -300, and shows no page. The five named bookmarks
        // follow 100 apart from -200 to 200, each switching to its own page.
        TitleUIButton("Exit", bookmarks, "X", -300f, 0f, help.CloseHelpUI).gameObject.AddComponent<HelpUITabs>();
        string[] names = { "Basics", "Cardinal", "Azura", "Pistachio", "Banana" };
        Text vineStab = null;
        for (int i = 0; i < names.Length; i++)
        {
            GameObject page = TitleRect(names[i], pages, 0f, 0f).gameObject;
            TitleLabel("Text", page.transform, names[i].ToUpper(), 0f, 100f);
            // Only the Pistachio page gets a VineStab label, so vineStabText is that label, or
            // null if no page has that name.
            if (names[i] == "Pistachio") vineStab = TitleLabel("VineStab", page.transform, "", 0f, 0f);
            Button mark = TitleUIButton(names[i], bookmarks, names[i].ToUpper(), -200f + i * 100f, 0f, () => help.SwitchTab(page));
            Set(mark.gameObject.AddComponent<HelpUITabs>(), "tabToShowOnSelect", page);
        }
        // The book is hidden once built and is opened by the pause menu's Help button, so
        // pauseButtons must hold a child named Help that has a Button.
        book.SetActive(false);
        Button helpButton = pauseButtons.Find("Help").GetComponent<Button>();
        helpButton.onClick.AddListener(help.OpenHelpUI);
        Set(help, "main", book);
        Set(help, "pauseMenuOptionsButton", helpButton.gameObject);
        Set(help, "tabContainer", pages);
        Set(help, "bookmarkContainer", bookmarks);
        Set(help, "defaultCloseSprite", Placeholder("Close"));
        Set(help, "gamepadCloseSprite", Placeholder("CloseGamepad"));
        Set(help, "vineStabText", vineStab);
    }
}
