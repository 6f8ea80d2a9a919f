/*
 * Starts the parent BrambleBopperNEW's growth the first time the player enters. For instantly
 * spawned enemies, the trigger destroys itself at Start.
 */
using UnityEngine;

public class BrambleBopperSpawnTriggerNEW : MonoBehaviour
{
    bool used;
    BrambleBopperNEW main;

    void Start()
    {
        main = GetComponentInParent<BrambleBopperNEW>();

        if (main.instantSpawn)
        {
            Destroy(gameObject);
        }
    }
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!used && main && !main.instantSpawn && collision.CompareTag("Player"))
        {
            used = true;
            main.SpawnEnemy();
        }
    }
}
