/*
 * Offsets the Grass animation's start phase by local x, so tufts sway out of step.
 */
using UnityEngine;

public class WavyGrass : MonoBehaviour
{
    private void Start()
    {
        Animator animator = GetComponent<Animator>();
        // The result is from 0 up to just under 1; for example, x = 23.5 gives 0.35.
        float inflation_Delay = Mathf.Abs(transform.localPosition.x % 10) * 0.1f;
        animator.PlayAtNormalizedTime("Grass", inflation_Delay);
    }
}
