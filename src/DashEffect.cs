/*
 * Fades a blur on a dash sprite and then removes the sprite. The material is cloned so the fade
 * changes only this instance. The blur size tweens from 30 to 0 over 0.35 s. The sprite faces the
 * player's moveDirection, and the clone and object are destroyed after 0.5 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class DashEffect : MonoBehaviour
{
    [SerializeField] Material blurMaterial;

    private SpriteRenderer azuraSprite;
    private SpriteRenderer hatSprite;

    private Material materialClone;

    void Start()
    {
        materialClone = Instantiate(blurMaterial);
        azuraSprite = GetComponent<SpriteRenderer>();
        azuraSprite.material = materialClone;

        materialClone.SetFloat("_Size", 30f);

        // Turned 180° about z when the player moves left.
        transform.rotation = Quaternion.Euler(0f, 0f, Player.instance.moveDirection < 0 ? 180 : 0);

        StartCoroutine(DoEffect());
    }

    IEnumerator DoEffect()
    {
        materialClone.DOFloat(0f, "_Size", .35f);
        // Waits past the 0.35 s tween so the fade finishes before destruction.
        yield return new WaitForSeconds(0.5f);
        Destroy(materialClone);
        Destroy(gameObject);
    }

}
