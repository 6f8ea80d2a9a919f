/*
 * A leaf pile, snapped to the ground at Start, that spawns one seedle as its child the first time
 * the player enters its trigger, shaking and throwing 15 leaf particles. setup blocks spawning
 * until the pile has been positioned.
 */
using UnityEngine;

public class SeedleSpawner : MonoBehaviour
{
    [SerializeField] private GameObject seedle;
    [SerializeField] private ParticleSystem leafParticle;
    /// <summary>
    /// A negative value keeps the prefab's moveSpeed; zero or more overrides it.
    /// </summary>
    [HideInInspector] public float seedleSpeed = -1;

    private bool spawnedSeedle;
    private bool setup;
    private Animator anim;

    private void Start() {
        anim = GetComponentInChildren<Animator>();
        transform.PositionOnGround(GetComponent<BoxCollider2D>(), 1, false, true);
        setup = true;
    }

    private void SpawnSeedle() {
        spawnedSeedle = true;
        anim.SetBool("Shaking", true);
        leafParticle.Emit(15);
        GameObject newSeedle = Instantiate(seedle, new Vector2(transform.position.x, transform.position.y), Quaternion.identity, transform);
        if (seedleSpeed >= 0)
            newSeedle.GetComponent<SeedleAI>().moveSpeed = seedleSpeed;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!spawnedSeedle && setup && collision.CompareTag("Player"))
        {
            SpawnSeedle();
        }
    }
}
