/*
 * Loops a half-transparent demo. The cardinal jumps and double-jumps, then a particle burst swaps
 * it for the azura, which dashes right with a water jet and eases down to a fixed landing point.
 * Start fades the sprites and particles, then runs the loop as an MEC coroutine cancelled with
 * this GameObject. Movement waits on DOTween tweens, and Animator bools are set beside each Play
 * call.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGhost_Combine1 : MonoBehaviour
{
    [SerializeField] private Animator azura, cardinal, flameTwirlAnim, waterJet;
    [SerializeField] private ParticleSystem swapParticle;
    private Vector3 startPos;

    private void Start()
    {
        startPos = transform.position;
        TutorialGhost_Main.SetSpriteTransparency(new GameObject[] { cardinal.gameObject, azura.gameObject, waterJet.gameObject, flameTwirlAnim.gameObject });
        TutorialGhost_Main.SetParticleTransparency(swapParticle);
        Timing.RunCoroutine(DoubleJumpAndDash().CancelWith(gameObject));
    }

    /// <summary>
    /// Runs beside the second jump: after 0.05 s it plays the twirl's End clip and clears
    /// DoubleJumped while the jump tween is still moving.
    /// </summary>
    private IEnumerator<float> DoubleJumpEnded()
    {
        yield return Timing.WaitForSeconds(0.05f);
        flameTwirlAnim.Play("End");
        cardinal.SetBool("DoubleJumped", false);
    }

    private IEnumerator<float> DoubleJumpAndDash()
    {
        while (true)
        {
            azura.gameObject.SetActive(false);
            cardinal.gameObject.SetActive(true);
            transform.position = startPos;

            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);

            // 1st Jump
            cardinal.Play("Jump");
            cardinal.SetBool("Jumping", true);
            // Both jump targets are offsets from startPos, so the second jump, to (9.5, 10), adds
            // 3 right and 4 up to the first, at (6.5, 6).
            yield return Timing.WaitUntilDone(transform.DOJump(startPos + new Vector3(6.5f, 6f, 0), 2, 1, 1f).SetEase(Ease.Linear).WaitForCompletion(true));

            // 2nd Jump
            flameTwirlAnim.gameObject.SetActive(true);
            flameTwirlAnim.Play("Loop");
            cardinal.Play("DoubleJump");
            cardinal.SetBool("DoubleJumped", true);
            cardinal.SetBool("Falling", true);
            cardinal.SetBool("Jumping", false);
            Timing.RunCoroutine(DoubleJumpEnded().CancelWith(gameObject));
            yield return Timing.WaitUntilDone(transform.DOJump(startPos + new Vector3(9.5f, 10f, 0), 2, 1, 1f).SetEase(Ease.Linear).WaitForCompletion(true));

            // Start Dash
            swapParticle.Emit(10);
            azura.gameObject.SetActive(true);
            cardinal.gameObject.SetActive(false);

            azura.SetBool("Dashing", true);
            azura.Play("Azura_Dash");

            waterJet.gameObject.SetActive(true);
            waterJet.Play("Start");

            // The dash distance is added to the current x, which is startPos.x + 9.5 after the
            // second jump, so the dash ends at startPos.x + 16.5.
            yield return Timing.WaitUntilDone(transform.DOMoveX(transform.position.x + 7f, 0.45f).SetEase(Ease.Linear).WaitForCompletion(true));

            // End Dash
            azura.SetBool("Dashing", false);
            azura.SetBool("Falling", true);
            azura.Play("Fall");
            waterJet.Play("End");
            // These two tweens are not awaited; the 0.28 s wait below matches their duration.
            // Their targets are absolute world coordinates, not offsets from startPos.
            transform.DOMoveX(470.5f, 0.28f).SetEase(Ease.OutSine);
            transform.DOMoveY(27.3f, 0.28f).SetEase(Ease.InSine);

            yield return Timing.WaitForSeconds(0.28f);
            azura.SetBool("Falling", false);
            azura.Play("Idle");
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
        }
    }
}
