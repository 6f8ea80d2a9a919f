/*
 * Keeps one background object alive across scene loads and, while setHeight is on, pins its y to
 * the stored height every frame. Start adopts the first instance, destroys any later duplicate and
 * registers a level-cleanup action that destroys the object. SetHeight moves the object and can
 * also zero the local y of each child.
 */
using UnityEngine;

public class BackgroundMain : MonoBehaviour
{
    public static BackgroundMain instance;

    public bool setHeight = true;
    public float height;

    void Start()
    {
        // A zero height is treated as unset, so the current y is adopted; for example, height 0 at
        // y 3.5 becomes 3.5.
        if (Mathf.Abs(height) <= 0f)
                height = transform.position.y;

        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
            // Returning here keeps a duplicate from registering its own cleanup action.
            return;
        }

        // ADD TO CLEANUP
        CleanUpLevel.AppendAction(CleanUp);
    }

    public void SetHeight(float newHeight, bool resetChildHeight = false)
    {
        height = newHeight;
        transform.position = new Vector3(transform.position.x, newHeight, transform.position.z);

        if (resetChildHeight)
        {
            // Only direct children are reset, and each one's BackgroundScroller is asked to reset
            // its own height as well.
            foreach (Transform child in transform)
            {
                child.localPosition = new Vector2(child.localPosition.x, 0f);
                child.GetComponent<BackgroundScroller>().ResetHeight();
            }
        }
    }

    private void CleanUp()
    {
        if (gameObject)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        if (setHeight)
        {
            transform.position = new Vector3(transform.position.x, height, transform.position.z);
        }
    }
}
