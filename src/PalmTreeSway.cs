/*
 * Rocks the object's local z rotation back and forth by up to swayAmount degrees on a sine wave.
 */
using UnityEngine;

public class PalmTreeSway : MonoBehaviour
{
    [SerializeField] private float swayAmount = 0.75f;
    [SerializeField] private float swaySpeed = 2.5f;
    private float randomConstant;

    private void Start()
    {
        // The integer Random.Range gives 1 to 9, which offsets the phase so trees do not sway in
        // step.
        randomConstant = Random.Range(1, 10);
    }

    private void LateUpdate()
    {
        float sinTimer = Mathf.Sin((Time.time + randomConstant) * swaySpeed);
        transform.localRotation = Quaternion.Euler(0, 0, sinTimer * swayAmount);
    }
}
