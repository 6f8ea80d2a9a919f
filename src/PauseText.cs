/*
 * Bobs the object up and down around its starting height on unscaled time, so it keeps moving
 * while the game is paused.
 */
using UnityEngine;

public class PauseText : MonoBehaviour
{
    float yPos;
    [SerializeField] float offset = 0f;

    void Start()
    {
        yPos = transform.localPosition.y;
    }

    void Update()
    {
        // Swings 4 units either side at three radians per second; offset shifts the phase between
        // instances.
        float newYPos = yPos + Mathf.Sin((Time.unscaledTime + offset) * 3f) * 4f;
        transform.localPosition = new Vector2(transform.localPosition.x, newYPos);
    }
}
