using UnityEngine;

public class FlatheadBopperTrigger : MonoBehaviour
{
    [SerializeField] private FlatheadBopperAI main;
    private BoxCollider2D box;

    private void Start()
    {
        box = GetComponent<BoxCollider2D>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            main.playerAbove = true;
        }
    }

    //The flathead has a small snag where I use its box-collider to make sure it doesn't make its bottom buffer into the ceiling,
    //so this just checks to make sure the player has really left what will be instantly colliding with the flathead's box-collider.
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player") && !Utility.BoxColliderContainsPoint(box, collision.transform.position))
        {
            main.playerAbove = false;
        }
    }
}
