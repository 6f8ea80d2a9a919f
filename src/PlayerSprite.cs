/*
 * UpdateSprite runs wall squish, floor and ceiling squish, and the idle timer in that order. The
 * hitWall and hitFloor latches make each contact trigger once, until the player leaves the wall or
 * has fallen long enough. Landing effects are deferred by one frame through an MEC coroutine, and
 * their conditions are checked again then.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using MEC;

public class PlayerSprite : MonoBehaviour
{
    [SerializeField] private ParticleSystem landSmoke = null;

    Player player;

    [HideInInspector]public float timerIdle;

    ParticleSystem.VelocityOverLifetimeModule velocityOverLifetime;
    // Start is called before the first frame update
    void Start()
    {
        player = GetComponent<Player>();
        velocityOverLifetime = landSmoke.velocityOverLifetime;
        // Starting latched prevents a landing squish on the first frame.
        hitFloor = true;
    }

    bool hitWall;
    bool hitFloor;
    public void UpdateSprite()
    {
        CheckWallSquishing();
        CheckFloorAndCeilingSquishing();
        UpdateIdles();
    }

    int idlePose = 1;
    private void UpdateIdles()
    {
        if(Mathf.Abs(player.velocity.x) > 0.01f)
        {
            timerIdle = 0;
        }
        else
        {
            timerIdle += Time.deltaTime;
        }
        // After 9 s without horizontal movement, while grounded, dry, not crawling and with input
        // enabled, the game plays IdleLong1, 2 and 3 in turn, then wraps back to 1.
        if(timerIdle >= 9 && !player.crawling && player.controller.collisions.below && !player.swimming && !PlayerInput.instance.inputDisabled)
        {
            timerIdle = 0;
            player.anim.Play("IdleLong" + idlePose);
            idlePose++;
            if(idlePose > 3)
            {
                idlePose = 1;
            }
        }
        else if(!player.controller.collisions.below || PlayerInput.instance.inputDisabled)
        {
            timerIdle = 0;
        }
    }

    private void CheckWallSquishing()
    {
        if(player.sprinting && player.controller.collisions.left && !hitWall && !player.wallSliding && !player.climbing)
        {
            hitWall = true;
            SpriteSquishing.WallSquishLeft(player.spriteContainer, 0.1f, 0.1f);
        }
        else if(player.sprinting && player.controller.collisions.right && !hitWall && !player.wallSliding && !player.climbing)
        {
            hitWall = true;
            SpriteSquishing.WallSquishRight(player.spriteContainer, 0.05f, 0.1f);
        }
        else if(!player.controller.collisions.left && !player.controller.collisions.right && hitWall)
        {
            hitWall = false;
        }
    }

    private IEnumerator<float> Land1FrameLater()
    {
        yield return Timing.WaitForOneFrame;

        if (!player.controller.collisions.slidingDownMaxSlope && player.exitWaterTimer <= 0 && (player.airKickLandTimer > 0.05f || Player.currentCharacter != (int)Character.Cardinal) && !PlayerInput.instance.CheckSlideInput(true))
        {
            // Smoke drifts against the horizontal motion at a fifth of its speed, so a velocity of
            // 10 gives -2. Landing effects are skipped while exitWaterTimer from PlayerSwim is
            // still positive.
            velocityOverLifetime.x = player.velocity.x * -0.2f;
            landSmoke.Emit(6);
            SpriteSquishing.FloorSquish(player.spriteContainer, 0.05f, 0.1f);
        }
    }

    private void CheckFloorAndCeilingSquishing()
    {
        if(!hitFloor && (player.controller.collisions.below || player.AntiGravityFloor()) && !player.sliding && !player.swimming && !player.controller.collisions.slidingDownMaxSlope)
        {
            hitFloor = true;
            Timing.RunCoroutine(Land1FrameLater());
        }
        else if(!hitFloor && player.controller.collisions.above && !player.climbing && !player.swimming && !player.dashing && !player.antiGravity && !player.gliding)
        {
            hitFloor = true;
            SpriteSquishing.CeilingSquish(player.spriteContainer, 0.05f, 0.1f);
        }
        else if(hitFloor && !player.controller.collisions.below && player.fallTime > player.timeBeforeFalling)
        {
            hitFloor = false;
        }
    }
}
