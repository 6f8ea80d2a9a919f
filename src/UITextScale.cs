/*
 * Sizes a Text's font as a percentage of screen height and anchors it from a percent rectangle,
 * every frame and in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UITextScale : MonoBehaviour
{
    public float ratio = 10f;
    public Rect rect = new Rect(0, 0, 100, 100);
    Text text;
    RectTransform rectTransform;

    void Start()
    {
        text = GetComponent<Text>();
        rectTransform = GetComponent<RectTransform>();
        Update();
    }
    void Update()
    {
        // With ratio 10 on a 1080-pixel-high screen the font size is 108; the cast truncates any
        // fraction.
        text.fontSize = (int)(Screen.height * (ratio / 100));
        rectTransform.anchorMin = rect.min / 100;
        rectTransform.anchorMax = rect.max / 100;
    }
}
