/*
 * Lets the player rebind gamepad buttons for five actions. Start reads the current binds from
 * PlayerInput's gamepadControls and shows each bind's sprite. A UI request marks one control as
 * waiting and shows a question mark, and from the next frame Update takes the next button or
 * trigger press as the new bind. The bind swaps with any control that already held that key,
 * writes both controls to gamepadControls and PlayerPrefs, and refreshes the icons. A frame later
 * it clears the shared ControlMapping.occupied flag, which blocks other requests in the meantime.
 */
using MEC;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class GamepadControlMapping : MonoBehaviour
{
    /// <summary>
    /// The order matters: GamepadRequestOptionChange casts its int argument to this enum, so index
    /// 0 is Jump and 4 is ActivateSwap.
    /// </summary>
    enum ControlType { Jump, Attack, Interact, Sprint, ActivateSwap }
    [Serializable]
    class GamepadControlUI
    {
        [HideInInspector] public string name;
        public RectTransform buttonRect;
        public ControlType controlType;
        [HideInInspector] public KeyCode keyCode;

        [HideInInspector] public Image icon;
    }
    [SerializeField] GamepadControlUI[] gamepadButtons;

    [SerializeField] Sprite questionMarkSprite;

    GamepadControlUI currentlyMapping;
    OptionsPrompt optionsPrompt;

    bool isMapping;

    void Start()
    {
        optionsPrompt = GetComponentInParent<OptionsPrompt>();

        for (int i = 0; i < gamepadButtons.Length; i++)
        {
            gamepadButtons[i].icon = gamepadButtons[i].buttonRect.Find("Button").Find("Icon").GetComponent<Image>();
        }

        SetupGamepadButtonData();
        SetButtonIcons();
    }

    void Update()
    {
        if (!InputControl.instance.UsingGamepad)
        {
            return;
        }

        // Triggers are axes rather than keys, so Input.anyKeyDown alone would not see them.
        bool isTriggerPress = Input.GetAxis("GamepadRT") != 0f || Input.GetAxis("GamepadLT") != 0f;

        // Gamepad bind
        if (Input.anyKeyDown || isTriggerPress)
        {
            if (isMapping)
            {
                for (int i = 0; i < PlayerInput.instance.keyCodeSprites.Length; i++)
                {
                    KeyCode key = PlayerInput.instance.keyCodeSprites[i].key;
                    if (Input.GetKey(key) || isTriggerPress)
                    {
                        if (isTriggerPress)
                        {
                            // A trigger press is stored as JoystickButton9 for the left trigger
                            // and JoystickButton10 for the right, so it can be kept as a KeyCode
                            // like the other binds.
                            if (Input.GetAxis("GamepadLT") != 0f) key = KeyCode.JoystickButton9;
                            else if (Input.GetAxis("GamepadRT") != 0f) key = KeyCode.JoystickButton10;
                        }
                        UpdateGamepadBind(key);
                    }
                }
            }
        }
    }

    void SetupGamepadButtonData()
    {
        // Set gamepad key map.
        for (int i = 0; i < gamepadButtons.Length; i++)
        {
            switch (gamepadButtons[i].controlType)
            {
                case ControlType.Jump: gamepadButtons[i].keyCode = PlayerInput.instance.gamepadControls.jump; break;
                case ControlType.Attack: gamepadButtons[i].keyCode = PlayerInput.instance.gamepadControls.kick; break;
                case ControlType.Interact: gamepadButtons[i].keyCode = PlayerInput.instance.gamepadControls.interact; break;
                case ControlType.Sprint: gamepadButtons[i].keyCode = PlayerInput.instance.gamepadControls.sprint; break;
                case ControlType.ActivateSwap: gamepadButtons[i].keyCode = PlayerInput.instance.gamepadControls.activateSwap; break;
            }
        }
    }

    void SetButtonIcons()
    {
        for (int i = 0; i < gamepadButtons.Length; i++)
        {
            gamepadButtons[i].icon.sprite = PlayerInput.instance.keyCodeSpriteDic[gamepadButtons[i].keyCode];
        }
    }

    public void GamepadRequestOptionChange(int controlIndex)
    {
        // Refused while any rebind is pending, including the frame after one completes.
        if (ControlMapping.occupied) return;
        if (isMapping) return;

        ControlType control = (ControlType)controlIndex;

        currentlyMapping = Array.Find(gamepadButtons, x => x.controlType == control);
        currentlyMapping.icon.sprite = questionMarkSprite;

        ControlMapping.occupied = true;
        // Navigation is turned off so the pressed button does not move the UI selection while the
        // control waits for its new bind.
        EventSystem.current.sendNavigationEvents = false;
        // isMapping is set only after one frame, so the press that made this request is not taken
        // as the new bind; CancelWith ties the coroutine to this object.
        Timing.RunCoroutine(SetMapping().CancelWith(gameObject));
    }

    void UpdateGamepadBind(KeyCode key)
    {
        // Check if any other bind has this key.
        for (int i = 0; i < gamepadButtons.Length; i++)
        {
            // If it does, overwrite its entry with our current key.
            if (gamepadButtons[i].keyCode == key)
            {
                // Swap example: Jump is on A and Attack is on B; rebinding Jump to B gives Attack
                // the old A, then Jump takes B. Only the first match changes, and pressing the
                // control's own key matches the control itself and leaves it unchanged.
                gamepadButtons[i].keyCode = currentlyMapping.keyCode;
                SetPlayerPrefs(gamepadButtons[i], currentlyMapping.keyCode);
                break;
            }
        }

        currentlyMapping.keyCode = key;
        SetPlayerPrefs(currentlyMapping, key);

        SetButtonIcons();

        EventSystem.current.sendNavigationEvents = true;
        // The flags are cleared a frame later, so the same press cannot start another request in
        // this frame.
        Timing.RunCoroutine(OnBindComplete());
    }

    public void ResetGamepadControls()
    {
        //For pop-up confirm action menu
        optionsPrompt.PromptAction("Are you sure you want to reset to default controls?", () =>
        {
            // After the shared gamepadControls are reset, the local key codes and icons are
            // rebuilt from them; PlayerPrefs are not written here.
            PlayerInput.instance.gamepadControls.ResetControlsToDefault();
            SetupGamepadButtonData();
            SetButtonIcons();
        });
    }

    IEnumerator<float> SetMapping()
    {
        yield return Timing.WaitForOneFrame;
        isMapping = true;
    }

    IEnumerator<float> OnBindComplete()
    {
        yield return Timing.WaitForOneFrame;

        ControlMapping.occupied = false;
        isMapping = false;
    }

    void SetPlayerPrefs(GamepadControlUI gamepadControl, KeyCode key)
    {
        // Each control keeps its live bind in gamepadControls and a saved copy, as the KeyCode's
        // name, under its own PlayerPrefs key.
        switch (gamepadControl.controlType)
        {
            case ControlType.Jump:
                PlayerInput.instance.gamepadControls.jump = key;
                PlayerPrefs.SetString("Jump Gamepad", key.ToString());
                break;
            case ControlType.Attack:
                PlayerInput.instance.gamepadControls.kick = key;
                PlayerPrefs.SetString("Attack Gamepad", key.ToString());
                break;
            case ControlType.Interact:
                PlayerInput.instance.gamepadControls.interact = key;
                PlayerPrefs.SetString("Interact Gamepad", key.ToString());
                break;
            case ControlType.Sprint:
                PlayerInput.instance.gamepadControls.sprint = key;
                PlayerPrefs.SetString("Sprint Gamepad", key.ToString());
                break;
            case ControlType.ActivateSwap:
                PlayerInput.instance.gamepadControls.activateSwap = key;
                PlayerPrefs.SetString("ActivateSwap Gamepad", key.ToString());
                break;
        }
    }

    void OnValidate()
    {
        // In the editor, copies each buttonRect's name into the hidden name field, which labels
        // that entry in the inspector array.
        for (int i = 0; i < gamepadButtons.Length; i++)
        {
            if (gamepadButtons[i].buttonRect != null)
            {
                gamepadButtons[i].name = gamepadButtons[i].buttonRect.name;
            }
        }
    }
}
