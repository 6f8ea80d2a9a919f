/*
 * Rebinds keyboard controls from a list of UI rows, each tied to a ControlType. Start caches each
 * row's button, rect and label, copies the current bindings from
 * PlayerInput.instance.keyboardControls and sizes the labels. Clicking a row claims the shared
 * ControlMapping.occupied flag and locks every button. One frame later it sets isMapping, and
 * Update then captures the first non-mouse key. That key is refused, swapped with a clashing row
 * after a prompt, or stored directly. Each outcome ends in OnBindComplete, which a frame later
 * releases the flag, clears the per-bind state and re-enables the buttons.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class KeyboardControlMapping : MonoBehaviour
{
    /// <summary>
    /// Member order matters: KeyboardRequestOptionChange casts a button's int argument to this
    /// enum, so reordering members changes which control each button index opens.
    /// </summary>
    private enum ControlType
    {
        Jump, Attack, Interact, Sprint, ActivateSwap,
        Up, Left, Down, Right,
        SwapToCardinal, SwapToAzura, SwapToPistachio, SwapToBanana
    }

    [SerializeField] private RectTransform keyboardPageContainer;
    [SerializeField] private KeyboardControlUI[] keyboardButtons;
    [SerializeField] private Button resetButton;

    /// <summary>
    /// Binding the row had before this bind started; ResetKeys writes it back into the label that
    /// CursorBlink overwrote.
    /// </summary>
    private KeyCode storedKey;
    /// <summary>
    /// True only while Update should capture a key. It is set one frame after a request and cleared
    /// as soon as a key is taken.
    /// </summary>
    private bool isMapping;
    private OptionsPrompt optionsPrompt;

    /// <summary>
    /// currentlyMapping is the row being rebound; toSwap is another row that already holds the
    /// pressed key. OnBindComplete clears both.
    /// </summary>
    private KeyboardControlUI currentlyMapping, toSwap;

    private void Start()
    {
        optionsPrompt = GetComponentInParent<OptionsPrompt>();

        for (int i = 0; i < keyboardButtons.Length; i++)
        {
            // Each container needs a child named "Button" whose first child carries the Text
            // label, or these lookups fail.
            keyboardButtons[i].buttonRect = keyboardButtons[i].container.Find("Button").GetComponent<RectTransform>();
            keyboardButtons[i].button = keyboardButtons[i].buttonRect.GetComponent<Button>();
            keyboardButtons[i].text = keyboardButtons[i].buttonRect.GetChild(0).GetComponent<Text>();
        }

        // Must run before SetButtonTexts, which reads the keyCode filled in here.
        SetupKeyboardButtonData();
        SetButtonTexts();
    }

    private void Update()
    {
        // No key is captured while a gamepad is in use, even if isMapping is set.
        if (InputControl.instance.UsingGamepad)
        {
            return;
        }
        if (isMapping)
        {
            if (Input.anyKeyDown)
            {
                // Walks every KeyCode value in enum order and takes the first one held whose name
                // has no "Mouse" in it, so a mouse button can never become a binding.
                foreach (KeyCode key in System.Enum.GetValues(typeof(KeyCode)))
                {
                    if (Input.GetKey(key))
                    {
                        if (!key.ToString().Contains("Mouse"))
                        {
                            RequestUpdateKeyboardBind(key);
                            break;
                        }
                    }
                }
            }
        }
    }
  
    /// <summary>
    /// Runs at Start and after a reset, so the rows mirror PlayerInput.instance.keyboardControls;
    /// it only reads and changes no binding.
    /// </summary>
    private void SetupKeyboardButtonData()
    {
        for (int i = 0; i < keyboardButtons.Length; i++)
        {
            KeyboardControlUI keyboardButton = keyboardButtons[i];
            switch (keyboardButtons[i].controlType)
            {
                case ControlType.Jump:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.jump;
                    break;
                case ControlType.Attack:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.kick;
                    break;
                case ControlType.Interact:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.interact;
                    break;
                case ControlType.Sprint:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.sprint;
                    break;
                case ControlType.ActivateSwap:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.activateSwap;
                    break;
                case ControlType.Up:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.up;
                    break;
                case ControlType.Left:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.left;
                    break;
                case ControlType.Down:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.down;
                    break;
                case ControlType.Right:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.right;
                    break;
                case ControlType.SwapToCardinal:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.swapToCardinal;
                    break;
                case ControlType.SwapToAzura:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.swapToAzura;
                    break;
                case ControlType.SwapToPistachio:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.swapToPistachio;
                    break;
                case ControlType.SwapToBanana:
                    keyboardButton.keyCode = PlayerInput.instance.keyboardControls.swapToBanana;
                    break;
            }
        }
    }

    private void SetButtonTexts()
    {
        for (int i = 0; i < keyboardButtons.Length; i++)
        {
            KeyboardControlUI keyboardButton = keyboardButtons[i];
            KeyCode key = keyboardButton.keyCode;
            string keyAsString = key.ToString();
            // Label width grows with the key name. A one-character name keeps 24; longer names get
            // 23 plus 6.5 per character, so "Space" (5 characters) gives 23 + 32.5 = 55.5.
            float newXSize = 24;
            if (keyAsString.Length > 1)
            {
                newXSize = 23 + (keyAsString.Length * 6.5f);
            }
            keyboardButton.buttonRect.sizeDelta = new Vector2(newXSize, keyboardButton.buttonRect.sizeDelta.y);
            keyboardButton.text.text = keyboardButtons[i].keyCode.ToString();
        }
    }

    /// <summary>
    /// Keys refused for every control, whatever its type.
    /// </summary>
    private static readonly List<KeyCode> restrictedKeys = new List<KeyCode>()
    {
        KeyCode.Escape,
        KeyCode.F1, KeyCode.F2, KeyCode.F3, KeyCode.F4, KeyCode.F5, KeyCode.F6,
        KeyCode.F7, KeyCode.F8, KeyCode.F9, KeyCode.F10, KeyCode.F11, KeyCode.F12,
        KeyCode.LeftWindows, KeyCode.RightWindows, KeyCode.LeftCommand, KeyCode.RightCommand
    };

    /// <summary>
    /// The int must match a ControlType ordinal that some row in keyboardButtons uses, since the
    /// row found here is used immediately.
    /// </summary>
    public void KeyboardRequestOptionChange(int controlIndex)
    {
        // Does nothing while any mapper holds ControlMapping.occupied or this one is already
        // mapping, so only one bind runs at a time.
        if (!ControlMapping.occupied && !isMapping)
        {
            ControlType controlTypeIndex = (ControlType)controlIndex;
            currentlyMapping = System.Array.Find(keyboardButtons, x => x.controlType == controlTypeIndex);
            storedKey = currentlyMapping.keyCode;
            SetKeysInteractable(false);
            ControlMapping.occupied = true;
            // Enabling capture a frame later keeps a key press made in the same frame as the
            // request from being taken as the new binding.
            Timing.RunCoroutine(SetMapping());
            // Runs on the realtime segment, so the cursor keeps blinking when the time scale is
            // zero.
            Timing.RunCoroutine(CursorBlink(), Segment.RealtimeUpdate);
        }
    }

    /// <summary>
    /// The four direct swap controls accept only keys that display as one character (see
    /// IsKeyOneCharacter), and every control refuses restrictedKeys. For example, LeftShift for
    /// SwapToBanana passes only if its abbreviation is a single character.
    /// </summary>
    private bool IsRestricted(KeyCode key)
    {
        ControlType type = currentlyMapping.controlType;
        if (type == ControlType.SwapToCardinal || type == ControlType.SwapToAzura ||
            type == ControlType.SwapToPistachio || type == ControlType.SwapToBanana)
        {            
            if (!IsKeyOneCharacter(key))
            {
                return true;
            }
        }
        
        if (restrictedKeys.Contains(key))
        {
            return true;
        }

        return false;
    }

    private void RequestUpdateKeyboardBind(KeyCode key)
    {
        // Stops listening at once, so a key pressed while the prompt asks is no new bind.
        isMapping = false;
        // A refused key plays the denial sound and restores the old label; the row's keyCode was
        // never changed.
        if (IsRestricted(key))
        {
            AudioManager.instance.PlaySound(SoundEffects.UI, "Denied");
            ResetKeys();
            return;
        }

        // Searches for another row that already uses the key. Pressing the row's own current key
        // skips this search and simply re-stores that key.
        for (int i = 0; i < keyboardButtons.Length; i++)
        {
            if (keyboardButtons[i].keyCode == key && keyboardButtons[i] != currentlyMapping)
            {
                // Defaults to the container name copied by OnValidate; the switch replaces it with
                // readable text for the swap and wheel controls.
                string nameToDisplay = keyboardButtons[i].name;
                toSwap = keyboardButtons[i];
                switch (toSwap.controlType)
                {
                    case ControlType.SwapToCardinal:
                        nameToDisplay = "Swap to Cardinal";
                        break;
                    case ControlType.SwapToAzura:
                        nameToDisplay = "Swap to Azura";
                        break;
                    case ControlType.SwapToPistachio:
                        nameToDisplay = "Swap to Pistachio";
                        break;
                    case ControlType.SwapToBanana:
                        nameToDisplay = "Swap to Banana";
                        break;
                    case ControlType.ActivateSwap:
                        nameToDisplay = "Open character wheel";
                        break;
                }
                // The bind now waits on the prompt, and SwapKeys or ResetKeys finishes it. Until
                // then, occupied stays set and the buttons stay locked.
                optionsPrompt.PromptAction($"Key is already used by \"{nameToDisplay}\"!\nReplace?", SwapKeys, ResetKeys);
                return;
            }
        }

        currentlyMapping.keyCode = key;
        SetPlayerPrefs(currentlyMapping, key);
        SetButtonTexts();
        // CancelWith ties the coroutine to this GameObject so it doesn't run on after the object
        // is gone.
        Timing.RunCoroutine(OnBindComplete().CancelWith(gameObject));
    }


    /// <summary>
    /// Exchanges the two rows' keys. If Jump on Space is being mapped and the player presses W,
    /// which Up holds, Jump becomes W and Up becomes Space. Both are written to PlayerInput and
    /// PlayerPrefs.
    /// </summary>
    private void SwapKeys()
    {
        KeyCode mappingKey = currentlyMapping.keyCode;
        KeyCode swapKey = toSwap.keyCode;

        toSwap.keyCode = mappingKey;
        currentlyMapping.keyCode = swapKey;

        SetPlayerPrefs(currentlyMapping, currentlyMapping.keyCode);
        SetPlayerPrefs(toSwap, toSwap.keyCode);
        SetButtonTexts();
        Timing.RunCoroutine(OnBindComplete().CancelWith(gameObject));
    }

    /// <summary>
    /// Only the label needs restoring, because on the refused and declined paths the row's keyCode
    /// still equals storedKey.
    /// </summary>
    private void ResetKeys()
    {
        currentlyMapping.text.text = storedKey.ToString();
        Timing.RunCoroutine(OnBindComplete().CancelWith(gameObject));
    }

    /// <summary>
    /// The reset button is locked too, so defaults can't be applied in the middle of a bind.
    /// </summary>
    private void SetKeysInteractable(bool interactable)
    {
        for (int i = 0; i < keyboardButtons.Length; i++)
        {
            keyboardButtons[i].button.interactable = interactable;
        }
        resetButton.interactable = interactable;
    }

    /// <summary>
    /// True when the enum name is one character long (such as A), the key is an arrow key, or
    /// KeycodeAbbreviator's short form is one character. Alpha1, which is six characters, passes
    /// only through the abbreviator.
    /// </summary>
    private bool IsKeyOneCharacter(KeyCode key)
    {
        string keyAsString = key.ToString();
        if (keyAsString.Length == 1 || key == KeyCode.UpArrow || key == KeyCode.DownArrow ||
            key == KeyCode.LeftArrow || key == KeyCode.RightArrow || KeycodeAbbreviator.AbbreviateKeycode(key).Length == 1)
        {
            return true;
        }
        return false;
    }

    public void ResetKeyboardControls()
    {
        // The confirm callback resets PlayerInput's keyboard set, then re-reads it into the rows
        // and relabels them.
        optionsPrompt.PromptAction("Are you sure you want to reset to default controls?", () =>
        {
            PlayerInput.instance.keyboardControls.ResetKeyboard();
            SetupKeyboardButtonData();
            SetButtonTexts();
        });
    }

    private IEnumerator<float> SetMapping()
    {
        yield return Timing.WaitForOneFrame;
        isMapping = true;
    }

    private IEnumerator<float> OnBindComplete()
    {
        // prevents key swapping due to quick presses
        yield return Timing.WaitForOneFrame;

        // Both row references are cleared here, so nothing may use currentlyMapping afterwards; a
        // pending CursorBlink step exits first because isMapping is already false.
        ControlMapping.occupied = false;
        isMapping = false;
        toSwap = null;
        currentlyMapping = null;
        SetKeysInteractable(true);
    }

    /// <summary>
    /// Alternates "_" and an empty label every half second while isMapping holds. The check after
    /// each wait stops it from overwriting the label the bind has just set, or touching a cleared
    /// row.
    /// </summary>
    private IEnumerator<float> CursorBlink()
    {
        currentlyMapping.text.text = "_";

        do
        {
            yield return Timing.WaitForSeconds(0.5f);
            if (!isMapping) yield break;
            currentlyMapping.text.text = "";
            yield return Timing.WaitForSeconds(0.5f);
            if (!isMapping) yield break;
            currentlyMapping.text.text = "_";
        } while (isMapping);
    }

    /// <summary>
    /// Writes the key to the live PlayerInput field and saves its name as a string under
    /// "&lt;Control&gt; Keyboard". For example, Jump bound to W stores "W" under "Jump Keyboard".
    /// </summary>
    private void SetPlayerPrefs(KeyboardControlUI keyboardControl, KeyCode key)
    {
        ControlType type = keyboardControl.controlType;
        switch (type)
        {
            case ControlType.Jump:
                PlayerInput.instance.keyboardControls.jump = key;
                PlayerPrefs.SetString("Jump Keyboard", key.ToString());
                break;
            case ControlType.Attack:
                PlayerInput.instance.keyboardControls.kick = key;
                PlayerPrefs.SetString("Attack Keyboard", key.ToString());
                break;
            case ControlType.Interact:
                PlayerInput.instance.keyboardControls.interact = key;
                PlayerPrefs.SetString("Interact Keyboard", key.ToString());
                break;
            case ControlType.Sprint:
                PlayerInput.instance.keyboardControls.sprint = key;
                PlayerPrefs.SetString("Sprint Keyboard", key.ToString());
                break;
            case ControlType.ActivateSwap:
                PlayerInput.instance.keyboardControls.activateSwap = key;
                PlayerPrefs.SetString("ActivateSwap Keyboard", key.ToString());
                break;
            case ControlType.Up:
                PlayerInput.instance.keyboardControls.up = key;
                PlayerPrefs.SetString("Up Keyboard", key.ToString());
                break;
            case ControlType.Down:
                PlayerInput.instance.keyboardControls.down = key;
                PlayerPrefs.SetString("Down Keyboard", key.ToString());
                break;
            case ControlType.Left:
                PlayerInput.instance.keyboardControls.left = key;
                PlayerPrefs.SetString("Left Keyboard", key.ToString());
                break;
            case ControlType.Right:
                PlayerInput.instance.keyboardControls.right = key;
                PlayerPrefs.SetString("Right Keyboard", key.ToString());
                break;
            case ControlType.SwapToCardinal:
                PlayerInput.instance.keyboardControls.swapToCardinal = key;
                PlayerPrefs.SetString("SwapToCardinal Keyboard", key.ToString());
                break;
            case ControlType.SwapToAzura:
                PlayerInput.instance.keyboardControls.swapToAzura = key;
                PlayerPrefs.SetString("SwapToAzura Keyboard", key.ToString());
                break;
            case ControlType.SwapToPistachio:
                PlayerInput.instance.keyboardControls.swapToPistachio = key;
                PlayerPrefs.SetString("SwapToPistachio Keyboard", key.ToString());
                break;
            case ControlType.SwapToBanana:
                PlayerInput.instance.keyboardControls.swapToBanana = key;
                PlayerPrefs.SetString("SwapToBanana Keyboard", key.ToString());
                break;
        }
    }

    /// <summary>
    /// State for one row. container and controlType come from the Inspector, name comes from
    /// OnValidate, and Start fills buttonRect, button and text.
    /// </summary>
    [System.Serializable]
    private class KeyboardControlUI
    {
        [HideInInspector] public string name;
        public RectTransform container;
        public ControlType controlType;

        [HideInInspector] public KeyCode keyCode;
        [HideInInspector] public RectTransform buttonRect;
        public Button button;
        [HideInInspector] public Text text;
    }

    /// <summary>
    /// Editor-time helper. A row with a container takes its name; a row without one searches each
    /// child of keyboardPageContainer for an object named after its ControlType, and if several
    /// match, the last one wins.
    /// </summary>
    private void OnValidate()
    {
        for (int i = 0; i < keyboardButtons.Length; i++)
        {
            if (keyboardButtons[i].container != null)
            {
                keyboardButtons[i].name = keyboardButtons[i].container.name;
            }
            else
            {
                foreach (Transform child in keyboardPageContainer)
                {
                    Transform t = child.Find(keyboardButtons[i].controlType.ToString());
                    if (t)
                    {
                        keyboardButtons[i].container = t.GetComponent<RectTransform>();
                    }
                }
            }
        }
    }
}
