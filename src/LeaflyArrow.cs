/*
 * Shows the arrow sprite only while the parent LeaflyAINew has a moveSpeed above zero.
 */
using MEC;
using UnityEngine;

public class LeaflyArrow : MonoBehaviour
{
    LeaflyAINew leaflyAI;
    SpriteRenderer arrow;

    private void Start()
    {
        leaflyAI = GetComponentInParent<LeaflyAINew>();
        arrow = GetComponent<SpriteRenderer>();
    }

    private void LateUpdate()
    {
        // With no parent LeaflyAINew, the sprite keeps whatever enabled state it already has.
        if (leaflyAI)
        {
            arrow.enabled = leaflyAI.moveSpeed > 0;
        }
    }
}
