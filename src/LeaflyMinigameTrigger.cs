using UnityEngine;

// This script resets the minigame once the player enters its trigger.

public class LeaflyMinigameTrigger : MonoBehaviour
{
    [SerializeField] private MinigameMain leaflyMinigame;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            leaflyMinigame.ResetMinigame();
        }
    }
}
