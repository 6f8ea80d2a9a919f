// The level's developer tools, as the level scene holds them: the developer console with its
// commands under LevelUI, the debug overlay, the version label and the player's free-fly tool.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void DebugTools(LevelUIMain ui, Player player)
    {
        GameObject developer = Make("DeveloperUI", ui.transform);
        developer.AddComponent<RectTransform>();
        developer.AddComponent<Canvas>();

        // The console: its window with the log and the field, and the suggestion list.
        GameObject window = TitleRect("Window", developer.transform, 0f, 0f).gameObject;
        Text log = TitleLabel("Log", window.transform, "", 0f, 100f);
        InputField field = TitleRect("InputField", window.transform, 0f, -200f).gameObject.AddComponent<InputField>();
        RectTransform suggestions = TitleRect("Suggestions", window.transform, 0f, -230f);
        Text template = TitleLabel("Suggestion", window.transform, "", 0f, -230f);
        template.gameObject.AddComponent<Button>();
        template.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 30f);
        window.SetActive(false);
        DeveloperConsole console = developer.AddComponent<DeveloperConsole>();
        field.onValueChanged.AddListener(text => console.OnInputChanged());
        Set(console, "window", window);
        Set(console, "inputField", field);
        Set(console, "textField", log);
        Set(console, "suggestionsContainer", suggestions);
        Set(console, "suggestionButtonTemplate", template.GetComponent<RectTransform>());

        // The version label on the screen canvas, and the fairy the give command hands out.
        Text version = TitleLabel("Version", ui.screenCanvas.transform, "", -350f, 280f);
        SetVersionNumber label = version.gameObject.AddComponent<SetVersionNumber>();
        Set(label, "textLabel", version);
        Set(label, "writeBeforeVersionNumber", "v");
        Set(label, "isPlayerGUI", true);
        ConsoleCommands commands = developer.AddComponent<ConsoleCommands>();
        Set(commands, "versionText", version.gameObject);
        GameObject fairy = FairyPrefab();
        Set(commands, "fairy", fairy);

        // The overlay F1 shows: its figures and backdrop.
        DebugUI overlay = TitleRect("DebugUI", ui.screenCanvas.transform, 0f, 0f).gameObject.AddComponent<DebugUI>();
        Transform main = TitleRect("Main", overlay.transform, 0f, 0f);
        foreach (string figure in new[] { "fpsText", "slopeAngleText", "collisionTextL", "collisionTextR", "descendingSlope", "climbingSlope", "timeScale" })
        {
            Set(overlay, figure, TitleLabel(figure, main, "", 0f, 0f));
        }
        Set(overlay, "debugUIMain", main.gameObject);
        Set(overlay, "debugUIBG", TitleRect("Background", overlay.transform, 0f, 0f).gameObject);

        Set(player.gameObject.AddComponent<DebugPlayerTools>(), "fairy", fairy);
    }

    /// <summary>The fairy prefab: kept under an inactive holder so that only its copies are live.</summary>
    static GameObject FairyPrefab()
    {
        GameObject holder = Make("Prefabs", null);
        holder.SetActive(false);
        GameObject fairy = Make("Fairy", holder.transform);
        fairy.AddComponent<SpriteRenderer>().sprite = Placeholder("Fairy");
        fairy.AddComponent<Animator>();
        Parts(fairy.AddComponent<Fairy>(), fairy.transform);
        return fairy;
    }
}
