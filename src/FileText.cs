/*
 * Each frame copies the linked image's alpha onto this label while keeping the label's own colour,
 * so both fade together.
 */
using UnityEngine;
using UnityEngine.UI;

public class FileText : MonoBehaviour
{
    [SerializeField]
    private Image image;

    private Text text;

    // Start is called before the first frame update
    private void Start()
    {
        text = GetComponent<Text>();
    }

    // Update is called once per frame
    private void Update()
    {
        text.color = new Color(text.color.r, text.color.g, text.color.b, image.color.a);
    }
}
