/*
 * A debug-only command console. Start maps command names to ConsoleCommands handlers. Typing
 * rebuilds a clickable, arrow-navigable list of matching names. Return splits the input into a
 * command and an argument, runs the handler, logs the line and pushes it onto a history that the
 * arrow keys walk. Update polls the keyboard every frame: arrows go to suggestion navigation or
 * history, Return goes to OnSubmitCommand, and H or Escape go to ToggleOpenState. Several steps
 * reselect the field through the SelectInputField coroutine, and its canSubmit flag blocks
 * submitting and history browsing until it finishes.
 */
using System;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DeveloperConsole : MonoBehaviour {

    /// <summary>
    /// Static, so the focus and open state can be read without a console reference.
    /// </summary>
    public static bool isFocused;
    public static bool isOpen;
    /// <summary>
    /// Static, so the log text outlives this component; Log appends to it and trims it to maxLines
    /// lines.
    /// </summary>
    static string consoleText = "Starting console...";
    /// <summary>
    /// Cleared while SelectInputField runs; Update ignores Return and GetPreviousInput does nothing
    /// until it is set again.
    /// </summary>
    private bool canSubmit = true;
    /// <summary>
    /// Turned off while browsing history so a recalled command does not pop up suggestions; the
    /// next other key press turns it back on.
    /// </summary>
    private bool showSuggestions = true;
    /// <summary>
    /// Caps both the visible log lines and the number of remembered commands.
    /// </summary>
    private const int maxLines = 21;
    private const int maxSuggestions = 7;
    private bool wasInputEnabled;
    [SerializeField]
    private GameObject window;
    [SerializeField]
    private InputField inputField;
    [SerializeField]
    private Text textField;
    [SerializeField]
    private RectTransform suggestionsContainer;
    [SerializeField]
    private RectTransform suggestionButtonTemplate;
    /// <summary>
    /// Index into previousCommands of the entry now shown, where 0 is the newest command and -1
    /// means the user is editing fresh text.
    /// </summary>
    private int prevIndex = -1;
    /// <summary>
    /// The unsent text saved when history browsing starts, restored when browsing moves back past
    /// the newest entry.
    /// </summary>
    private string storedText;
    private ConsoleCommands consoleCommands;
    List<string> previousCommands = new List<string>();
    public Dictionary<string, Action<String>> commands;
    /// <summary>
    /// Outside debug mode the console destroys itself before anything else is set up.
    /// </summary>
    private void Start() {
        if (!LoadPreloadScene.debugMode) {
            Destroy(gameObject);
            return;
        }
        consoleCommands = GetComponent<ConsoleCommands>();
        // Keys match case-insensitively, so typing "TIMESCALE 2" still finds the timeScale
        // handler.
        commands = new Dictionary<string, Action<string>>(StringComparer.OrdinalIgnoreCase) {
            {"lvl", consoleCommands.LoadLevel}, {"quit", consoleCommands.Quit}, {"timeScale", consoleCommands.SetTimeScale}, {"give", consoleCommands.Give},
            {"pauseEnemies", consoleCommands.PauseEnemies}, {"setEnemiesActive", consoleCommands.SetEnemiesActive },
            {"godMode", consoleCommands.GodMode}, {"showHUD", consoleCommands.ShowHUD}, {"showAppVersion", consoleCommands.ShowAppVersion}, {"setChar", consoleCommands.SetCharacter},
            {"hideCursor", consoleCommands.HideCursor}, {"help", consoleCommands.Help}
        };
        textField.text = consoleText;
        isOpen = window.activeSelf;
        // The template is only copied by Instantiate, so the template itself stays hidden.
        suggestionButtonTemplate.gameObject.SetActive(false);
        suggestionsContainer.gameObject.SetActive(false);
    }

    public void OnInputFieldFocused() {
        isFocused = true;
        EventSystem.current.SetSelectedGameObject(inputField.gameObject);
        if (PlayerInput.instance)
            PlayerInput.instance.DisableInput();
    }

    void OnInputFieldUnfocused() {
        isFocused = false;
        EventSystem.current.SetSelectedGameObject(null);
        if (PlayerInput.instance)
            PlayerInput.instance.EnableInput();
    }

    /// <summary>
    /// Splits at the first space: "timeScale 0.5" gives command "timeScale" and argument "0.5",
    /// while "quit" gives an empty argument. An unknown command finds no handler and nothing runs,
    /// but the line is still logged and stored in history.
    /// </summary>
    public void OnSubmitCommand() {

        if (inputField.text.Length > 0) {

            int spaceIndex = inputField.text.IndexOf(" ");

            string command = (spaceIndex == -1) ? inputField.text : inputField.text.Substring(0, spaceIndex);
            string arg = (spaceIndex == -1) ? "" : inputField.text.Substring(spaceIndex+1, inputField.text.Length-spaceIndex-1);

            Action<string> commandAction;
            commands.TryGetValue(command, out commandAction);

            commandAction?.Invoke(arg);

            Log(inputField.text);
            // Newest first; once the list holds 22 entries, the oldest, at index 21, is dropped.
            previousCommands.Insert(0, inputField.text);
            if (previousCommands.Count > maxLines)
                previousCommands.RemoveAt(maxLines);
            inputField.text = "";

            // Ends history browsing so the next Up starts again from the newest command.
            prevIndex = -1;
            Timing.RunCoroutine(SelectInputField());
        }
    }

    /// <summary>
    /// Lines are counted by splitting on newlines. With maxLines 21, appending a 22nd line gives
    /// numLines 22, so one line is cut from the front.
    /// </summary>
    public void Log(string text) {
        consoleText += "\n" + text;
        int numLines = consoleText.Split(new string[] { "\n" }, StringSplitOptions.None).Length;
        if (numLines > maxLines) {
            consoleText = consoleText.RemoveFirstLines(numLines - maxLines);
        }
        textField.text = consoleText;
    }

    public void ToggleOpenState() {
        if (PlayerInput.instance) {
            if (!window.activeSelf) {
                wasInputEnabled = PlayerInput.instance.inputDisabled;
            }
            else if (window.activeSelf && wasInputEnabled) {
                PlayerInput.instance.EnableInput();
            }
        }
        // Flipping the window also unfocuses the field when closing, which re-enables player
        // input, and focuses it when opening.
        prevIndex = -1;
        window.SetActive(!window.activeSelf);
        if (!window.activeSelf) {
            OnInputFieldUnfocused();
        }
        isOpen = window.activeSelf;
        if (isOpen)
            OnInputFieldFocused();
    }

    void ClearSuggestions() {
        foreach (Transform suggestion in suggestionsContainer) {
            Destroy(suggestion.gameObject);
        }
    }

    void DisableSuggestions() {
        suggestionsContainer.gameObject.SetActive(false);
        inputField.navigation = new Navigation {
            mode = Navigation.Mode.None
        };
    }

    /// <summary>
    /// Rebuilds the buttons from scratch on every change. The list holds at most seven command
    /// names that contain the typed text, compared in lower case. For example, "en" matches both
    /// pauseEnemies and setEnemiesActive.
    /// </summary>
    public void OnInputChanged() {
        if (inputField.text.Length == 0 || !showSuggestions) {
            DisableSuggestions();
            return;
        }
        suggestionsContainer.gameObject.SetActive(true);
        ClearSuggestions();

        // Build suggestions list
        int numSuggestions = 0;
        var validCommands = new List<string>();
        var validButtons = new List<Button>();
        string txt = inputField.text.ToLower();
        foreach (string c in commands.Keys) {
            if (c.ToLower().Contains(txt)) {
                validCommands.Add(c);
                numSuggestions++;
                if (numSuggestions == maxSuggestions)
                    break;
            }
        }

        // The container is one template height per match, so three matches with a 30-unit template
        // give 90.
        suggestionsContainer.sizeDelta = new Vector2(suggestionsContainer.sizeDelta.x, suggestionButtonTemplate.sizeDelta.y * numSuggestions);

        for (int i = 0; i < validCommands.Count; i++) {
            string commandName = validCommands[i];
            Button button = Instantiate(suggestionButtonTemplate, suggestionsContainer).GetComponent<Button>();
            button.gameObject.SetActive(true);
            button.GetComponent<Text>().text = validCommands[i];
            // commandName is a new local on each pass, so each listener fills in its own command
            // rather than the last one.
            button.onClick.AddListener(
                delegate {
                    FillInputField(commandName);
                });
            validButtons.Add(button);
        }

        // Links the buttons into a vertical chain for the arrow handling in Update. The input
        // field points down to the first button, each button points up to the one above and down
        // to the one below, and the last button has no down target.
        for (int i = 0; i < validButtons.Count; i++) {
            if (i == 0) {
                // Set first suggestion's up target to input field and set input field's down target to first suggestion
                var buttonNav = validButtons[i].navigation;
                buttonNav.selectOnUp = inputField;

                var inputNav = inputField.navigation;
                inputNav.selectOnDown = validButtons[i];
                inputField.navigation = inputNav;

                if (validButtons.Count > 1) // Having more than one suggestion, set first suggestion's down target to second suggestion
                    buttonNav.selectOnDown = validButtons[i+1];

                validButtons[i].navigation = buttonNav;
            }
            else {
                // Set previous suggestion's down target to this suggestion, and set this suggestions up target to previous suggestions.
                // Also if this isn't the last suggestion, set this suggestion's down target to next suggestion.
                var buttonNav = validButtons[i].navigation;
                buttonNav.selectOnUp = validButtons[i - 1];
                if (i != validButtons.Count - 1)
                    buttonNav.selectOnDown = validButtons[i + 1];
                validButtons[i].navigation = buttonNav;
            }
        }
    }

    /// <summary>
    /// Used by suggestion clicks: replaces the input with the chosen name, removes the list and
    /// hands focus back to the field.
    /// </summary>
    public void FillInputField(string text) {
        inputField.text = text;
        ClearSuggestions();
        suggestionsContainer.gameObject.SetActive(false);
        Timing.RunCoroutine(SelectInputField());
    }

    /// <summary>
    /// Deselects the field, waits a frame, reselects it, waits another frame and then calls
    /// MoveTextEnd. The selection colour is fully transparent meanwhile so no highlight shows, and
    /// canSubmit stays false until the end.
    /// </summary>
    IEnumerator<float> SelectInputField() {
        Color selectColor = inputField.selectionColor;
        inputField.selectionColor = new Color(0, 0, 0, 0);
        canSubmit = false;
        EventSystem.current.SetSelectedGameObject(null);

        yield return Timing.WaitForOneFrame;

        EventSystem.current.SetSelectedGameObject(inputField.gameObject);

        yield return Timing.WaitForOneFrame;

        inputField.MoveTextEnd(true);
        canSubmit = true;
        inputField.selectionColor = selectColor;
    }

    /// <summary>
    /// dir +1 (Up) moves to an older command and -1 (Down) to a newer one. With history [c, b, a]
    /// and prevIndex -1, Up saves the typed text and shows c, and Up again shows b. Down from c
    /// gives newIdx -1, which restores the saved text. Down while prevIndex is already -1 does
    /// nothing.
    /// </summary>
    void GetPreviousInput(int dir) {
        if (canSubmit) {
            int newIdx = prevIndex + dir;
            if (newIdx >= 0 && newIdx < previousCommands.Count && previousCommands.Count > 0) {
                if (prevIndex == -1)
                    storedText = inputField.text;

                prevIndex = newIdx;
                inputField.text = previousCommands[prevIndex];
                showSuggestions = false;
                DisableSuggestions();
                Timing.RunCoroutine(SelectInputField());
            }
            else if (newIdx < 0 && prevIndex != -1) {
                prevIndex = -1;
                inputField.text = (storedText != null && storedText.Length > 0) ? storedText : "";
                storedText = null;
                if (inputField.text.Length > 0)
                    Timing.RunCoroutine(SelectInputField());
            }
        }
    }

    private void Update() {
        // Arrows first follow the selected Selectable's navigation targets. Only when there is
        // none in that direction, and the input field is selected, do they browse history.
        // DisableSuggestions clears the field's navigation, so Down reaches history only while no
        // suggestions are shown.
        if (EventSystem.current.currentSelectedGameObject != null) {
            if (Input.GetKeyDown(KeyCode.DownArrow)) {
                var selectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                if (selectable && selectable.navigation.selectOnDown)
                    EventSystem.current.SetSelectedGameObject(selectable.navigation.selectOnDown.gameObject);
                else if (EventSystem.current.currentSelectedGameObject == inputField.gameObject)
                    GetPreviousInput(-1);
            }
            else if (Input.GetKeyDown(KeyCode.UpArrow)) {
                var selectable = EventSystem.current.currentSelectedGameObject.GetComponent<Selectable>();
                if (selectable && selectable.navigation.selectOnUp)
                    EventSystem.current.SetSelectedGameObject(selectable.navigation.selectOnUp.gameObject);
                else if (EventSystem.current.currentSelectedGameObject == inputField.gameObject)
                    GetPreviousInput(1);
            }
            else if (!showSuggestions && Input.anyKeyDown) {
                showSuggestions = true;
                OnInputChanged();
            }
            if (EventSystem.current.currentSelectedGameObject == inputField.gameObject && Input.GetKeyDown(KeyCode.Return) && canSubmit) {
                OnSubmitCommand();
            }
        }

        // Requiring nothing to be selected keeps a typed "h" from toggling the console.
        if (Input.GetKeyDown(KeyCode.H) && EventSystem.current.currentSelectedGameObject == null) {
            ToggleOpenState();
        }
        // Escape key closes console
        if (Input.GetKeyDown(KeyCode.Escape) && isOpen) {
            ToggleOpenState();
        }

        // Applied every frame while open, so player input stays off even if something else enables
        // it.
        if (isOpen && PlayerInput.instance) {
            PlayerInput.instance.DisableInput();
        }
    }
}
