/*
 * Applies the saved audio, interface scale, camera zoom and display settings when the menu starts,
 * and opens and closes the options frame. Start copies the canvas scaler's reference resolution
 * into the static defaultUIScale, which VideoSettings reads later. SetData then reads PlayerPrefs,
 * falling back to 0.5 for volumes, scale and zoom, to the current screen size, and to window mode
 * 1. Update polls the input device every frame; a switch between keyboard and gamepad closes any
 * open dropdown, hides the shared selection square and swaps the controls picture. Opening moves
 * gamepad focus one frame later, and closing is refused while ControlMapping.occupied is set.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class OptionsMain : MonoBehaviour
{
    /// <summary>
    /// When true, closing reopens the pause menu with focus on pauseMenuOptionsButton.
    /// </summary>
    [HideInInspector] public bool returnToPause = true;

    /// <summary>
    /// Holds the dropdown that is currently expanded and is shared by all instances;
    /// DeselectCurrentDropdown hides and clears it, and OptionsOnHighlight ignores the back button
    /// while it is set.
    /// </summary>
    public static Dropdown openDropdown;

    /// <summary>
    /// Sets the width of the zoom range: a zoom setting s in 0..1 becomes 1 + s*0.25 - 0.125, so 0
    /// gives 0.875, 0.5 gives 1.0 and 1 gives 1.125.
    /// </summary>
    public static float camZoomScale = 0.25f;

    /// <summary>
    /// Holds the canvas reference resolution before any scaling is applied; it stays the zero
    /// vector until Start runs, so anything that reads it depends on Start having run first.
    /// </summary>
    public static Vector2 defaultUIScale;
    public static float currentZoomAmount;
    [HideInInspector] public Action onClose;

    [SerializeField] private OptionsTabTooltip optionsTabTooltip;

    [SerializeField] private GameObject optionsFrame;
    [SerializeField] private GameObject pauseMenuOptionsButton;
    [SerializeField] private GameObject generalButton;
    [SerializeField] private Image controlsImage;
    [SerializeField] private Sprite keyboardSprite, controllerSprite;

    private CanvasScaler screenCanvasScaler;
    /// <summary>
    /// Records the device seen on the previous CheckGamepad call; it starts false, so a gamepad
    /// already active at Start counts as a switch and sets the controller picture.
    /// </summary>
    private bool usingGamepad;
    private bool isOpen;


    private void Start()
    {
        screenCanvasScaler = GetComponent<CanvasScaler>();
        // Captured before SetData adds the scale offset, so the offset is always measured from the
        // unscaled value rather than from an already shifted one.
        defaultUIScale = screenCanvasScaler.referenceResolution;

        CheckGamepad();
        SetData();
    }

    public void SetUIScale(float value)
    {
        // The offset goes from +200 at value 0, through 0 at 0.5, to -200 at 1, and only the
        // reference width changes; for example, value 0.25 adds 100.
        var newScale = (0.5f - value) * 400;
        screenCanvasScaler.referenceResolution = new Vector2(defaultUIScale.x + newScale, defaultUIScale.y);
    }

    private void SetData()
    {
        var masterVol = PlayerPrefs.HasKey("Master volume") ? PlayerPrefs.GetFloat("Master volume") : 0.5f;
        var musicVol = PlayerPrefs.HasKey("Music volume") ? PlayerPrefs.GetFloat("Music volume") : 0.5f;
        var soundVol = PlayerPrefs.HasKey("Sound volume") ? PlayerPrefs.GetFloat("Sound volume") : 0.5f;
        
        AudioListener.volume = masterVol;
        AudioManager.instance.SetMusicVolumes(musicVol);
        AudioManager.instance.SetSoundVolumes(soundVol);

        var uiScale = PlayerPrefs.HasKey("UI scale") ? PlayerPrefs.GetFloat("UI scale") : 0.5f;
        var camZoomAmount = PlayerPrefs.HasKey("Camera zoom") ? PlayerPrefs.GetFloat("Camera zoom") : 0.5f;

        // Uses the same width offset as SetUIScale, applied to the saved value.
        var newScale = (0.5f - uiScale) * 400;
        screenCanvasScaler.referenceResolution = new Vector2(defaultUIScale.x + newScale, defaultUIScale.y);

        currentZoomAmount = 1 + (camZoomAmount * camZoomScale) - (camZoomScale * 0.5f);
        
        // Missing resolution keys fall back to the monitor's current resolution. Window mode 0 is
        // exclusive fullscreen, 1 is a borderless window and 2 is windowed; any other stored number
        // leaves the display untouched.
        var width = PlayerPrefs.HasKey("ScreenWidth") ? PlayerPrefs.GetInt("ScreenWidth") : Screen.currentResolution.width;
        var height = PlayerPrefs.HasKey("ScreenHeight") ? PlayerPrefs.GetInt("ScreenHeight") : Screen.currentResolution.height;
        var windowMode = PlayerPrefs.HasKey("WindowMode") ? PlayerPrefs.GetInt("WindowMode") : 1;
        if (windowMode == 0)
            Screen.SetResolution(width, height, FullScreenMode.ExclusiveFullScreen);
        else if (windowMode == 1)
            Screen.SetResolution(width, height, FullScreenMode.FullScreenWindow);
        else if (windowMode == 2)
            Screen.SetResolution(width, height, FullScreenMode.Windowed);
    }

    private void DeselectCurrentDropdown()
    {
        if (openDropdown)
        {
            openDropdown.Hide();
            openDropdown = null;
        }
    }

    private void SetSelectionSquare()
    {
        if (OptionsSelectionSquare.selectionSquare != null)
        {
            OptionsSelectionSquare.selectionSquare.gameObject.SetActive(false);
        }
    }

    private void CheckGamepad()
    {
        var wasUsingGamepad = usingGamepad;
        usingGamepad = InputControl.instance.UsingGamepad;

        if (wasUsingGamepad && !usingGamepad)
        {
            DeselectCurrentDropdown();
            SetSelectionSquare();

            controlsImage.sprite = keyboardSprite;
        }
        else if (!wasUsingGamepad && usingGamepad)
        {
            DeselectCurrentDropdown();
            SetSelectionSquare();

            controlsImage.sprite = controllerSprite;
        }
    }

    private IEnumerator _OpenOptions()
    {
        // Waiting for the end of the frame lets the frame that was just activated come up before
        // gamepad focus moves to generalButton.
        yield return new WaitForEndOfFrame();
        
        InputControl.instance.SetGamepadButton(generalButton);
    }

    public void OpenOptions()
    {
        // The isOpen guard stops repeated calls from restarting the focus coroutine.
        if (!isOpen)
        {
            isOpen = true;

            optionsTabTooltip.tooltip.gameObject.SetActive(false);
            optionsFrame.SetActive(true);
            StartCoroutine(_OpenOptions());
        }
    }

    public void CloseOptions()
    {
        // Closing is refused while ControlMapping.occupied is set, which also stops Cancel from
        // closing the menu in the middle of a mapping.
        if (!ControlMapping.occupied)
        {
            if (isOpen)
            {
                isOpen = false;

                optionsFrame.SetActive(false);

                if (CharacterSwapUI.instance)
                    CharacterSwapUI.instance.SetDisplayKeys();

                if (returnToPause)
                {
                    PauseMenu.instance.canOpen = true;
                    PauseMenu.instance.OpenPause(pauseMenuOptionsButton);
                }

                // Hides the gamepad highlight so it does not stay over the closed frame; onClose
                // runs last, after the pause menu has been reopened.
                SetSelectionSquare();
                onClose?.Invoke();
            }
        }
    }

    private void Update()
    {
        // Runs every frame even while the menu is closed, so a device change is already handled
        // when the menu next opens.
        CheckGamepad();

        if (isOpen)
        {
            if (Input.GetButtonDown("Cancel"))
                CloseOptions();
        }
    }
}
