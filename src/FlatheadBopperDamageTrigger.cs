using MEC;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlatheadBopperDamageTrigger : MonoBehaviour
{
    private DamageTrigger dmgTrigger;
    private Player player;
    private bool checkingDmg;

    private void Start()
    {
        dmgTrigger = GetComponent<DamageTrigger>();
        player = Player.instance;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        //Simple check for collision, damage trigger would keep the player from dying while attached to the stalk.
        if (collision.CompareTag("Player") && !player.controller.collisions.below && !checkingDmg && player.controller.raycastOrigins.bottomLeft.y < transform.parent.position.y)
        {
            checkingDmg = true;
            Timing.RunCoroutine(CheckDamage(collision));
        }
    } 

    private IEnumerator<float> CheckDamage(Collider2D collision)
    {
        for (int i = 0; i < 2; i++) //A two-tick wait for the player.below variable to catch up if the player landed on the ceiling.
            yield return float.NegativeInfinity;
        //Only deal damage if the player still isn't standing on something.
        if (!player.controller.collisions.below)
            dmgTrigger.TakeDamage(collision, true);
        checkingDmg = false;
    }
}
