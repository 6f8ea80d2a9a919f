/*
 * An enemy that hops after the player horizontally while within range and jumps when blocked by a
 * wall. Unless noLeafPile is set, it first leaps out of a leaf pile drawn behind the scenery, with
 * moveSpeed held at zero until it lands. Each Update smooths velocity.x toward the chase speed,
 * moves the enemy, and then UpdateAnimations handles jumps, sorting restore and the range check.
 */
using UnityEngine;

public class SeedleAI : Enemy {
    public float jumpVelocity = 10f, moveDirection = -1;

    public float range = 20;
    public bool noLeafPile;

    //Acceleration has many variables, but these are the most dependent on moveDirection
    private float defaultMoveSpeed;
    /// <summary>
    /// SmoothDamp times: .2 in the air, .6 when grounded and chasing, .2 when grounded and slowing
    /// to a stop out of range.
    /// </summary>
    private float accelerationTimeAirborne = .2f;
    private float accelerationTimeGrounded = .6f;
    private float accelerationTimeStill = .2f;
    private float velocityXSmoothing;
    private bool inRange;
    private bool initialJump;

    public override void Start () {
        base.Start ();
        // Saved so the pile jump can zero moveSpeed and restore it on landing.
        defaultMoveSpeed = moveSpeed;
        if (!noLeafPile) {
            mainSprite.sortingOrder = -1;
            moveSpeed = 0;
            InitialJump ();
        }
    }

    /// <summary>
    /// Drawn at order -2 on the default layer to sit behind the pile. The launch speed is
    /// jumpVelocity*1.4-1, which is 13 with the default 10.
    /// </summary>
    private void InitialJump () {
        mainSprite.sortingLayerID = 0;
        mainSprite.sortingOrder = -2;
        AudioManager.instance.PlaySound (SoundEffects.Enemies, "SeedleJump");
        initialJump = true;
        anim.SetBool ("Jumping", true);
        SpriteSquishing.JumpSquish (mainSprite.transform, .2f, 1f);
        velocity.y = jumpVelocity * 1.4f - 1;
    }

    /// <summary>
    /// A hit from JumpCheck, sliding down a max slope, or being dead blocks the jump. below is
    /// cleared at once so the grounded state doesn't linger until the next Move.
    /// </summary>
    private void Jump () {
        if (!JumpCheck () && !controller.collisions.slidingDownMaxSlope && !dead) {
            anim.SetBool ("Jumping", true);
            velocity.y = jumpVelocity;
            controller.collisions.below = false;
            SpriteSquishing.JumpSquish (mainSprite.transform, .2f, 1f);
        }
    }

    private void UpdateAnimations () {
        if (controller.collisions.below) {
            anim.SetBool ("Jumping", false);
            if (inRange) {
                anim.SetFloat ("MoveX", moveDirection);
            }
        } else {
            anim.SetBool ("Jumping", true);
            anim.SetFloat ("MoveX", 0);
        }
        // Jumps when grounded and pressed against a wall on the side it is heading.
        if (moveDirection > 0 && controller.collisions.right && controller.collisions.below)
            Jump ();
        if (moveDirection < 0 && controller.collisions.left && controller.collisions.below)
            Jump ();

        mainSprite.flipX = moveDirection < 0;

        // The pile jump goes back to the Enemies sorting layer once it starts falling, and
        // restores its speed on landing.
        if (initialJump) {
            if (velocity.y < 0) {
                mainSprite.sortingLayerID = SortingLayer.NameToID ("Enemies");
                mainSprite.sortingOrder = 0;
            }

            if (controller.collisions.below) {
                moveSpeed = defaultMoveSpeed;
                initialJump = false;
            }
        }

        // Computed after movement, so Update acts on the previous frame's inRange.
        if ((Player.instance.transform.position.ToVector2() - rb.position).magnitude <= range) {
            inRange = true;
        } else {
            inRange = false;
            anim.SetFloat ("MoveX", 0);
        }
    }

    /// <summary>
    /// A ray from the body raised by localScale.y, reaching half the width plus 0.2 ahead.
    /// </summary>
    private RaycastHit2D JumpCheck () {
        return Physics2D.Raycast (
            new Vector2 (rb.position.x, rb.position.y + transform.localScale.y),
            Vector2.right * moveDirection, transform.localScale.x / 2 + 0.2f, controller.collisionMask);
    }

    public override void Update () {
        base.Update ();
        if (!kicked && !dead) {
            // Faces whichever side the player is on; Mathf.Sign(0) gives 1, so a player exactly
            // overhead counts as right.
            moveDirection = Mathf.Sign (Player.instance.transform.position.x - rb.position.x);
            float targetVelocityX = inRange ? moveDirection * (moveSpeed) : 0;
            float accelTime = inRange ? accelerationTimeGrounded : accelerationTimeStill;
            velocity.x = Mathf.SmoothDamp (velocity.x, targetVelocityX, ref velocityXSmoothing, (controller.collisions.below) ? accelTime : accelerationTimeAirborne);

            // Against a wall, the smoothed speed is replaced by a slow ±1 push toward the player.
            velocity.x = (!controller.collisions.left && !controller.collisions.right) ? velocity.x : moveDirection;
        }

        // Move runs even when kicked or dead, so those states still get motion and collisions.
        controller.Move (velocity * Time.deltaTime);
        UpdateAnimations ();
    }
}
