/*
 * Loops a half-transparent demo in which the azura jumps straight up, dashes right with a water
 * jet and drifts down. A particle burst then swaps it for the cardinal, which double-jumps to a
 * fixed world point. Start fades the sprites and particles and runs the loop as an MEC coroutine
 * cancelled with this GameObject.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGhost_Combine3 : MonoBehaviour
{
    [SerializeField] private Animator azura, cardinal, flameTwirlAnim, waterJet;
    [SerializeField] private ParticleSystem swapParticle;
    private Vector3 startPos;

    private void Start()
    {
        startPos = transform.position;
        TutorialGhost_Main.SetSpriteTransparency(new GameObject[] { cardinal.gameObject, azura.gameObject, waterJet.gameObject, flameTwirlAnim.gameObject });
        TutorialGhost_Main.SetParticleTransparency(swapParticle);
        Timing.RunCoroutine(DashAndDoubleJump().CancelWith(gameObject));
    }

    /// <summary>
    /// Runs beside the double jump and ends the flame twirl 0.05 s in.
    /// </summary>
    private IEnumerator<float> DoubleJumpEnded()
    {
        yield return Timing.WaitForSeconds(0.05f);
        flameTwirlAnim.Play("End");
        cardinal.SetBool("DoubleJumped", false);
    }

    private IEnumerator<float> DashAndDoubleJump()
    {
        while (true)
        {
            transform.position = startPos;
            cardinal.gameObject.SetActive(false);
            azura.gameObject.SetActive(true);

            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);

            // Start Dash
            azura.SetBool("Jumping", true);
            azura.Play("Jump");
            // Rises 4 units straight up in 0.75 s, since the jump target has the same x.
            yield return Timing.WaitUntilDone(transform.DOJump(transform.position + Vector3.up * 4, 2, 1, 0.75f).SetEase(Ease.Linear).WaitForCompletion(true));
            azura.SetBool("Dashing", true);
            azura.SetBool("Jumping", false);
            azura.Play("Azura_Dash");

            waterJet.gameObject.SetActive(true);
            waterJet.Play("Start");

            // The dash target comes from startPos, so the dash ends 9.5 right of the start
            // whatever the jump did.
            yield return Timing.WaitUntilDone(transform.DOMoveX((startPos.x + 9.5f), 0.45f).SetEase(Ease.Linear).WaitForCompletion(true));
            waterJet.Play("End");

            azura.SetBool("Dashing", false);
            azura.SetBool("Falling", true);
            azura.Play("Fall");
            // These tweens are not awaited; the 0.4 s wait matches them. They work from the
            // post-dash position, so the fall ends at startPos + (11.5, 2).
            transform.DOMoveX(transform.position.x + 2, 0.4f).SetEase(Ease.OutSine);
            transform.DOMoveY(transform.position.y - 2, 0.4f).SetEase(Ease.InSine);

            yield return Timing.WaitForSeconds(0.4f);

            // First Double Jump
            swapParticle.Emit(10);
            azura.gameObject.SetActive(false);

            azura.SetBool("Falling", false);
            azura.SetBool("Dashing", false);
            cardinal.gameObject.SetActive(true);
            flameTwirlAnim.gameObject.SetActive(true);
            flameTwirlAnim.Play("Loop");
            cardinal.Play("DoubleJump");
            cardinal.SetBool("DoubleJumped", true);
            cardinal.SetBool("Falling", true);
            Timing.RunCoroutine(DoubleJumpEnded().CancelWith(gameObject));
            // The landing point is absolute and also sets z to 0, with a 3.5 arc height over 1 s.
            yield return Timing.WaitUntilDone(transform.DOJump(new Vector3(538.2f, 48, 0), 3.5f, 1, 1f).SetEase(Ease.Linear).WaitForCompletion(true));

            cardinal.SetBool("Falling", false);
            cardinal.Play("Idle");
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
        }
    }
}
