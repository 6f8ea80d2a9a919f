/*
 * Keeps the Player on the same object aligned with floors and ceilings, syncs its Animator
 * parameters and sprite facing with its movement state, and runs timed coroutines for speed reset
 * and idle blinking. Start caches the Player, and every other member reads it, so they depend on
 * Start having run; Blink waits for that itself. LateUpdate snaps the rigidbody onto floors after
 * each frame's movement, except while the player is taking damage. The public methods read and
 * write Player's flags, collision results and animator directly, so their effects depend on the
 * order in which that state was set that frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayerUtils : MonoBehaviour {

	/// <summary>
	/// Sign of the parasol stab clip now playing: positive for the up clip, negative for the down
	/// one. UpdateAnimations flips it when vertical velocity changes sign; while it is 0, neither
	/// branch switches clips.
	/// </summary>
	[HideInInspector] public int stabDir;
	/// <summary>
	/// Indexed by Player.currentCharacter in Blink, so it needs an entry for every character index
	/// used, or Blink throws.
	/// </summary>
	[SerializeField] private Sprite[] blinkPoses;

	/// <summary>
	/// Used only by CheckForFloors; CheckForCeilings casts against player.collisionLayer instead.
	/// </summary>
	[SerializeField] private LayerMask groundLayer;

	private float stabNormalizedTime;

	/// <summary>
	/// Set to 0.2 s while horizontal input is held and counted down after release; MoveX stays
	/// nonzero only while it is positive.
	/// </summary>
	private float walkStoppedTimer;

	/// <summary>
	/// Face direction from the previous UpdateAnimations call, used to detect turning while on a
	/// hook.
	/// </summary>
	private int lastDir;

	private Player player;

	private void Start() {
		player = GetComponent<Player>();
	}

	/// <summary>
	/// Casts upward from the left and right collider edges at centre height, each ray half the
	/// collider's height. It then pushes the body down so its top clears the nearest non-platform
	/// hit. Example: extents.y 0.5 with a hit at 0.3 moves it down 0.2. A distance of 0 doubles as
	/// "no hit", so a hit at exactly 0 is ignored.
	/// </summary>
	public void CheckForCeilings() {
		float closestDistance = 0;
		Vector2 playerOriginLeft = player.rb.position + new Vector2(-player.regularCollision.bounds.extents.x, 0);
		Vector2 upDirection = Vector3.up;

		RaycastHit2D hitLeft = Physics2D.Raycast(playerOriginLeft, upDirection,
			player.regularCollision.bounds.extents.y, player.collisionLayer);
		if (hitLeft && !Controller2D.IsPlatformTag(hitLeft)) {
			closestDistance = hitLeft.distance;
		}

		Vector2 playerOriginRight = player.rb.position + new Vector2(player.regularCollision.bounds.extents.x, 0);
		RaycastHit2D hitRight = Physics2D.Raycast(playerOriginRight, upDirection,
			player.regularCollision.bounds.extents.y, player.collisionLayer);
		// The right hit wins when the left ray found nothing or when it is closer.
		if (hitRight && (closestDistance == 0 || hitRight.distance < closestDistance) && !Controller2D.IsPlatformTag(hitRight)) {
			closestDistance = hitRight.distance;
		}

		Debug.DrawRay(playerOriginLeft, Vector3.up * player.regularCollision.bounds.extents.y, Color.green, 2);
		Debug.DrawRay(playerOriginRight, Vector3.up * player.regularCollision.bounds.extents.y, Color.green, 2);

		if (closestDistance > 0) {
			player.rb.position -= Vector2.up * (player.regularCollision.bounds.extents.y - closestDistance);
		}
	}

	/// <summary>
	/// Casts down from the vertical midpoint of the raycast origins, half their height plus a 0.015
	/// margin, ignoring "One-sided" hits. The right hit replaces the left only when farther, so the
	/// smaller lift is kept. Example: top y 2, bottom y 1 gives origin y 1.5 and rayLength 0.5075.
	/// A hit at 0.3 lifts by 0.2075; a hit at 0.5 gives 0.0075, under the threshold, so nothing
	/// moves.
	/// </summary>
	public void CheckForFloors() {
		float closestDistance = 0;
		float playerOriginLeft = player.controller.raycastOrigins.topLeft.x;
		float playerOriginRight = player.controller.raycastOrigins.topRight.x;
		float playerOriginsY = player.controller.raycastOrigins.topLeft.y -
		                       (player.controller.raycastOrigins.topLeft.y -
		                        player.controller.raycastOrigins.bottomLeft.y) * .5f;
		float rayLength =
			(player.controller.raycastOrigins.topLeft.y - player.controller.raycastOrigins.bottomLeft.y + 0.015f) *
			.5f;
		Vector2 playerOriginL = new Vector2(playerOriginLeft, playerOriginsY);
		Vector2 downDirection = Vector3.down;
		RaycastHit2D hitLeft = Physics2D.Raycast(playerOriginL, downDirection, rayLength, groundLayer);
		if (hitLeft && !hitLeft.transform.CompareTag("One-sided")) {
			closestDistance = hitLeft.distance;
		}

		Vector2 playerOriginR = new Vector2(playerOriginRight, playerOriginsY);
		RaycastHit2D hitRight = Physics2D.Raycast(playerOriginR, downDirection, rayLength, groundLayer);
		if (hitRight && hitRight.distance > closestDistance && !hitRight.transform.CompareTag("One-sided")) {
			closestDistance = hitRight.distance;
		}

		Debug.DrawRay(playerOriginL, Vector3.down * rayLength, Color.green);
		Debug.DrawRay(playerOriginR, Vector3.down * rayLength, Color.green);

		if (closestDistance > 0) {
			// The hit distance cannot exceed rayLength, so this value is never negative and the
			// body only moves up.
			var mustMove = rayLength - closestDistance;
			if (Mathf.Abs(mustMove) > 0.015f) {
				player.rb.position += Vector2.up * (mustMove);
			}
		}
	}

	private void LateUpdate() {
		if (!player.takingDamage) {
			CheckForFloors();
		}
	}

	/// <summary>
	/// Snapshots speedTimeout, waits 0.25 s, then restores the default speed only if the timeout is
	/// unchanged, horizontal speed is at most the default, and the player is not crawling.
	/// </summary>
	public IEnumerator ResetSpeed() {
		float currentT = player.speedTimeout;
		yield return new WaitForSeconds(.25f);
		if (player.speedTimeout == currentT && Mathf.Abs(player.velocity.x) <= player.defaultSpeed &&
		    !player.crawling) {
			player.moveSpeed = player.defaultSpeed;
		}
	}

	public void SwapCharacter() {
		// Captured before player.sprite is replaced below, so the new character keeps the old
		// facing.
		bool flip = player.sprite.flipX;

		player.ResetSpriteLayer();
		player.spriteMethods.timerIdle = 0;
		player.sprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
		player.sprite.enabled = true;

		player.CancelAbilities();
		player.SetAbilities();
		// The renderer and animator are fetched again after SetAbilities, so the references point
		// at whichever child is active by then.
		player.sprite = GetComponentInChildren<SpriteRenderer>();
		player.anim = GetComponentInChildren<Animator>();
		player.playerSprite = player.sprite.gameObject;
		player.sprite.flipX = flip;
		// The new sprite starts small and offset downward, then tweens to full scale and its
		// resting offset over 0.2 s.
		player.playerSprite.transform.localScale = new Vector3(.3f, .3f, .3f);
		player.playerSprite.transform.localPosition = new Vector3(0, -.7f, 0);
		player.sprite.transform.DOScale(1, .2f);

		if (player.swimming && Player.currentCharacter == (int)Character.Pistachio && !player.ironOyster) {
			player.sprite.transform.DOLocalMove(player.playerSwim.pistachioSwimOffset.ToVector3(), .2f);
		}
		else {
			player.sprite.transform.DOLocalMove(Vector3.zero, .2f);
		}

		var animMoveX = Mathf.Abs(player.velocity.x) > .5f && !player.controller.collisions.left && !player.controller.collisions.right
			? player.moveDirection
			: 0;
		player.anim.SetFloat("MoveX", animMoveX);
		player.anim.SetFloat("LastMoveX", player.moveDirection);

		if (!player.controller.collisions.below && !player.AntiGravityFloor() && !player.controller.collisions.climbingSlope &&
		    !player.controller.collisions.descendingSlope) {
			// Rising against gravity means Jumping; with antiGravity, upward means negative y.
			if (player.velocity.y >= 0 && !player.antiGravity || player.velocity.y <= 0 && player.antiGravity) {
				player.anim.SetBool("Jumping", true);
			}
			else {
				player.anim.SetBool("Falling", true);
			}
		}

		player.anim.SetBool("Sliding", player.sliding);

		if (player.climbing) {
			player.anim.SetBool("Climbing", true);
			player.anim.Play("Climb");
		}

		if (player.crawling) {
			player.anim.SetBool("Crawling", true);
			player.anim.Play("Crawl");
		}

		if (player.swimming) {
			player.playerSwim.SetupSpriteOnSwim();
		}
		else {
			player.ResetSpriteLayer();
		}

		if (player.homingAttackJumped) {
			player.anim.SetBool("Jumping", true);
			player.anim.Play("Jump");
		}

		CharacterOrbs.instance.OnSwap(false);
	}

	/// <summary>
	/// Meant to run each frame. moveDirection is updated before MoveX is computed, and ground
	/// checks run before the airborne checks that use fallTime.
	/// </summary>
	public void UpdateAnimations() {
		// Squeezed between a ceiling and a slope, the player stops sprinting and is shown idle and
		// still.
		if (player.controller.collisions.above && player.controller.collisions.climbingSlope) {
			player.StopSprint(false);
			player.anim.Play("Idle");
			player.anim.SetFloat("MoveX", 0);
			player.anim.SetFloat("LastMoveX", 0);
		}
		else {
			if (Mathf.Abs(player.velocity.x) > 0) {
				player.moveDirection = Mathf.Sign(player.velocity.x);
				player.anim.SetFloat("LastMoveX", player.moveDirection);
			}

			var animMoveX = Mathf.Abs(player.velocity.x) > .5f && !player.controller.collisions.left &&
			                !player.controller.collisions.right && walkStoppedTimer > 0
				? player.moveDirection
				: 0;
			player.anim.SetFloat("MoveX", animMoveX);
		}

		if (player.directionalInput.x != 0) {
			walkStoppedTimer = 0.2f;
		}

		if (player.directionalInput.x == 0 && walkStoppedTimer > 0) {
			walkStoppedTimer -= Time.deltaTime;
		}

		if (!player.sliding && !player.dashing && !player.wallJumping && !player.slamming && !player.climbing &&
		    !player.slammedInWater) {
			// Example: facing right (1) under inverted gravity (-1) gives -1, so the sprite is
			// flipped.
			player.sprite.flipX = player.faceDirection * player.gravityDirection < 0;
		}
		else if (player.climbing) {
			player.sprite.flipX = false;
		}

		// A change of face direction since last frame while on a hook plays a turn squish.
		if (player.onHook && lastDir != (int) player.faceDirection) {
			SpriteSquishing.TurnSquish(player.spriteContainer, false, 0.08f, 0.05f);
		}

		if (player.controller.collisions.slidingDownMaxSlope) {
			player.anim.SetBool("Falling", true);
			player.StopSprint(true);
			if (player.sliding) {
				player.StopSlideKick(false);
			}
		}

		// Grounded, or on a slope: this block resets the jump, dash and air-kick state and the air
		// animations.
		if (((player.controller.collisions.below || player.AntiGravityFloor()) && !player.controller.collisions.slidingDownMaxSlope) ||
		    player.controller.collisions.climbingSlope || player.controller.collisions.descendingSlope) {
			if (player.longJumping) {
				player.regularCollision.size = player.colliderSize;
				player.regularCollision.offset = player.colliderOffset;
				player.slideCollisionTrigger.enabled = false;
				// Ray spacing is recomputed because the collider size was just restored.
				player.controller.CalculateRaySpacing();
				player.longJumping = false;

				// With no room to stand after a long jump, the player is put into a crawl.
				if (player.CrawlRaycast() || !player.playerCrawl.CanGetUp()) {
					player.playerCrawl.Crawl();
				}
			}

			if (player.moveSpeed > player.sprintSpeed &&
			    !player.airKicked) {
				player.moveSpeed = player.sprintSpeed;
			}

			// Land plays only after the player has been airborne longer than timeBeforeFalling, so
			// brief drops skip it.
			if (player.fallTime > player.timeBeforeFalling && player.CanGetUp() &&
			    !player.homingAttacking) {
				player.anim.Play("Land");
			}

			player.fallTime = 0;
			player.doubleJumped = false;
			player.jumped = false;
			player.canDash = true;
			player.airKicked = false;
			player.ResetAbilities();
			player.forceBounceVelocity = false;
			player.doOverwriteParasolBounce = false;
			player.anim.SetBool("Falling", false);
			player.anim.SetBool("Jumping", false);
			player.anim.SetBool("LongJumping", false);
			player.anim.SetBool("WallSliding", false);
			player.anim.SetBool("DoubleJumped", false);
			if (player.wallSliding) {
				player.wallSliding = false;
				AudioManager.instance.StopSound(SoundEffects.Player, "WallSlide");
			}
		}

		if (!player.controller.collisions.below && !player.AntiGravityFloor() && !player.controller.collisions.climbingSlope &&
		    !player.controller.collisions.descendingSlope) {
			if (player.fallTime > player.timeBeforeFalling) {
				AudioManager.instance.StopSound(SoundEffects.Player, "Sprint");
				player.jumpedOnSlope = false;
			}
			else if (player.fallTime <= player.timeBeforeFalling && player.sliding) {
				player.velocity.y = 0;
			}

			player.fallTime += Time.deltaTime;

			if ((player.velocity.y < 0 && !player.antiGravity) ||
			    (player.velocity.y > 0 && player.antiGravity)) {
				player.anim.SetBool("Jumping", false);
				if (player.fallTime > player.timeBeforeFalling && !player.gliding) {
					if (!player.crawling || player.CanGetUp()) {
						player.anim.SetBool("Falling", true);
						player.jumpedFromClimb = false;
					}
				}
			}
		}

		// Switching clips at the current normalized time swaps the stab direction without
		// restarting the animation.
		if (player.parasolStabbing) {
			AnimatorStateInfo st = player.anim.GetCurrentAnimatorStateInfo(0);
			stabNormalizedTime = st.normalizedTime;
			if (player.velocity.y <= 0 && stabDir > 0) {
				player.anim.Play("ParasolStabDown", -1, stabNormalizedTime);
				stabDir = -1;
			}
			else if (player.velocity.y > 0 && stabDir < 0) {
				player.anim.Play("ParasolStabUp", -1, stabNormalizedTime);
				stabDir = 1;
			}
		}

		// Example: moveSpeed 12 with defaultSpeed 8 gives 1.5, clamped to 1.3, then scaled by
		// gravityMultiplier.
		player.anim.speed = Mathf.Clamp(player.moveSpeed / player.defaultSpeed, 1, 1.3f) * player.gravityMultiplier;

		// A zero face direction is not stored, so lastDir keeps the last nonzero one.
		if (player.faceDirection != 0) {
			lastDir = (int) player.faceDirection;
		}
	}

	/// <summary>
	/// Runs until the player dies. Once the interval has passed, it waits for the renderer to leave
	/// and then return to the current character's pose sprite, then plays Blink and picks a new
	/// interval of 1.5 to 3 s. A character change during either wait ends it early and skips the
	/// blink.
	/// </summary>
	public IEnumerator Blink() {
		yield return new WaitUntil(() => player != null);
		var timeSinceBlink = 0f;
		var blinkTime = 1.5f;
		Sprite blinkSprite;

		while (!player.dead) {
			var currentChar = Player.currentCharacter;
			blinkSprite = blinkPoses[currentChar];
			if (timeSinceBlink > blinkTime) {
				yield return new WaitUntil(() => player.sprite.sprite != blinkSprite || Player.currentCharacter != currentChar);
				yield return new WaitUntil(() => player.sprite.sprite == blinkSprite || Player.currentCharacter != currentChar);
				if (Player.currentCharacter == currentChar) {
					blinkTime = UnityEngine.Random.Range(1.5f, 3f);
					player.anim.Play("Blink");
				}

				// The timer resets whether or not the blink played.
				timeSinceBlink = 0;
			}

			timeSinceBlink += Time.deltaTime;
			yield return null;
		}
	}
}
