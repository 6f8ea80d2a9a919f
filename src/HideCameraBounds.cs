/*
 * Shows or hides the camera boundary tilemap at start, from the inspector flag.
 */
using UnityEngine;

public class HideCameraBounds : MonoBehaviour
{
    [SerializeField] private bool hideBoundaryGraphics = true;

    void Start()
    {
        GetComponent<CreativeSpore.SuperTilemapEditor.STETilemap>().IsVisible = !hideBoundaryGraphics;
    }
}
