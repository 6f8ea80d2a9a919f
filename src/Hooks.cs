/*
 * Swing hook that latches the player onto an animated ring. Touching it while it is usable plays
 * the ring's swing, resets the player's air abilities and starts SetSwingMotion, which pins the
 * player to the ring every frame until onHook turns false. Pressing down releases the hook, and a
 * 0.35 second cooldown in game time must pass before it can be grabbed again.
 */
using System.Collections;
using UnityEngine;

public class Hooks : MonoBehaviour
{
	[SerializeField]
	private GameObject ring;

	[SerializeField]
	private bool antiGravity;

	Animator anim;
	Player player;

	float cooldownTime = 0.35f;
	float dirY;
	bool canUse = true;

	void Start()
	{
		anim = ring.GetComponent<Animator>();
		anim.speed = 1.115f;
		
		// Anti-gravity hooks are turned upside down, and dirY flips the vertical offsets so the
		// player hangs above the ring.
		dirY = (antiGravity) ? -1 : 1;
		if(antiGravity)
			transform.rotation = Quaternion.Euler(0, 0, 180);
	}

	IEnumerator Cooldown()
	{
		yield return new WaitForSeconds(cooldownTime);
		canUse = true;
	}

	IEnumerator SetSwingMotion()
	{
		Quaternion startRot = player.transform.rotation;

		while(Player.instance.onHook)
		{
			// Facing right shifts the player animation by half a cycle, so the pose stays in step
			// with the ring from either side.
			float offset = (player.faceDirection > 0) ? 0.5f : 0;
			CameraController.instance.SetY(false);
			player.rb.position = ring.transform.position + new Vector3(ring.transform.localPosition.x * 2 * dirY, ring.transform.localPosition.x * 0.5f * player.faceDirection) + new Vector3(0.35f * player.faceDirection, -1.3f * dirY);
			player.transform.rotation = ring.transform.rotation;
			player.anim.Play("Hook", -1, anim.GetCurrentAnimatorStateInfo(0).normalizedTime + offset);

			yield return null;
		}

		anim.SetBool("PlayerOnHook", false);

		player.transform.rotation = startRot;
		StartCoroutine(Cooldown());
	}

	void GrabHook()
	{
		if(!player.onHook)
		{
			player.StopAbilities();
			player.RechargeAbilities();
			player.onHook = true;
			player.doubleJumped = false;
			player.homingAttacked = false;
			player.canHomingAttack = true;
			player.forceBounceVelocity = false;
			player.canDash = true;
			player.wallJumping = false;
			player.anim.SetBool("HookHanging", true);
			player.anim.Play("Hook");
		}
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		if(collision.tag == "Player" && canUse)
		{
			player = collision.GetComponent<Player>();
			if(!player.onHook)
			{
				anim.Play("PlayerHookSwing", -1, 0.425f);
				anim.SetBool("PlayerOnHook", true);
				AudioManager.instance.PlaySound(SoundEffects.Objects, "GrabRing");
				GrabHook();
				canUse = false;
				player.RechargeAbilities();
				StartCoroutine(SetSwingMotion());
			}
		}
	}

	void Update()
	{
		// Every Hooks instance runs this check, so any of them releases the player.
		if(Player.instance.onHook && Player.instance.directionalInput.y < 0)
		{
			Player.instance.onHook = false;
			Player.instance.anim.SetBool("HookHanging", false);
			StartCoroutine(Cooldown());
		}
	}
}
