/*
 * Fades out a sprite that copies the player's horizontal flip: Start begins a DOTween alpha fade
 * to zero over 0.25 s and destroys the GameObject after 0.4 s. An optional first child sprite
 * copies the main sprite's color every Update so it fades in step, and its presence makes the main
 * sprite show only inside a mask. While the player swims, the effect draws on the BehindGround
 * layer, one order below the player sprite.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class SlamDashEffect : MonoBehaviour
{
    private SpriteRenderer bananaSprite;

    private SpriteRenderer hatSprite;

    void Start()
    {
        bananaSprite = GetComponent<SpriteRenderer>();
        if (bananaSprite.transform.childCount > 0)
        {
            hatSprite = bananaSprite.transform.GetChild(0).GetComponent<SpriteRenderer>();
        }
        bananaSprite.flipX = Player.instance.sprite.flipX;
        StartCoroutine(DoEffect());
        if (hatSprite)
        {
            bananaSprite.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
        }
        if (Player.instance.swimming)
        {
            bananaSprite.sortingLayerName = "BehindGround";
            bananaSprite.sortingOrder = Player.instance.sprite.sortingOrder - 1;
        }
    }

    IEnumerator DoEffect()
    {
        bananaSprite.DOColor(new Color(1, 1, 1, 0), 0.25f);
        yield return new WaitForSeconds(0.4f);
        Destroy(gameObject);
    }

    void Update()
    {
        if (hatSprite)
        {
            hatSprite.color = bananaSprite.color;
        }
    }
}
