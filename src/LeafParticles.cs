/*
 * Each time it is enabled, moves to the player and becomes its child.
 */
using UnityEngine;

public class LeafParticles : MonoBehaviour
{
    private void OnEnable()
    {
        transform.position = Player.instance.transform.position;
        transform.parent = Player.instance.transform;
    }
}
