/*
 * Loops a half-transparent cardinal demo of a plain rise followed by a double jump with the flame
 * twirl. The loop runs as an MEC coroutine cancelled with this GameObject.
 */
using DG.Tweening;
using MEC;
using System.Collections.Generic;
using UnityEngine;

public class TutorialGhost_DoubleJump : MonoBehaviour
{
    [SerializeField] private Animator cardinal, flameTwirlAnim;
    private Vector3 startPos;

    private void Start()
    {
        startPos = transform.position;
        TutorialGhost_Main.SetSpriteTransparency(new GameObject[] { cardinal.gameObject, flameTwirlAnim.gameObject });
        Timing.RunCoroutine(DoubleJump().CancelWith(gameObject));
    }

    /// <summary>
    /// Runs beside the second jump and ends the flame twirl 0.05 s in.
    /// </summary>
    private IEnumerator<float> DoubleJumpEnded()
    {
        yield return Timing.WaitForSeconds(0.05f);
        flameTwirlAnim.Play("End");
        cardinal.SetBool("DoubleJumped", false);
    }

    private IEnumerator<float> DoubleJump()
    {
        while (true)
        {
            transform.position = startPos;
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);

            cardinal.Play("Jump");
            cardinal.SetBool("Jumping", true);
            // The first rise uses DOMoveY with DOTween's default ease and lifts 4 units in 0.5 s.
            yield return Timing.WaitUntilDone(transform.DOMoveY(startPos.y + 4, 0.5f).WaitForCompletion(true));

            flameTwirlAnim.gameObject.SetActive(true);
            flameTwirlAnim.Play("Loop");
            cardinal.Play("DoubleJump");
            cardinal.SetBool("DoubleJumped", true);
            cardinal.SetBool("Jumping", false);
            cardinal.SetBool("Falling", true);
            Timing.RunCoroutine(DoubleJumpEnded().CancelWith(gameObject));
            // The target is 7 above startPos, so the second jump climbs 3 more with an arc height
            // of 2.
            yield return Timing.WaitUntilDone(transform.DOJump(startPos + Vector3.up * 7, 2, 1, 0.8f).SetEase(Ease.Linear).WaitForCompletion(true));

            cardinal.SetBool("Jumping", false);
            cardinal.SetBool("Falling", false);
            yield return Timing.WaitForSeconds(TutorialGhost_Main.waitTime);
        }
    }
}
