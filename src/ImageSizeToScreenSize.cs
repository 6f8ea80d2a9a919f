/*
 * Resizes the image to the screen's pixel size every frame.
 */
using UnityEngine;

public class ImageSizeToScreenSize : MonoBehaviour
{
    [SerializeField] private RectTransform image;

    private void Update()
    {
        image.sizeDelta = new Vector2(Screen.width, Screen.height);
    }
}
