/*
 * Loops a shorter ghost demo of Pistachio stab-bouncing: a jump forward into the stab, two bounces
 * at ground level, one higher bounce, then a final jump to a fixed world point before idling and
 * restarting. StartStab runs alongside the first jump and switches to the stab pose partway
 * through it. Update flips between the stab-up and stab-down animations as the vertical direction
 * changes, and during the final jump it switches to a plain fall once the ghost starts descending.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MEC;
using UnityEngine;

public class TutorialGhost_PistachioStab : MonoBehaviour
{
    [SerializeField] private Animator pistachio;
    [SerializeField] private GameObject pow;
    private Vector3 startPos;
    /// <summary>
    /// final is true only during the last jump, which tells Update to use the fall animation on the
    /// way down.
    /// </summary>
    private bool stabbing, final;
    private float lastY;
    private int lastDir;

    private void Start()
    {
        startPos = transform.position;
        TutorialGhost_Main.SetSpriteTransparency(new GameObject[] { pistachio.gameObject, pow });
        Timing.RunCoroutine(PistachioStab().CancelWith(gameObject));
    }

    private IEnumerator<float> StartStab()
    {
        yield return Timing.WaitForSeconds(0.4f);
        
        pistachio.SetBool("ParasolStabbing", true);
        pistachio.SetBool("Falling", true);
        pistachio.Play("ParasolStabDown");
        // The sprite is raised 0.321 to fit the stab pose; Update puts it back to zero for the
        // final fall.
        pistachio.transform.localPosition = new Vector2(0, 0.321f);
        stabbing = true;
    }
    
    private void Pow()
    {
        GameObject powClone = Instantiate(pow);
        powClone.transform.position = pow.transform.position;
        powClone.SetActive(true);
        Destroy(powClone, 0.07f);
    }

    private IEnumerator<float> PistachioStab()
    {
        while (true)
        {
            transform.position = startPos;
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
            pistachio.SetBool("Jumping", true);
            pistachio.Play("Jump");
            // Run separately, so the pose changes 0.4 s into the 1 s jump, just before its peak.
            Timing.RunCoroutine(StartStab().CancelWith(gameObject));
            // Jump 3 right to half a unit below the start height, with a peak of 3.
            yield return Timing.WaitUntilDone(transform.DOJump(transform.position + Vector3.right * 3f - Vector3.up * 0.5f, 3f, 1, 1f).SetEase(Ease.Linear).WaitForCompletion());

            Pow();
            
            for (int i = 0; i < 2; i++)
            {
                // The bounces land at the same height as the first jump, 0.5 below startPos.
                Vector3 moveTo = new Vector3(transform.position.x + 3f, startPos.y - 0.5f, 0f);
                yield return Timing.WaitUntilDone(transform.DOJump(moveTo, 2f, 1, 0.75f).SetEase(Ease.Linear).WaitForCompletion());
                Pow();
            }
            
            yield return Timing.WaitUntilDone(transform.DOJump(transform.position + new Vector3(3f, 1.75f), 2f, 1, 0.75f).SetEase(Ease.Linear).WaitForCompletion());
            
            Pow();
            final = true;
            
            // A fixed world target, so this final jump depends on where the object sits in the
            // scene.
            yield return Timing.WaitUntilDone(transform.DOJump(new Vector3(-10f, 175f, 0f), 1.5f, 1, 0.75f).SetEase(Ease.Linear).WaitForCompletion());
            // stabbing is cleared only after the final landing, so Update stops replaying
            // animations over Idle.
            stabbing = false;
            final = false;
            pistachio.SetBool("Falling", false);
            pistachio.Play("Idle");
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
        }
    }

    private void Update()
    {
        if (stabbing)
        {
            int direction = (int)Mathf.Sign(transform.position.y - lastY);
            if (lastDir != direction)
            {
                // On the final jump's descent, the stab pose is dropped for a plain fall and the
                // sprite offset is reset.
                if (final && direction < 0)
                {
                    pistachio.SetBool("Jumping", false);
                    pistachio.SetBool("ParasolStabbing", false);
                    pistachio.Play("Fall");
                    pistachio.transform.localPosition = Vector2.zero;
                    return;
                }
                else if (direction > 0)
                {
                    pistachio.Play("ParasolStabUp");
                }
                else
                {
                    pistachio.Play("ParasolStabDown");
                }
            }
            lastDir = direction;
            lastY = transform.position.y;
        }
    }
}
