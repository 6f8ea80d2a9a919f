/*
 * Loops a half-transparent demo in the reverse order of Combine1. The azura jumps and dashes with
 * a water jet, then a particle burst swaps it for the cardinal, which double-jumps to a fixed
 * height. Start fades the sprites and particles and starts the loop as an MEC coroutine cancelled
 * with this GameObject.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGhost_Combine2 : MonoBehaviour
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
            // Each pass restarts at startPos with the cardinal hidden and the azura shown, undoing
            // the swap from the previous pass.
            transform.position = startPos;
            cardinal.gameObject.SetActive(false);
            azura.gameObject.SetActive(true);

            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);

            // Start Dash
            azura.Play("Jump");
            azura.SetBool("Jumping", true);
            // The jump lands at startPos + (4, 3). The dash then runs to startPos.x + 12, 8 more
            // units in 0.65 s, and stays at that height.
            yield return Timing.WaitUntilDone(transform.DOJump(startPos + new Vector3(4, 3, 0), 1.25f, 1, 0.8f).SetEase(Ease.Linear).WaitForCompletion(true));
            azura.SetBool("Dashing", true);
            azura.Play("Azura_Dash");

            waterJet.gameObject.SetActive(true);
            waterJet.Play("Start");

            yield return Timing.WaitUntilDone(transform.DOMoveX((startPos.x + 12), 0.65f).SetEase(Ease.Linear).WaitForCompletion(true));
            waterJet.gameObject.SetActive(false);

            // First Double Jump
            swapParticle.Emit(10);
            azura.gameObject.SetActive(false);
            cardinal.gameObject.SetActive(true);
            flameTwirlAnim.gameObject.SetActive(true);
            flameTwirlAnim.Play("Loop");
            cardinal.Play("DoubleJump");
            cardinal.SetBool("DoubleJumped", true);
            cardinal.SetBool("Falling", true);
            Timing.RunCoroutine(DoubleJumpEnded().CancelWith(gameObject));

            // Moves 2 right of the dash end, to startPos.x + 14, and up to an absolute height of
            // 36.435 whatever startPos is.
            yield return Timing.WaitUntilDone(transform.DOJump(new Vector3(transform.position.x + 2f, 36.435f, transform.position.z), 2, 1, 1f).SetEase(Ease.Linear).WaitForCompletion(true));
            cardinal.SetBool("Falling", false);
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
        }
    }
}
