using UnityEngine;

public class BramleBopperRootNEW : MonoBehaviour
{
    bool used;
    BrambleBopperNEW main;
    CircleCollider2D circle;

    void Start()
    {
        circle = GetComponent<CircleCollider2D>();
        main = GetComponentInParent<BrambleBopperNEW>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (!used && main != null && main.canDamage && !main.dead && collision.CompareTag("Player"))
        {
            if (Player.instance.sliding)
            {
                if (Mathf.Sign(transform.position.x - Player.instance.transform.position.x) == Mathf.Sign(Player.instance.moveDirection))
                {
                    used = true;
                    main.OnKill();
                    Player.instance.SlidePause();
                }
            }
            // explanation of first if logic for future self (which is confusing):
            // Player vertical movement less than or equal to zero = when player on the ground or falling down
            // Player.position.y > root.position.y = when player is above the bramble root (no bump when jumping into the bottom of root)
            else if (main.canJumpOn)
            {
                if (Player.instance.velocity.y <= 0 && Player.instance.transform.position.y > transform.position.y)
                {
                    used = true;
                    Player.instance.Bounce(0f);
                    main.OnKill();
                }
            }
            else
            {
                Player.instance.TakeDamage(Vector3.zero, false, true);
            }
        }
    }
}
