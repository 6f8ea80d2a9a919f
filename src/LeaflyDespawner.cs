/*
 * Destroys every object tagged Enemy whose collider enters this trigger.
 */
using UnityEngine;

public class LeaflyDespawner : MonoBehaviour {
    void OnTriggerEnter2D (Collider2D collision) {
        if (collision.CompareTag ("Enemy")) {
            Destroy (collision.gameObject);
        }
    }
}
