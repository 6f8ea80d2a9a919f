/*
 * Copies the main canvas's reference resolution onto this object's CanvasScaler every frame, so
 * both canvases scale alike.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUIScaler : MonoBehaviour
{
    [SerializeField] private CanvasScaler mainUICanvasScaler;

    private CanvasScaler canvasScaler;

    private void Start()
    {
        canvasScaler = GetComponent<CanvasScaler>();
    }

    private void Update()
    {
        canvasScaler.referenceResolution = mainUICanvasScaler.referenceResolution;
    }
}
