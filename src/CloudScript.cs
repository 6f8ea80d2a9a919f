using UnityEngine;

public class CloudScript : MonoBehaviour
{
    float minX, maxX;
    float minSpeed, maxSpeed;
    float speed;

    // Start is called before the first frame update
    void Start()
    {
        minX = CloudManager.instance.minX;
        maxX = CloudManager.instance.maxX;
        minSpeed = CloudManager.instance.minSpeed;
        maxSpeed = CloudManager.instance.maxSpeed;

        speed = Random.Range(minSpeed, maxSpeed);
    }

    // Update is called once per frame
    void Update()
    {
        transform.Translate(speed * Time.deltaTime, 0, 0);
        if (transform.localPosition.x > maxX)
        {
            transform.localPosition = new Vector2(minX, transform.localPosition.y);
        }
    }
}
