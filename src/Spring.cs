/*
 * Spring that launches the player or an enemy standing in its trigger, then ignores contacts for
 * 0.1 seconds. The player is bounced along the spring's up direction, with bananaSlamExtraHeight
 * added while slamming, so the default values give 28 instead of 20.
 */
using System.Collections;
using UnityEngine;

public class Spring : MonoBehaviour
{
	public float bounceHeight = 20;
	public float bananaSlamExtraHeight = 8;

	[SerializeField] Animator anim;

	bool used;
	float defaultAnimSpeed;

	void Start()
	{
		anim = GetComponent<Animator>();
		defaultAnimSpeed = anim.speed;
	}

	void SetAnimationSpeed(float animSpeed)
	{
		anim.speed = animSpeed;
	}

	IEnumerator Cooldown()
	{
		yield return new WaitForSeconds(0.1f);
		used = false;
	}

	void OnTriggerStay2D(Collider2D collision)
	{
		bool isPlayer = collision.CompareTag("Player");
		Enemy enemy = collision.GetComponent<Enemy>();
		if ((isPlayer && !used && !Player.instance.justLandedFromSlam) || (enemy && !used))
		{
			used = true;
			
			anim.speed = defaultAnimSpeed;
			anim.Play("Bounce");

			AudioManager.instance.PlaySound(SoundEffects.Objects, "Spring");

			Vector2 dir = transform.up;

			if(isPlayer)
			{
				// On a tilted spring, an air kick moving against the spring's horizontal direction
				// is cancelled before the bounce.
				if(dir.y != 1 && Player.instance.airKicking && Mathf.Sign(Player.instance.velocity.x) != Mathf.Sign(dir.x))
					Player.instance.StopAbilities();
				
				if(Player.instance.slamming)
					Player.instance.Bounce(0, bounceDir: dir * (bounceHeight + bananaSlamExtraHeight), forceVelocity: true);
				else
					Player.instance.Bounce(0, bounceDir: dir * bounceHeight, forceVelocity: true);

				CameraController.instance.followY = true;
			}
			else
			{
				// Enemies get only vertical speed, whatever the spring's rotation, and are marked
				// as airborne.
				enemy.velocity.y = bounceHeight;
				enemy.controller.collisions.below = false;
			}

			
			StartCoroutine(Cooldown());
		}
	}
}
