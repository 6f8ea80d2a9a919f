/*
 * Turns the assigned chunk on or off according to whether the player's rigidbody position lies
 * inside this object's box collider. The check runs one frame after Start, whenever the player
 * leaves the trigger, and every 0.2 seconds in LateUpdate.
 */
using UnityEngine;
using MEC;
using System.Collections.Generic;

public class ChunkTrigger : MonoBehaviour
{
    [SerializeField] private GameObject chunk;

    private const float checkEverySecond = 0.2f;
    private float t;
    private BoxCollider2D box;

    private void Start()
    {
        box = GetComponent<BoxCollider2D>();

        Timing.RunCoroutine(_Start().CancelWith(gameObject));
    }

    private IEnumerator<float> _Start()
    {
        yield return Timing.WaitForOneFrame;
        chunk.SetActive(Utility.BoxColliderContainsIntPoint(box, Player.instance.rb.position));
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            chunk.SetActive(Utility.BoxColliderContainsIntPoint(box, Player.instance.rb.position));
        }
    }

    private void LateUpdate()
    {
        t += Time.deltaTime;

        if(t > checkEverySecond)
        {
            // Resetting to zero rather than subtracting drops any overshoot, so the periodic
            // checks are always more than 0.2 seconds apart.
            t = 0;
            chunk.SetActive(Utility.BoxColliderContainsIntPoint(box, Player.instance.rb.position));
        }
    }
}
