// The scene builders of "Credits" and of "Title", the scene that holds the legacy title screen.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>"Credits": the link buttons and the exit button, each grows under the pointer.</summary>
    static void Credits()
    {
        // The canvas root has no parent. Every button below hangs directly on it, and the
        // CreditsButton added to it supplies the handlers that each link is wired to.
        Transform canvas = CreditsCanvas();
        CreditsButton credits = canvas.gameObject.AddComponent<CreditsButton>();
        // The four links share y -200 and sit 200 apart, from x -300 to 300. Exit is centred 100
        // lower, at y -300.
        CreditsLink("YouTube", canvas, new Vector2(-300f, -200f), credits.YouTubeButton);
        CreditsLink("Twitter", canvas, new Vector2(-100f, -200f), credits.TwitterButton);
        CreditsLink("Discord", canvas, new Vector2(100f, -200f), credits.DiscordButton);
        CreditsLink("Kickstarter", canvas, new Vector2(300f, -200f), credits.Kickstarter);
        CreditsLink("Exit", canvas, new Vector2(0f, -300f), credits.ExitGame);
        Level();
    }

    /// <summary>"Title": the legacy title screen with its menu, level select, control scheme and credits frames.</summary>
    static void LegacyTitle()
    {
        Transform canvas = CreditsCanvas();
        // TitleScreen sits on the canvas root and its methods are the click handlers. The Set
        // calls below give it each frame and button under a member name.
        TitleScreen title = canvas.gameObject.AddComponent<TitleScreen>();

        GameObject logo = CreditsPart("Logo", canvas, new Vector2(0f, 150f));
        logo.AddComponent<Image>().sprite = Placeholder("Logo");
        Set(title, "titleAnim", logo.AddComponent<Animator>());

        Transform menu = CreditsPart("ButtonFrame", canvas, Vector2.zero).transform;
        Button play = CreditsTextButton("Play", menu, new Vector2(0f, -40f), title.PlayGame);
        Button showCredits = CreditsTextButton("Credits", menu, new Vector2(0f, -100f), title.ShowCredits);
        Button exit = CreditsTextButton("Exit", menu, new Vector2(0f, -160f), title.ExitGame);
        Set(title, "buttonFrame", menu.gameObject);
        // The array lists the menu buttons bottom-up, Exit first and Play last. That is the
        // reverse of their top-to-bottom places at y -40, -100 and -160.
        Set(title, "buttons", new[] { exit.gameObject, showCredits.gameObject, play.gameObject });

        Transform levels = CreditsPart("LevelSelectFrame", canvas, Vector2.zero).transform;
        // Only build entries whose name starts with a digit get a level button. Each entry must be
        // non-empty, because its first character is read.
        for (int index = 0; index < Build.Length; index++)
        {
            if (!char.IsDigit(Build[index][0])) continue;
            // The index is copied so that each click lambda captures its own value. The for loop's
            // variable is a single variable shared by every iteration.
            int level = index;
            // A button's x is -400 + 100 × (index − 6), so index 6 sits at -400 and index 8 at
            // -200.
            Button button = CreditsTextButton(Build[level], levels, new Vector2(-400f + 100f * (level - 6), -100f), () => title.LoadLevelOnButtonClick(level));
            if (level == 6) Set(title, "level1Button", button.gameObject);
        }
        Set(title, "levelSelectFrame", levels.gameObject);

        Transform controls = CreditsPart("ControlSchemeFrame", canvas, Vector2.zero).transform;
        // Only the ArrowKeys button is handed over. The WASD button is reached only through its
        // click handler.
        Set(title, "arrowKeyButton", CreditsTextButton("ArrowKeys", controls, new Vector2(-100f, -100f), title.SetControlsToArrowKeys).gameObject);
        CreditsTextButton("WASD", controls, new Vector2(100f, -100f), title.SetControlsToWASD);
        Set(title, "controlSchemeFrame", controls.gameObject);

        Transform creditsFrame = CreditsPart("CreditsFrame", canvas, Vector2.zero).transform;
        Set(title, "closeCreditsButton", CreditsTextButton("Close", creditsFrame, new Vector2(0f, -300f), title.CloseCredits).gameObject);
        Set(title, "creditsFrame", creditsFrame.gameObject);

        // The wind prefab: an asset, kept under an inactive holder so that only its copies are live.
        GameObject prefabs = Make("Prefabs", null);
        Set(title, "wind", new[] { Sprite("Wind", prefabs.transform, Vector3.zero).gameObject });

        // The level select, control scheme and credits frames and the prefab holder are hidden
        // only after everything under them is built and handed over. The scene therefore starts
        // with only the logo and the menu frame showing.
        foreach (Transform hidden in new[] { levels, controls, creditsFrame, prefabs.transform })
        {
            hidden.gameObject.SetActive(false);
        }
        Level();
    }

    static Transform CreditsCanvas()
    {
        GameObject canvas = Make("Canvas", null);
        canvas.AddComponent<RectTransform>();
        canvas.AddComponent<Canvas>();
        return canvas.transform;
    }

    static GameObject CreditsPart(string name, Transform parent, Vector2 position)
    {
        GameObject part = Make(name, parent);
        part.AddComponent<RectTransform>();
        // The Vector2 becomes a local position with z 0, relative to the parent.
        part.transform.localPosition = position;
        return part;
    }

    /// <summary>A button whose label is its graphic, its click wired to the handler.</summary>
    static Button CreditsTextButton(string name, Transform parent, Vector2 position, UnityEngine.Events.UnityAction onClick)
    {
        GameObject part = CreditsPart(name, parent, position);
        // The label shows the same text as the object's name.
        part.AddComponent<Text>().text = name;
        Button button = part.AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>A credits button: a labelled button that grows under the pointer.</summary>
    static Button CreditsLink(string name, Transform parent, Vector2 position, UnityEngine.Events.UnityAction onClick)
    {
        Button button = CreditsTextButton(name, parent, position, onClick);
        button.gameObject.AddComponent<CreditsButtonEffect>();
        return button;
    }
}
