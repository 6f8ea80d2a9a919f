/*
 * Loops a tutorial demonstration of a slam followed by an underwater dash, using two character
 * animators made transparent. Start records the start position, applies the transparency and runs
 * the loop coroutine, which is cancelled with this object. Each pass resets the position, jumps
 * and slams with the banana animator, then swaps to the azura animator with a particle burst and a
 * water jet. It then dashes right and swims up to a fixed height before waiting and repeating.
 */
using DG.Tweening;
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class TutorialGhost_UnderwaterDash : MonoBehaviour
{
    [SerializeField] private Animator azura;
    [SerializeField] private Animator banana;
    [SerializeField] private Animator waterJet;
    [SerializeField] private ParticleSystem swapParticle;

    private Vector3 startPos;

    void Start()
    {
        startPos = transform.position;
        TutorialGhost_Main.SetSpriteTransparency(new GameObject[] { azura.gameObject, banana.gameObject });
        TutorialGhost_Main.SetParticleTransparency(swapParticle);

        Timing.RunCoroutine(SlamAndDash().CancelWith(gameObject));
    }

    private IEnumerator<float> SlamAndDash()
    {
        while (true)
        {
            // Resetting here undoes the previous pass's rise to y 16.5.
            transform.position = startPos;

            banana.gameObject.SetActive(true);
            azura.gameObject.SetActive(false);

            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);

            banana.SetBool("Jumping", true);
            // Each tween is awaited to completion, so animator changes line up with the movement.
            yield return Timing.WaitUntilDone(transform.DOJump(startPos + new Vector3(3f, 2f, 0f), 1.4f, 1, 0.75f).SetEase(Ease.Linear).WaitForCompletion());

            banana.SetBool("Jumping", false);
            banana.Play("Banana Slam");
            banana.SetBool("Slamming", true);
            // A short hop up 0.5 and back down, followed by a long drop of 13.5 units while
            // drifting 1.5 right.
            yield return Timing.WaitUntilDone(transform.DOJump(transform.position + new Vector3(0f, 0.5f, 0f), 0.1f, 1, 0.1f).SetEase(Ease.OutSine).WaitForCompletion());
            yield return Timing.WaitUntilDone(transform.DOJump(transform.position - new Vector3(0f, 0.5f, 0f), 0.1f, 1, 0.1f).SetEase(Ease.InSine).WaitForCompletion());
            yield return Timing.WaitUntilDone(transform.DOJump(transform.position - new Vector3(-1.5f, 13.5f, 0f), 1f, 1, 0.9f).SetEase(Ease.Linear).WaitForCompletion());

            swapParticle.Emit(10);
            banana.SetBool("Slamming", false);
            banana.Play("Idle");
            banana.gameObject.SetActive(false);
            azura.gameObject.SetActive(true);
            azura.Play("Azura_Dash");
            azura.SetBool("Dashing", true);
            waterJet.gameObject.SetActive(true);

            // The dash covers 8 units in 0.45 s.
            yield return Timing.WaitUntilDone(transform.DOMoveX(transform.position.x + 8f, 0.45f).SetEase(Ease.Linear).WaitForCompletion());

            waterJet.Play("End");
            // This tween is not awaited, so the glide runs alongside the climb below.
            transform.DOMoveX(transform.position.x + 6f, 0.6f).SetEase(Ease.OutSine);
            azura.Play("SwimUp");
            // DOMoveY targets an absolute y of 16.5, not an offset from the current position.
            yield return Timing.WaitUntilDone(transform.DOMoveY(16.5f, 2f).SetEase(Ease.InOutSine).WaitForCompletion());
            azura.Play("SwimIdle");

            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
        }
    }
}
