/*
 * Loops a half-transparent azura demo. The azura jumps straight up, dashes right with a water jet
 * and eases back down to its starting height. The loop runs as an MEC coroutine cancelled with
 * this GameObject.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGhost_Dash : MonoBehaviour
{
    [SerializeField] private Animator azura, waterJet;
    private Vector3 startPos;

    private void Start()
    {
        startPos = transform.position;
        TutorialGhost_Main.SetSpriteTransparency(new GameObject[] { azura.gameObject, waterJet.gameObject });
        Timing.RunCoroutine(Dash().CancelWith(gameObject));
    }

    private IEnumerator<float> Dash()
    {
        while (true)
        {
            // Resets the position on every pass, because each pass ends 11.5 right of the start.
            transform.position = startPos;
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);

            azura.SetBool("Jumping", true);
            azura.Play("Jump");
            // Rises 3 units straight up in 0.75 s.
            yield return Timing.WaitUntilDone(transform.DOJump(transform.position + Vector3.up * 3, 1, 1, 0.75f).SetEase(Ease.Linear).WaitForCompletion(true));
            azura.SetBool("Dashing", true);
            azura.SetBool("Jumping", false);
            azura.Play("Azura_Dash");

            waterJet.gameObject.SetActive(true);
            waterJet.Play("Start");

            // The dash ends 9.5 right of startPos.
            yield return Timing.WaitUntilDone(transform.DOMoveX((startPos.x + 9.5f), 0.45f).SetEase(Ease.Linear).WaitForCompletion(true));
            waterJet.Play("End");

            azura.SetBool("Dashing", false);
            azura.SetBool("Falling", true);
            azura.Play("Fall");
            // These tweens are not awaited; the 0.4 s wait below matches them. They land at
            // startPos.x + 11.5 on the starting height.
            transform.DOMoveX(transform.position.x + 2, 0.4f).SetEase(Ease.OutSine);
            transform.DOMoveY(startPos.y, 0.4f).SetEase(Ease.InSine);

            yield return Timing.WaitForSeconds(0.4f);
            azura.SetBool("Falling", false);
            azura.Play("Idle");

            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
        }
    }
}
