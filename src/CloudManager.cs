/*
 * Scatters cloud prefabs across the range from minX to maxX at start, each with a random height
 * and an increasing z. It also publishes itself as the static instance so other components can
 * read its ranges and speeds.
 */
using UnityEngine;

public class CloudManager : MonoBehaviour
{
    public static CloudManager instance;

    public GameObject[] cloudPrefabs;
    public float minX, maxX, minY, maxY;
    public float minSpeed, maxSpeed;
    public Transform cloudParent;

    float currentX;
    float camWidth;

    public float cloudScale = 1;
    public float rate = 1; //Density basically

    float currentZ;

    void Start()
    {
        instance = this;

        currentX = minX;
        while (currentX < maxX)
        {
            // Each clone gets its own z, one deeper than the last, so no two clouds share a depth.
            currentZ++;
            GameObject clone = Instantiate(cloudPrefabs[Random.Range(0, cloudPrefabs.Length)]);

            clone.transform.localScale = new Vector3(cloudScale, cloudScale, cloudScale);
            clone.transform.localPosition = new Vector3(currentX, Random.Range(minY, maxY), currentZ);
            clone.transform.SetParent(cloudParent);

            // The integer Random.Range returns 2 to 5, so with rate 2 the gaps run from 1 to 2.5
            // units.
            currentX += Random.Range(2, 6) / rate;
        }
    }
}
