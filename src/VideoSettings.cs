/*
 * Drives the video options page: it loads saved values into the sliders and dropdowns, then
 * applies and saves each change the player makes. The window-mode and resolution handlers return
 * early until GetData sets loadedData, so setting control values during loading does not apply or
 * save them again. A resolution change is applied and saved at once, then an OptionsPrompt opens
 * with a five-second countdown. Confirming keeps the new size; cancelling, or letting the
 * countdown run out, restores the previous size, dropdown entry and saved values. width and height
 * hold the size currently applied and are reused when only the window mode changes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class VideoSettings : MonoBehaviour
{
    [SerializeField] private OptionsPrompt optionsPrompt;
    [SerializeField] private Transform UIScale;
    [SerializeField] private Transform cameraZoom;
    [SerializeField] private Dropdown windowDropdown;
    [SerializeField] private Dropdown resolutionDropdown;
    [SerializeField] private CanvasScaler screenCanvasScaler;
    [SerializeField] private CanvasScaler levelUICanvasScaler;
    [SerializeField] private Slider camZoomSlider;
    [SerializeField] private Slider UIScaleSlider;

    private Text uiScalePercentage;
    private Text camZoomPercentage;
    /// <summary>
    /// True from a resolution change until the prompt is answered or times out; the countdown stops
    /// as soon as this goes false.
    /// </summary>
    private bool waitingForConfirmation;
    private bool loadedData;
    private float lastZoomAmount;
    private int height;
    private int width;
    /// <summary>
    /// Holds the dropdown index of the last kept resolution, which is restored when a change is
    /// rejected.
    /// </summary>
    private int oldDropdownValue;

    /// <summary>
    /// Dropdown entry i + 1 maps to resolutions[i], and entry 0 is the display's native size.
    /// </summary>
    private Vector2[] resolutions = new Vector2[]
    {
        new Vector2(1024, 768),
        new Vector2(1280, 1024),
        new Vector2(1366, 768),
        new Vector2(1440, 900),
        new Vector2(1600, 900),
        new Vector2(1680, 1050),
        new Vector2(1920, 1080),
        new Vector2(2560, 1080),
        new Vector2(2560, 1440),
        new Vector2(3440, 1440),
        new Vector2(3840, 2160)
    };

    private void GetData()
    {
        width = PlayerPrefs.HasKey("ScreenWidth") ? PlayerPrefs.GetInt("ScreenWidth") : Screen.currentResolution.width;
        height = PlayerPrefs.HasKey("ScreenHeight") ? PlayerPrefs.GetInt("ScreenHeight") : Screen.currentResolution.height;

        var windowMode = PlayerPrefs.HasKey("WindowMode") ? PlayerPrefs.GetInt("WindowMode") : 1;
        var uiScale = PlayerPrefs.HasKey("UI scale") ? PlayerPrefs.GetFloat("UI scale") : 0.5f;
        var camZoomAmount = PlayerPrefs.HasKey("Camera zoom") ? PlayerPrefs.GetFloat("Camera zoom") : 0.5f;

        UIScaleSlider.value = uiScale;
        UpdateUIScale();

        camZoomPercentage.text = Mathf.Round(camZoomAmount * 100) + "%";
        camZoomSlider.value = camZoomAmount;

        windowDropdown.value = windowMode;

        // A saved size that is not in the list leaves the dropdown on its existing value; for
        // example, 1920x1080 matches index 6 and selects entry 7.
        for (int i = 0; i < resolutions.Length; i++)
        {
            if (width == resolutions[i].x && height == resolutions[i].y)
            {
                resolutionDropdown.value = i + 1;
            }
        }

        loadedData = true;
    }

    private void Start()
    {
        // Looks up the slider under UIScale, overwriting the Inspector reference; camZoomSlider
        // keeps its assigned reference.
        UIScaleSlider = UIScale.GetComponentInChildren<Slider>();
        uiScalePercentage = UIScale.Find("Percentage").GetComponent<Text>();
        camZoomPercentage = cameraZoom.Find("Percentage").GetComponent<Text>();
        GetData();

        // Read after GetData, so it records the dropdown entry that the saved resolution selected.
        oldDropdownValue = resolutionDropdown.value;
    }

    public void SetWindowMode()
    {
        if (!loadedData) return;

        var windowMode = windowDropdown.value;

        // Uses the same mode numbers as OptionsMain.SetData. Values outside 0 to 2 change nothing
        // on screen but are still saved.
        switch (windowMode)
        {
            case 0:
                print("Fullscreen");
                Screen.SetResolution(width, height, FullScreenMode.ExclusiveFullScreen);
                break;
            case 1:
                print("Window borderless");
                Screen.SetResolution(width, height, FullScreenMode.FullScreenWindow);
                break;
            case 2:
                print("Windowed");
                Screen.SetResolution(width, height, FullScreenMode.Windowed);
                break;
        }

        PlayerPrefs.SetInt("WindowMode", windowMode);
    }

    public void SetResolution()
    {
        if (!loadedData) return;

        var resolutionValue = resolutionDropdown.value;
        // The previous size is kept so the cancel callback can restore it.
        var oldWidth = width;
        var oldHeight = height;

        if (resolutionValue == 0)
        {
            width = Display.main.systemWidth;
            height = Display.main.systemHeight;
            // Keeps the current fullscreen mode and changes only the size.
            Screen.SetResolution(Display.main.systemWidth, Display.main.systemHeight, Screen.fullScreenMode);
        }
        else
        {
            width = (int)resolutions[resolutionValue - 1].x;
            height = (int)resolutions[resolutionValue - 1].y;
            Screen.SetResolution(width, height, Screen.fullScreenMode);
        }

        if (CameraController.instance)
            CameraController.instance.OnResolutionUpdated();

        // The new size is saved immediately, before confirmation; the cancel callback writes the
        // old size back.
        PlayerPrefs.SetInt("ScreenWidth", width);
        PlayerPrefs.SetInt("ScreenHeight", height);

        waitingForConfirmation = true;
        optionsPrompt.PromptAction("Do you want to keep this resolution?\n (5)",
            () =>
            {
                oldDropdownValue = resolutionDropdown.value;
                waitingForConfirmation = false;
            },

        () =>
        {
            resolutionDropdown.value = oldDropdownValue;

            Screen.SetResolution(oldWidth, oldHeight, Screen.fullScreenMode);

            if (CameraController.instance)
                CameraController.instance.OnResolutionUpdated();

            width = oldWidth;
            height = oldHeight;
            PlayerPrefs.SetInt("ScreenWidth", width);
            PlayerPrefs.SetInt("ScreenHeight", height);
            waitingForConfirmation = false;
        });
        // Set after PromptAction, so focus returns to the resolution dropdown instead of whatever
        // was selected when the prompt opened.
        optionsPrompt.oldSelection = resolutionDropdown.gameObject;
        StartCoroutine(ResolutionPromptCountdown());
    }

    private IEnumerator ResolutionPromptCountdown()
    {
        // Counts 5, 4, 3, 2, 1 and updates the text each second; WaitForSecondsRealtime keeps
        // ticking even when Time.timeScale is 0.
        for (int count = 5; waitingForConfirmation && count > 0; count--)
        {
            optionsPrompt.promptText.text = "Do you want to keep this resolution?\n (" + count + ")";
            yield return new WaitForSecondsRealtime(1);
        }

        // If it is still waiting after the fifth second, no answer came, so it cancels, which runs
        // the revert callback.
        if (waitingForConfirmation)
        {
            optionsPrompt.CancelAction();
        }

        waitingForConfirmation = false;
    }

    public void UpdateUIScale()
    {
        var value = UIScaleSlider.value;
        // Offsets the reference height by half of (0.5 - value) * 450: value 0 adds 112.5, 0.5
        // adds 0 and 1 subtracts 112.5. It reads OptionsMain.defaultUIScale, so OptionsMain.Start
        // must already have set it.
        var newScaleY = (0.5f - value) * 450f;
        screenCanvasScaler.referenceResolution = new Vector2(OptionsMain.defaultUIScale.x, OptionsMain.defaultUIScale.y + (newScaleY * 0.5f));

        uiScalePercentage.text = Mathf.Round(value * 100) + "%";
        PlayerPrefs.SetFloat("UI scale", value);
    }

    public void UpdateCameraZoom()
    {
        // Uses the same mapping as OptionsMain.SetData; for example, slider 0.8 gives 1 + 0.2 -
        // 0.125 = 1.075.
        OptionsMain.currentZoomAmount = 1 + (camZoomSlider.value * OptionsMain.camZoomScale) - (OptionsMain.camZoomScale * 0.5f);

        if (CameraController.instance)
            CameraController.instance.SetDefaultZoom(OptionsMain.currentZoomAmount, true);

        camZoomPercentage.text = Mathf.Round(camZoomSlider.value * 100) + "%";
        PlayerPrefs.SetFloat("Camera zoom", camZoomSlider.value);
    }

    private void Update()
    {
        // The slider is locked while the camera is zooming, and left as it is when no
        // CameraController exists.
        if (CameraController.instance)
            camZoomSlider.enabled = !CameraController.instance.zooming;
    }
}
