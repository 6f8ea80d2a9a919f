/*
 * Spawns the parent BrambleBopper the first time an object tagged Player enters this trigger.
 */
using UnityEngine;

public class BrambleBopperSpawnTrigger : MonoBehaviour
{
    bool used;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!used && collision.tag == "Player")
        {
            used = true;
            GetComponentInParent<BrambleBopper>().SpawnEnemy();
        }
    }
}
