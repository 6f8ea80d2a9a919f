/*
 * Activates the leaf particle object when a Player-tagged collider enters this trigger and the
 * object is inactive.
 */
using UnityEngine;

public class LeafParticleTrigger : MonoBehaviour
{
    [SerializeField] private GameObject leafParticles;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!leafParticles.activeInHierarchy && collision.CompareTag("Player"))
        {
            leafParticles.SetActive(true);
        }
    }
}
