/*
 * Makes the sign squash and hop over and over while its parent Interact has canActivate false, and
 * holds still while it is true.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class TutorialSign : MonoBehaviour
{
    Interact interact;

    private void Start()
    {
        interact = GetComponentInParent<Interact>();
        Timing.RunCoroutine(JumpUp().CancelWith(gameObject));
    }

    IEnumerator<float> JumpUp()
    {
        while (true)
        {
            if (interact.canActivate)
            {
                // In MEC, negative infinity waits one frame, so the check repeats every frame.
                yield return float.NegativeInfinity;
            }
            else
            {
                transform.DOScale(new Vector3(1.1f, 0.94f, 1f), 0.5f).SetEase(Ease.OutQuad);
                transform.DOLocalMoveY(-0.05f, 1f).SetEase(Ease.OutQuad);
                yield return Timing.WaitForSeconds(0.6f);
                // Checked again after the squash. If activation is now possible, it waits out the
                // rest of the 1 s dip (0.6 + 0.35 s) and eases back to rest instead of hopping.
                if (interact.canActivate)
                {
                    yield return Timing.WaitForSeconds(0.35f);
                    transform.DOLocalMoveY(0, 0.2f);
                    transform.DOScale(new Vector3(1, 1, 1f), 0.2f).SetEase(Ease.Linear);
                }
                else
                {
                    transform.DOScale(new Vector3(0.9f, 1.1f, 1f), 0.1f).SetEase(Ease.Linear);
                    transform.DOScale(new Vector3(1, 1, 1f), 0.2f).SetEase(Ease.Linear).SetDelay(0.1f);
                    yield return Timing.WaitUntilDone(transform.DOLocalMoveY(0.5f, 0.7f).SetEase(Ease.OutQuad).WaitForCompletion(true));
                    transform.DOLocalMoveY(0.0f, 0.7f).SetEase(Ease.OutBounce);
                    // The 1.4 s covers the 0.7 s bounce down plus a 0.7 s pause before the next
                    // check.
                    yield return Timing.WaitForSeconds(1.4f);
                }
            }
        }
    }
}
