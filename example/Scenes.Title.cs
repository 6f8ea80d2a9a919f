// The scene builder of "NewTitle": the title screen, its menu and the save slots.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the title scene in one pass: the shared level setup, the 3D backdrop, the pause and
    /// options UI, then one canvas holding the intro card, the menu, the credits, the save slots
    /// and the prompt. The four controller components all sit on the canvas object, and each
    /// receives its objects through Set under field names written as strings. Renaming a field on
    /// TitleCard, TitleButtons, FileSelect, SaveFile or TitlePrompt therefore needs the matching
    /// string changed here too.
    /// </summary>
    static void NewTitle()
    {
        Level();
        // TitleWorld runs before the canvas is made because its bird Animator goes into the card's
        // birds array further down.
        Animator bird = TitleWorld();
        // The LevelUIMain it returns is not kept here; the objects it builds stay in the scene
        // under "LevelUI".
        PauseAndOptions();

        GameObject canvas = Make("Canvas", null);
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<CanvasScaler>();
        TitleCard card = canvas.AddComponent<TitleCard>();
        TitleButtons buttons = canvas.AddComponent<TitleButtons>();
        FileSelect fileSelect = canvas.AddComponent<FileSelect>();
        TitlePrompt prompt = canvas.AddComponent<TitlePrompt>();

        // The intro: the star flies in, flashes and leaves the logo and "press any button".
        GameObject titleCard = TitleRect("TitleCard", canvas.transform, 0f, 0f).gameObject;
        // The star and the logo sit at the same point, 120 units above the card's centre; the star
        // starts inactive.
        RectTransform star = TitleRect("Star", titleCard.transform, 0f, 120f);
        star.gameObject.AddComponent<Image>().sprite = Placeholder("Star");
        star.gameObject.SetActive(false);
        RectTransform logo = TitleRect("TitleText", titleCard.transform, 0f, 120f);
        logo.gameObject.AddComponent<Image>().sprite = Placeholder("TitleText");
        logo.gameObject.AddComponent<TitleTextEffect>();
        RectTransform reflection = TitleRect("TitleReflection", titleCard.transform, 0f, 20f);
        reflection.gameObject.AddComponent<Image>().sprite = Placeholder("TitleReflection");
        Text pressAnyButton = TitleLabel("PressAnyButton", titleCard.transform, "PRESS ANY BUTTON", 0f, -150f);
        RectTransform socialMedia = TitleRect("SocialMedia", titleCard.transform, 300f, -250f);
        socialMedia.gameObject.AddComponent<Image>().sprite = Placeholder("SocialMedia");
        Text version = TitleLabel("Version", canvas.transform, "v0.3", -350f, -280f);
        Text copyright = TitleLabel("Copyright", canvas.transform, "(c) Lantatec Games", 0f, -280f);
        // The white screen is centred on the canvas and is handed to the card as an Image rather
        // than as a GameObject.
        Image whiteScreen = TitleRect("WhiteScreen", canvas.transform, 0f, 0f).gameObject.AddComponent<Image>();
        Set(card, "star", star);
        Set(card, "titleText", logo);
        Set(card, "titleReflection", reflection.gameObject);
        Set(card, "startText", pressAnyButton.gameObject);
        Set(card, "socialMedia", socialMedia.gameObject);
        Set(card, "version", version.gameObject);
        Set(card, "copyright", copyright.gameObject);
        Set(card, "whiteScreen", whiteScreen);
        // Shader.Find looks the "Star" shader up by name, and the card gets a new Material of its
        // own built from it.
        Set(card, "starMaterial", new Material(Shader.Find("Star")));
        // The array holds the single bird Animator that TitleWorld returned.
        Set(card, "birds", new[] { bird });

        // The main menu and the credits panel.
        GameObject menu = TitleRect("Menu", canvas.transform, 0f, -100f).gameObject;
        // Menu items step down 60 units each from the menu's origin, which is 100 below centre:
        // PLAY at 0, OPTIONS at -60, CREDITS at -120 and QUIT at -180.
        Button play = TitleUIButton("Play", menu.transform, "PLAY", 0f, 0f, buttons.ClickPlay);
        TitleUIButton("Options", menu.transform, "OPTIONS", 0f, -60f, buttons.OpenOptions);
        TitleUIButton("Credits", menu.transform, "CREDITS", 0f, -120f, buttons.OpenCredits);
        TitleUIButton("Quit", menu.transform, "QUIT", 0f, -180f, buttons.Quit);
        // The credits panel is a sibling of the menu on the canvas and starts hidden; its BACK
        // button calls CloseCredits.
        GameObject credits = TitleRect("CreditsScreen", canvas.transform, 0f, 0f).gameObject;
        TitleLabel("Text", credits.transform, "CREDITS", 0f, 200f);
        TitleUIButton("Back", credits.transform, "BACK", 0f, -250f, buttons.CloseCredits);
        credits.SetActive(false);
        Set(buttons, "menuScreen", menu);
        Set(buttons, "pressAnyButton", pressAnyButton.gameObject);
        Set(buttons, "creditsScreen", credits);
        Set(buttons, "titleCard", titleCard);
        // The play button is passed as a GameObject, separately from its onClick wiring to
        // ClickPlay above.
        Set(buttons, "playButton", play.gameObject);
        Set(buttons, "version", version.gameObject);
        Set(buttons, "copyright", copyright.gameObject);

        // The save slots, numbered 1 to 3, with empty labels until a save file fills them.
        GameObject main = TitleRect("FileSelect", canvas.transform, 0f, 0f).gameObject;
        TitleLabel("Text", main.transform, "SELECT A FILE", 0f, 220f);
        Transform files = TitleRect("Files", canvas.transform, 0f, 0f);
        // One tilt in degrees per slot, indexed by n - 1.
        float[] tilt = { 3f, -2f, 2f };
        for (int n = 1; n <= 3; n++)
        {
            // Slots are spread 300 units apart around the centre: n = 1 gives x = -300, n = 2
            // gives 0, and n = 3 gives 300. Slot 1 is then turned 3 degrees about z, slot 2 by -2
            // and slot 3 by 2.
            RectTransform slot = TitleRect("File" + n, files, (n - 2) * 300f, 0f);
            slot.localRotation = Quaternion.Euler(0f, 0f, tilt[n - 1]);
            Image image = slot.gameObject.AddComponent<Image>();
            image.sprite = Placeholder("Cloud");
            SaveFile save = slot.gameObject.AddComponent<SaveFile>();
            // A click on the cloud calls that slot's own SaveFile.ClickFile, so each button is
            // bound to one slot.
            slot.gameObject.AddComponent<Button>().onClick.AddListener(save.ClickFile);
            slot.gameObject.AddComponent<TitleMouseEvents>();
            // fileNum carries the 1-based loop number, matching the "File" + n object name.
            Set(save, "fileNum", n);
            Set(save, "fileSelect", fileSelect);
            // The four labels stack downward on the slot at y = 60, 10, -30 and -70, and each gets
            // the slot's image for its FileText.
            Set(save, "fileTitle", SlotLabel("FileTitle", slot, image, "EMPTY", 60f));
            Set(save, "gemText", SlotLabel("Gems", slot, image, "-", 10f));
            Set(save, "challengeCoinText", SlotLabel("ChallengeCoins", slot, image, "-", -30f));
            Set(save, "playTimeText", SlotLabel("PlayTime", slot, image, "-", -70f));
        }
        GameObject fileButtons = TitleRect("FileButtons", canvas.transform, 0f, -250f).gameObject;
        // ERASE FILE and BACK sit 150 units left and right on a row 250 below centre; ERASE goes
        // to FileSelect and BACK goes to TitleButtons.
        Button erase = TitleUIButton("Erase", fileButtons.transform, "ERASE FILE", -150f, 0f, fileSelect.ClickEraseButton);
        Button back = TitleUIButton("Back", fileButtons.transform, "BACK", 150f, 0f, buttons.BackFromFileSelect);
        Set(fileSelect, "cloudContainer", files);
        Set(fileSelect, "mainContainer", main);
        Set(fileSelect, "buttonContainer", fileButtons);
        Set(fileSelect, "backButton", back);
        Set(fileSelect, "eraseButton", erase);

        // The prompt over the slots: a message with yes/no or OK.
        GameObject box = TitleRect("Prompt", canvas.transform, 0f, 0f).gameObject;
        // The message starts as an empty string.
        Text message = TitleLabel("Text", box.transform, "", 0f, 50f);
        GameObject yesNo = TitleRect("YesNo", box.transform, 0f, -60f).gameObject;
        TitleUIButton("Yes", yesNo.transform, "YES", -100f, 0f, prompt.ClickYes);
        TitleUIButton("No", yesNo.transform, "NO", 100f, 0f, prompt.ClickNo);
        Button ok = TitleUIButton("OK", box.transform, "OK", 0f, -60f, prompt.ClickOK);
        yesNo.SetActive(false);
        ok.gameObject.SetActive(false);
        box.SetActive(false);
        Set(prompt, "prompt", box);
        Set(prompt, "okButton", ok.gameObject);
        Set(prompt, "yesNoButtons", yesNo);
        Set(prompt, "displayText", message);
    }

    /// <summary>The 3D set the title camera turns around: islands, water, a boat and birds; gives the bird's Animator.</summary>
    static Animator TitleWorld()
    {
        // The camera pivot is a root object carrying TitleCamera and TitleCameraController; the
        // main camera hangs off it at 2 units up and 10 back.
        GameObject pivot = Make("TitleCamera", null);
        TitleCamera titleCamera = pivot.AddComponent<TitleCamera>();
        TitleCameraController controller = pivot.AddComponent<TitleCameraController>();
        GameObject mainCamera = Make("Main Camera", pivot.transform);
        // The "MainCamera" tag is what Camera.main looks up.
        mainCamera.tag = "MainCamera";
        mainCamera.transform.localPosition = new Vector3(0f, 2f, -10f);
        mainCamera.AddComponent<Camera>();
        mainCamera.AddComponent<AudioListener>();
        // The free camera is nested under the debug object, which is made inactive, so that Camera
        // stays off while debugCamera is inactive; the controller is handed debugCamera.
        GameObject debugCamera = Make("DebugCamera", mainCamera.transform);
        GameObject freeCamera = Make("FreeCamera", debugCamera.transform);
        freeCamera.AddComponent<Camera>();
        freeCamera.AddComponent<TitleFreeCamera>();
        debugCamera.SetActive(false);
        Set(controller, "debugCamera", debugCamera);

        Animator clouds = Make("Clouds", null).AddComponent<Animator>();
        Transform islands = Make("Islands", null).transform;
        // Two islands: i = 0 becomes "Island1" at x = -20, and i = 1 becomes "Island2" at x = 20.
        // Both are 30 units ahead, on the "Ground" layer, with a 10 by 1 by 10 box collider.
        for (int i = 0; i < 2; i++)
        {
            GameObject island = Sprite("Island" + (i + 1), islands, new Vector3(i == 0 ? -20f : 20f, 0f, 30f)).gameObject;
            island.layer = LayerMask.NameToLayer("Ground");
            island.AddComponent<BoxCollider>().size = new Vector3(10f, 1f, 10f);
        }
        // GetChild(0) is Island1, so the palm stands 3 units above the left island; this needs the
        // loop above to have run first.
        GameObject palm = Sprite("Palm", islands.GetChild(0), new Vector3(0f, 3f, 0f)).gameObject;
        palm.AddComponent<BoxCollider>().size = new Vector3(1f, 2f, 1f);
        palm.AddComponent<Billboard>();
        Set(titleCamera, "cloudAnim", clouds);
        Set(titleCamera, "islands", islands);

        SpriteRenderer boat = Sprite("Boat", null, new Vector3(0f, -1f, 15f));
        // Eight sprites named "Boat0" to "Boat7" go to the boat's DirectionalSprite in index
        // order.
        Sprite[] sides = new Sprite[8];
        for (int i = 0; i < sides.Length; i++)
        {
            sides[i] = Placeholder("Boat" + i);
        }
        Set(boat.gameObject.AddComponent<DirectionalSprite>(), "sprites", sides);

        GameObject water = Make("Water", null);
        TitleBGWater waterRow = water.AddComponent<TitleBGWater>();
        Transform tiles = Make("Tiles", water.transform).transform;
        // The water tile is built inactive under Water, not under Tiles. TitleBGWater gets it as
        // BGWater and gets the empty Tiles object as waterContainer.
        GameObject tile = Sprite("WaterTile", water.transform, new Vector3(0f, -2f, 20f)).gameObject;
        tile.SetActive(false);
        Set(waterRow, "waterContainer", tiles);
        Set(waterRow, "BGWater", tile);

        GameObject birds = Make("BirdPivot", null);
        birds.AddComponent<TitleBird>();
        // The bird sits 5 right and 3 up from a root pivot that carries TitleBird; only its
        // Animator is returned.
        return Sprite("Bird", birds.transform, new Vector3(5f, 3f, 0f)).gameObject.AddComponent<Animator>();
    }

    /// <summary>
    /// The pause menu and the options frame as the title holds them (LevelUIMain outside a level):
    /// the objects PauseMenu.OpenOptions reads; the options menu and the help book are in Scenes.Options.cs.
    /// </summary>
    static LevelUIMain PauseAndOptions()
    {
        GameObject levelUI = Make("LevelUI", null);
        LevelUIMain ui = levelUI.AddComponent<LevelUIMain>();
        // isLevel is cleared because the title builds this UI outside a level.
        ui.isLevel = false;
        GameObject screen = Make("Main", levelUI.transform);
        screen.AddComponent<RectTransform>();
        screen.AddComponent<Canvas>();
        ui.screenCanvas = screen;
        ui.worldCanvas = Make("WorldCanvas", levelUI.transform);
        // The character wheel is an empty rect at the LevelUI root, outside the screen canvas.
        ui.charWheel = TitleRect("CharWheel", levelUI.transform, 0f, 0f);

        PauseMenu pause = screen.AddComponent<PauseMenu>();
        GameObject pauseMenu = TitleRect("PauseMenu", screen.transform, 0f, 0f).gameObject;
        RectTransform container = TitleRect("PauseContainer", pauseMenu.transform, 0f, 150f);
        // The Small and Normal containers both sit at the pause container's origin, which is 150
        // above centre.
        GameObject small = TitleRect("Small", container, 0f, 0f).gameObject;
        GameObject normal = TitleRect("Normal", container, 0f, 0f).gameObject;
        Transform characters = TitleRect("Characters", pauseMenu.transform, -300f, 0f);
        // Four empty rects, one per named character, all at the origin of Characters, 300 left of
        // centre.
        foreach (string name in new[] { "Cardinal", "Azura", "Pistachio", "Banana" }) TitleRect(name, characters, 0f, 0f);
        RectTransform pauseButtons = TitleRect("Buttons", pauseMenu.transform, 0f, 0f);
        // Buttons step down 60 units from RESUME at 0 to QUIT TO TITLE at -240, with HELP beside
        // OPTIONS at x = 150.
        Button resume = TitleUIButton("Resume", pauseButtons, "RESUME", 0f, 0f, pause.Resume);
        Button options = TitleUIButton("Options", pauseButtons, "OPTIONS", 0f, -60f, pause.OpenOptions);
        // HELP gets no handler here; the buttons container is passed to HelpBook below.
        TitleUIButton("Help", pauseButtons, "HELP", 150f, -60f, null);
        TitleUIButton("RestartLevel", pauseButtons, "RESTART LEVEL", 0f, -120f, pause.RestartLevel);
        TitleUIButton("ReturnToMap", pauseButtons, "RETURN TO MAP", 0f, -180f, pause.ExitToWorldMap);
        TitleUIButton("QuitToTitle", pauseButtons, "QUIT TO TITLE", 0f, -240f, pause.ExitToTitle);
        // The pause menu and the backdrop are both built hidden.
        pauseMenu.SetActive(false);
        GameObject backdrop = TitleRect("Backdrop", screen.transform, 0f, 0f).gameObject;
        backdrop.SetActive(false);
        Set(pause, "pauseMenu", pauseMenu);
        Set(pause, "resumeButton", resume.gameObject);
        Set(pause, "backdrop", backdrop);
        Set(pause, "characters", characters);
        Set(pause, "smallContainer", small);
        Set(pause, "normalContainer", normal);
        Set(pause, "pauseContainer", container);
        Set(pause, "buttons", pauseButtons);

        // The options frame lives on its own nested Canvas with a CanvasScaler, and that scaler is
        // passed to UIScalers together with the LevelUIMain.
        GameObject optionsCanvas = TitleRect("Options", screen.transform, 0f, 0f).gameObject;
        optionsCanvas.AddComponent<Canvas>();
        optionsCanvas.AddComponent<CanvasScaler>();
        OptionsMain optionsMain = optionsCanvas.AddComponent<OptionsMain>();
        GameObject frame = TitleRect("Frame", optionsCanvas.transform, 0f, 0f).gameObject;
        // OptionsMenu fills the frame while it is still active; the frame is hidden only
        // afterwards.
        OptionsMenu(optionsMain, frame);
        frame.SetActive(false);
        Set(pause, "options", optionsMain);
        Set(optionsMain, "optionsFrame", frame);
        // The pause menu's OPTIONS button is handed to OptionsMain as a GameObject.
        Set(optionsMain, "pauseMenuOptionsButton", options.gameObject);
        HelpBook(screen.transform, pauseButtons);
        UIScalers(ui, optionsCanvas.GetComponent<CanvasScaler>());
        return ui;
    }

    /// <summary>
    /// Makes a named object under parent, gives it a RectTransform and sets its anchoredPosition to
    /// (x, y).
    /// </summary>
    static RectTransform TitleRect(string name, Transform parent, float x, float y)
    {
        RectTransform rect = Make(name, parent).AddComponent<RectTransform>();
        rect.anchoredPosition = new Vector2(x, y);
        return rect;
    }

    /// <summary>
    /// A TitleRect at (x, y) that carries a Text set to the given string.
    /// </summary>
    static Text TitleLabel(string name, Transform parent, string text, float x, float y)
    {
        Text label = TitleRect(name, parent, x, y).gameObject.AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>A button with an image and a label, its onClick wired to the handler (none: left for its owner).</summary>
    static Button TitleUIButton(string name, Transform parent, string label, float x, float y, UnityAction onClick)
    {
        RectTransform rect = TitleRect(name, parent, x, y);
        rect.gameObject.AddComponent<Image>().sprite = Placeholder("Button");
        // The label is a child named "Text", centred on the button.
        TitleLabel("Text", rect, label, 0f, 0f);
        Button button = rect.gameObject.AddComponent<Button>();
        // A null handler adds no listener, which the HELP button relies on.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A slot's label, fading with the slot's image (FileText).</summary>
    static Text SlotLabel(string name, Transform slot, Image image, string text, float y)
    {
        // The label is centred horizontally on the slot at height y.
        Text label = TitleLabel(name, slot, text, 0f, y);
        Set(label.gameObject.AddComponent<FileText>(), "image", image);
        return label;
    }
}
