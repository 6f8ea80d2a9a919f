/*
 * Hurts the player on contact. Entering the trigger deals damage with knockback when checkTrigger
 * is set. Staying inside deals damage without knockback when checkCollision is set. A parasol
 * stab, from above the box when that is required, makes the player bounce instead. Player
 * projectiles that enter are destroyed when removal and either check flag are on.
 */
using UnityEngine;

public class DamageTrigger : MonoBehaviour
{
    [SerializeField] private bool canParasolStab, checkCollision, instantKill, checkTrigger = true, mustBeAboveToStab = true, removePlayerProjectiles = true;

    private BoxCollider2D box;

    void Start()
    {
        box = GetComponent<BoxCollider2D>();
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (canParasolStab && box && Player.instance.parasolStabbing)
            {
                // The threshold is this object's y plus the box's half-height. For example, at y 3
                // with extents 0.5, the stab must be above 3.5.
                if ((mustBeAboveToStab && Player.instance.CheckIfStabIsAbovePosition(box.transform.position.y + box.bounds.extents.y)) || !mustBeAboveToStab)
                {
                    Player.instance.main["ParasolBounce"].Invoke();
                    // Returning here means a successful bounce skips the damage.
                    return;
                }
            }

            if (checkTrigger)
            {
                TakeDamage(collision);
            }
        }
        else if (removePlayerProjectiles && collision.CompareTag("PlayerProjectile"))
        {
            if (checkTrigger || checkCollision)
            {
                Destroy(collision.gameObject);
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (checkCollision)
        {
            if (collision.gameObject.CompareTag("Player"))
            {
                TakeDamage(collision, false);
            }
        }
    }

    public void TakeDamage(Collider2D collision, bool knockback = true)
    {
        Player.instance.TakeDamage(transform.position, instantKill, knockback);
    }
}
