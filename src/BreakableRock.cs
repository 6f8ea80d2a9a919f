/*
 * Makes a rock that breaks when the player touches it while sliding from the side, slamming while
 * its collision object is off, air kicking or dashing. Breaking turns off the solid collision
 * object, plays particles, the break animation and a sound, and destroys the rock two seconds
 * later. A static list of rocks lets other code switch every rock's collision object on or off
 * together. Each rock's Awake clears the list and its Start adds the rock back.
 */
using System.Collections.Generic;
using UnityEngine;

public class BreakableRock : MonoBehaviour
{
    [SerializeField] private bool behindWater;
    public GameObject collision;

    private ParticleSystem poofParticle;
    private SpriteRenderer sprite;
    private Animator anim;

    private bool broken;

    private static List<BreakableRock> rocksInLevel = new List<BreakableRock>();

    public static void SetRockCollisionsActive(bool active)
    {
        for (int i = 0; i < rocksInLevel.Count; i++)
        {
            rocksInLevel[i].collision.SetActive(active);
        }
    }

    public void DisableAfterAnim()
    {
        sprite.enabled = false;
    }

    private void Awake()
    {
        rocksInLevel.Clear();
    }

    private void Start()
    {
        sprite = GetComponent<SpriteRenderer>();
        anim = GetComponent<Animator>();
        poofParticle = GetComponentInChildren<ParticleSystem>();

        if (behindWater)
        {
            sprite.sortingLayerName = "BehindGround";
            sprite.sortingOrder = -9;
        }

        rocksInLevel.Add(this);
    }

    private void Break()
    {
        broken = true;
        collision.SetActive(false);
        poofParticle.Emit(3);
        anim.SetBool("Break", true);
        // Moves the rock to layer 0 (Default) right away, while the object lingers for its break
        // animation.
        gameObject.layer = 0;
        AudioManager.instance.PlaySound(SoundEffects.Objects, "RockBreak", false, 0, 1);
        Player.instance.SlidePause();

        // Taken out of the shared list before the delayed Destroy, so SetRockCollisionsActive
        // never reaches a destroyed rock.
        rocksInLevel.Remove(this);
        Destroy(gameObject, 2);
    }

    private bool PlayerAbove()
    {
        return Player.instance.controller.raycastOrigins.bottomLeft.y > transform.position.y;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (!broken && other.gameObject.CompareTag("Player"))
        {
            // && binds tighter than ||, so "not above" applies only to sliding and "collision
            // inactive" only to slamming.
            if ((Player.instance.sliding && !PlayerAbove() || Player.instance.slamming && !collision.activeSelf || Player.instance.airKicking || Player.instance.dashing))
            {
                Break();
            }
        }
    }
}
