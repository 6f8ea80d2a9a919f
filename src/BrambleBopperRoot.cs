/*
 * Trigger on a BrambleBopper root that kills its parent at most once. This happens either when the
 * player touches it during an attack while moving toward it, or when the player falls onto it from
 * above and the parent allows jumping on it.
 */
using UnityEngine;

public class BrambleBopperRoot : MonoBehaviour
{
    bool used;
    BrambleBopper main;

    void Start()
    {
        main = GetComponentInParent<BrambleBopper>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!used && main.canDamage && !main.dead && collision.tag == "Player")
        {
			if (EnemyManager.instance.IsAttacked())
			{
				// Both signs match only when the player moves toward the root. For example, a root
				// to the player's right needs a rightward move direction.
				if (Mathf.Sign(transform.position.x - Player.instance.transform.position.x) == Mathf.Sign(Player.instance.moveDirection))
				{
					used = true;
					main.OnKill();
					Player.instance.SlidePause();
				}
			}
			else if (main.canJumpOn && !Player.instance.controller.collisions.below && Player.instance.velocity.y < 0 && Player.instance.transform.position.y > transform.position.y)
            {
                used = true;
                Player.instance.Bounce(0f);
                main.OnKill();
            }
        }
    }
}
