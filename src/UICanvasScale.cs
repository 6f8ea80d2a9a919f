/*
 * Sets its RectTransform anchors from a rectangle given in percent, optionally stretching the
 * height by the screen's aspect ratio; it runs every frame, also in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICanvasScale : MonoBehaviour
{
    public bool screenRatioScale;
    public Rect rect = new Rect(0, 0, 100, 100);
    RectTransform rectTransform;

    void Start()
    {
        rectTransform = GetComponent<RectTransform>();
        Update();
    }
    void Update()
    {
        if (screenRatioScale)
        {
            Rect toApply = rect;

            // With the default rect on a 1920x1080 screen the height becomes 177.78 and y becomes
            // -44.44, giving anchors (0,-0.44) to (1,1.33).
            toApply.height = rect.height * (Screen.width / (float)Screen.height);
            toApply.y = rect.y - (toApply.height / 4);

            rectTransform.anchorMin = toApply.min / 100;
            rectTransform.anchorMax = toApply.max / 100;
            return;
        }

        rectTransform.anchorMin = rect.min / 100;
        rectTransform.anchorMax = rect.max / 100;
    }
}
