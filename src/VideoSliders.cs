/*
 * Applies the UI scale and camera zoom sliders continuously rather than through change events.
 * Every frame, LateUpdate rewrites the canvas reference width from the slider, using the scale
 * captured in Start. Update recomputes the zoom every frame and passes it to the CameraController
 * when it differs from lastZoomAmount and debug mode is off. Player.instance and
 * CameraController.instance must both exist, because neither is null-checked.
 */
using UnityEngine;
using UnityEngine.UI;

public class VideoSliders : MonoBehaviour
{
    [SerializeField] private Transform UIScale;
    [SerializeField] private Transform cameraZoom;
    [SerializeField] private CanvasScaler screenCanvasScaler;

    private Slider uiScaleSlider;
    private Slider camZoomSlider;
    private Text uiScalePercentage;
    private Text camZoomPercentage;
    private Vector2 defaultUIScale;
    private float currentZoomAmount;
    private float lastZoomAmount;

    private float camZoomScale = 0.25f;

    private void Start()
    {
        uiScaleSlider = UIScale.GetComponentInChildren<Slider>();
        camZoomSlider = cameraZoom.GetComponentInChildren<Slider>();
        uiScalePercentage = UIScale.Find("Percentage").GetComponent<Text>();
        camZoomPercentage = cameraZoom.Find("Percentage").GetComponent<Text>();
        defaultUIScale = screenCanvasScaler.referenceResolution;

        SetCameraZoom();
    }

    private void SetCameraZoom()
    {
        // Slider 0 gives 0.875, 0.5 gives 1.0 and 1 gives 1.125.
        currentZoomAmount = 1 + (camZoomSlider.value * camZoomScale) - (camZoomScale * 0.5f);

        if (currentZoomAmount != lastZoomAmount && !Player.instance.debugEnabled)
        {
            CameraController.instance.SetDefaultZoom(currentZoomAmount, true);
            lastZoomAmount = currentZoomAmount;
        }
    }


    private void LateUpdate()
    {
        var newScale = (0.5f - uiScaleSlider.value) * 400;
        screenCanvasScaler.referenceResolution = new Vector2(defaultUIScale.x + newScale, defaultUIScale.y);
    }

    private void Update()
    {
        camZoomSlider.enabled = !CameraController.instance.zooming;

        SetCameraZoom();
    }
}
