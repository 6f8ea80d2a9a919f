/*
 * Spawns a row of decorative birds from its first child and sends them flying when the player
 * enters its trigger. Start reuses the template for the first bird and clones it for the rest,
 * spacing them along x. The trigger then runs a coroutine that calls FlyAway on each bird after a
 * short random delay, and the alerted flag limits this to one time.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class BirdDecorationMaster : MonoBehaviour
{
    [SerializeField] [Range(0, 6)] private int nBirds = 1;
    private float distBetweenBirds = 0.8f;

    [HideInInspector] public bool alerted = false;

    private BirdDecorations[] birds;

    private void Start()
    {
        Transform template = transform.GetChild(0);
        // The row starts half its nominal width left of the center. For example, with 3 birds the
        // start is -(0.8*3)*0.5 = -1.2, giving offsets of about -1.2, -0.4 and 0.4, plus jitter.
        float horizontalPos = nBirds == 1 ? 0 : -(distBetweenBirds * nBirds) * 0.5f;
        horizontalPos = transform.position.x + horizontalPos;

        birds = new BirdDecorations[nBirds];
        for (int i = 0; i < birds.Length; i++)
        {
            GameObject newBird;
            if (i == 0)
            {
                newBird = template.gameObject;
            }
            else
            {
                newBird = Instantiate(template.gameObject, transform);
            }
            Rigidbody2D birdBody = newBird.GetComponent<Rigidbody2D>();
            birdBody.position = new Vector2(horizontalPos, birdBody.position.y);

            // An extra random gap of up to 0.2 keeps the spacing uneven.
            horizontalPos += distBetweenBirds + Random.Range(0f, 0.2f);

            birds[i] = newBird.GetComponent<BirdDecorations>();
            // Every bird takes the master's x as its home, so idle wandering stays bounded around
            // the group center.
            birds[i].startPos.x = transform.position.x;
        }
    }

    private IEnumerator<float> TriggerBirds(Collider2D collision)
    {
        for (int i = 0; i < birds.Length; i++)
        {
            birds[i].FlyAway(collision);
            yield return Timing.WaitForSeconds(Random.Range(0f, 0.1f));
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!alerted && collision.CompareTag("Player"))
        {
            alerted = true;
            if (birds == null)
            {
                // If Start has not filled the array yet, the whole decoration is removed instead.
                Destroy(gameObject);
                return;
            }
            // CancelWith stops the staggered launch if this object is destroyed partway through.
            Timing.RunCoroutine(TriggerBirds(collision).CancelWith(gameObject));
        }
    }
}
