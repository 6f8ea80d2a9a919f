using UnityEngine;

public class TitleTextEffect : MonoBehaviour
{
    RectTransform text;
    [SerializeField]
    int dir = 1;
    Vector2 startPosition;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<RectTransform>();
        startPosition = text.anchoredPosition;
    }

    // Update is called once per frame
    void Update()
    {
        // Bob text up and down
        text.anchoredPosition = new Vector2(startPosition.x, startPosition.y + Mathf.Sin(Time.time * 4) * 4 * dir);

        float scaleX = (Mathf.Sin(Time.time * 4 + 1.6f) * 0.1f + 1) * dir;
        text.localScale = new Vector3(1, scaleX, 1);
    }
}
