/*
 * Spawns leafly copies at its own position and sets each one up as a leaf-carrier with zero walk
 * speed that starts moving at once. It has three modes: a continuous stream while enabled, a
 * one-time prewarm of three leaflies already spread along their path, and a single spawn the first
 * time the player enters the trigger. Disabling the spawner destroys the most recently spawned
 * leafly.
 */
using System.Collections;
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class LeaflySpawner : MonoBehaviour {
    [SerializeField] private GameObject enemyToSpawn;
    [SerializeField] private bool spawnWithLeaf = true;
    [SerializeField] private bool continuousSpawn = true;
    [SerializeField] private float distanceBetween = 4f;
    [SerializeField] private int faceDirection = -1;
    [SerializeField] private int gravityWithLeaf = -2;
    [SerializeField] private bool prewarm;

    private int leafliesOnPrewarm = 3;
    private bool spawned;
    private bool prewarmed;
    private LeaflyAINew latestLeafly;

    /// <summary>
    /// The wait is distanceBetween / |gravityWithLeaf| seconds. With 4 and -2 that is 2 seconds,
    /// and because each leafly falls 2 units per second, neighbours end up about 4 units apart.
    /// </summary>
    private IEnumerator SpawnOverTime () {
        yield return new WaitForEndOfFrame ();
        while (gameObject.activeInHierarchy) {
            latestLeafly = SpawnLeafly ();
            var secondsPerUnit = 1 / Mathf.Abs (latestLeafly.gravityWithLeaf);
            yield return new WaitForSeconds (distanceBetween * secondsPerUnit);
        }
    }

    /// <summary>
    /// After one MEC tick, places leafly i at i*distanceBetween in the direction of gravity. With
    /// -2 and 4, the three sit 4, 8 and 12 units below, as if they had already been falling. The
    /// prewarmed flag limits this to once.
    /// </summary>
    private IEnumerator<float> Prewarm () {
        yield return float.NegativeInfinity;
        if (gameObject.activeInHierarchy && !prewarmed) {
            prewarmed = true;
            for (int i = 1; i <= leafliesOnPrewarm; i++) {
                var leafly = SpawnLeafly ();
                leafly.transform.position += Vector3.up * Mathf.Sign (gravityWithLeaf) * i * distanceBetween;
            }
        }
    }

    private void OnDisable () {
        if (latestLeafly != null) {
            Destroy (latestLeafly.gameObject);
        }
    }

    private void OnEnable () {
        if (continuousSpawn) {
            StartCoroutine (SpawnOverTime ());
        }
        if (prewarm) {
            Timing.RunCoroutine (Prewarm ().CancelWith (gameObject));
        }
    }

    /// <summary>
    /// moveSpeed 0 means the leafly only drifts vertically. Its parent is this spawner's parent
    /// rather than the spawner, so disabling the spawner does not disable it.
    /// </summary>
    private LeaflyAINew SpawnLeafly () {
        var newLeafly = Instantiate (enemyToSpawn, transform.position, Quaternion.identity);
        var ai = newLeafly.GetComponent<LeaflyAINew> ();

        ai.spawnWithLeaf = spawnWithLeaf;
        ai.leafFloatWhenOnScreen = false;
        ai.moveSpeed = 0;
        ai.gravityWithLeaf = gravityWithLeaf;
        ai.transform.parent = transform.parent;

        if (faceDirection == 1) {
            newLeafly.GetComponentInChildren<SpriteRenderer> ().flipX = true;
        }
        return ai;
    }

    /// <summary>
    /// Spawns one leafly the first time the player enters, even when continuous spawning is also
    /// on.
    /// </summary>
    private void OnTriggerEnter2D (Collider2D collision) {
        if (collision.CompareTag ("Player") && !spawned) {
            spawned = true;
            SpawnLeafly ();
        }
    }
}
