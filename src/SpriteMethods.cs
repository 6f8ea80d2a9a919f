/*
 * Plays a short squash and stretch on a sprite: it scales to 0.8 by 1.2 over squishTime, then back
 * to normal in half that time, so 0.08 s then 0.04 s by default.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteMethods : MonoBehaviour {
    public static void SquishSpriteOnTurn(Transform sprite, float squishTime = 0.08f) {
        var sequence = DOTween.Sequence();

        sequence.Join(sprite.transform.DOScale(new Vector3(0.8f, 1.2f, 1), squishTime));
        sequence.Append(sprite.transform.DOScale(new Vector3(1, 1, 1), squishTime * 0.5f));

        sequence.Play();
    }
}
