/*
 * Sways a tree by rotating it and nudging its x the opposite way, with sway speed and offset
 * picked from the last character of its sprite name. The static extraSpeed scales every tree at
 * once.
 */
using UnityEngine;

public class TreeSway : MonoBehaviour
{
    public static float extraSpeed = 1;

    private float swayAmount = 0.75f;
    private float swaySpeed = 2.5f;
    private float divideBy = 15;

    private Vector3 startPos;
    private float randomConstant;

    private void Start()
    {
        startPos = transform.localPosition;

        randomConstant = Random.Range(1, 10);

        string name = GetComponent<SpriteRenderer>().sprite.name;
        int type = 1;

        // A last character that is not a digit leaves type 0, which keeps the default values.
        int.TryParse(name.Substring(name.Length - 1, 1), out type);

        if (type == 2)
        {
            divideBy = 10;
            swaySpeed = 2.25f;
        }
        else if (type == 3)
        {
            divideBy = 8.5f;
            swaySpeed = 1.75f;
        }
    }

    private void LateUpdate()
    {
        float sinTimer = Mathf.Sin((Time.time + randomConstant) * swaySpeed * extraSpeed);
        transform.localRotation = Quaternion.Euler(0, 0, sinTimer * swayAmount);
        // The sideways shift peaks at swayAmount / divideBy, so type 1 moves at most 0.75 / 15 =
        // 0.05 units.
        transform.localPosition = new Vector3(startPos.x - (sinTimer / divideBy) * swayAmount, transform.localPosition.y, transform.localPosition.z);
    }
}
