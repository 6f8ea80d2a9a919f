/*
 * Hurts the player on touching a stalk segment, unless a parasol stab landing above the segment
 * bounces them instead, and moves the segment between layers 9 and 8 as the player's stab state
 * changes.
 */
using UnityEngine;

public class BrambleBopperDamage : MonoBehaviour
{
  public bool isFirstSegment;
  BrambleBopperNEW main;

  void Start()
  {
    main = GetComponentInParent<BrambleBopperNEW>();
  }

  /// <summary>
  /// The first segment spares the player only when they are sliding and the parent's root animation
  /// has played; any other segment always deals damage.
  /// </summary>
  void OnTrigger(Collider2D collision)
  {
    if (collision.CompareTag("Player") && !main.dead)
    {
      // If player is in the air and is above custom location
      if (Player.instance.parasolStabbing && Player.instance.CheckIfStabIsAbovePosition(transform.position.y + .25f))
      {
        // Bounce the player's parasol
        Player.instance.main["ParasolBounce"].Invoke();
      }
      else if
      (
        !isFirstSegment ||
        (isFirstSegment && !Player.instance.sliding) ||
        (isFirstSegment && !main.rootAnimPlayed)
      )
        Player.instance.TakeDamage(transform.position, false, false);
    }
  }

  bool isCollision = true;

  void Update()
  {
    // isCollision records the layer last set, so the layer is only written when the stab state
    // flips.
    if(Player.instance.parasolStabbing && isCollision)
    {
      // Change my layer to ParasolHitOnly
      gameObject.layer = 9;
      isCollision = false;
    }

    else if (!Player.instance.parasolStabbing && !isCollision)
    {
      gameObject.layer = 8;
      isCollision = true;
    }
  }

  void OnTriggerEnter2D(Collider2D collision)
  {
    OnTrigger(collision);
  }

  void OnTriggerStay2D(Collider2D collision)
  {
    OnTrigger(collision);
  }

  /// <summary>
  /// Solid contacts go through the same check as trigger contacts.
  /// </summary>
  void OnCollisionStay2D(Collision2D collision)
  {
    OnTrigger(collision.collider);
  }
}
