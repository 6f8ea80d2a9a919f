/*
 * While Pistachio is active and the player's current sprite is one of pistachioSprites, shows
 * the parasol object with its Animator off and gives it the paired frame from parasolSprites. The
 * parasol copies the player's flip and sits just in front of or behind the player. The first frame
 * that no longer matches after such a display hides the parasol again and turns its Animator back
 * on.
 */
using System.Collections.Generic;
using UnityEngine;

public class PistachioParasolIdle : MonoBehaviour
{
    [SerializeField] private Sprite[] pistachioSprites;
    [SerializeField] private Sprite[] parasolSprites;
    [SerializeField] private GameObject parasol;

    private bool didIdle;
    private Animator anim;
    private SpriteRenderer parasolSpriteRenderer;
    /// <summary>
    /// Built in Start by pairing the arrays by index, so parasolSprites needs at least as many
    /// entries; a repeated pistachio sprite keeps its last pairing.
    /// </summary>
    private Dictionary<Sprite, Sprite> sprites = new Dictionary<Sprite, Sprite>();

    void Start()
    {
        anim = parasol.GetComponent<Animator>();
        parasolSpriteRenderer = parasol.GetComponent<SpriteRenderer>();

        for (int i = 0; i < pistachioSprites.Length; i++)
        {
            sprites[pistachioSprites[i]] = parasolSprites[i];
        }
    }

    private void ResetParasol()
    {
        parasol.SetActive(false);
        didIdle = false;
        anim.enabled = true;
    }

    void LateUpdate()
    {
        if (Player.currentCharacter != (int)Character.Pistachio)
        {
            if (didIdle)
            {
                ResetParasol();
            }
            return;
        }

        if (ArrayExt.Contains(pistachioSprites, Player.instance.sprite.sprite))
        {
            didIdle = true;
            parasol.SetActive(true);
            anim.enabled = false;

            Sprite sprite = sprites[Player.instance.sprite.sprite];
            parasolSpriteRenderer.sprite = sprite;
            parasolSpriteRenderer.flipX = Player.instance.sprite.flipX;

            // These two parasol frames draw two sorting orders above the player; every other frame
            // draws one below.
            if (sprite.name == "PistachioParasol_4" || sprite.name == "PistachioParasol_5")
            {
                parasolSpriteRenderer.sortingOrder = Player.instance.sprite.sortingOrder + 2;
            }
            else
            {
                parasolSpriteRenderer.sortingOrder = Player.instance.sprite.sortingOrder - 1;
            }
        }
        else if (didIdle)
        {
            ResetParasol();
        }
    }
}
