/*
 * Calls the linked kill-enemies minigame's ResetMinigame when an object tagged Player enters this
 * trigger.
 */
using UnityEngine;

public class Minigame_KillEnemies_ResetTrigger : MonoBehaviour
{
    [SerializeField] private Minigame_KillEnemies minigame;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            minigame.ResetMinigame();
        }
    }
}
