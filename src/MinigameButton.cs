/*
 * Floor button that starts a linked minigame when the player lands on it, slides into it or dashes
 * into it. A press plays the animation, pushes the player down, swaps the box collider for the
 * disabledCollision object and calls ActivateMinigame one frame later. ResetButton reverses this.
 * SetButton restores the pressed state without starting anything when the minigame is already won.
 */
using System.Collections.Generic;
using MEC;
using UnityEngine;

public class MinigameButton : MonoBehaviour
{
	public static MinigameButton instance;

	bool pressed;
	float top;

	[SerializeField]
	private MinigameMain minigame;

	[SerializeField]
	private GameObject disabledCollision;

	BoxCollider2D box;
	Animator anim;
	ParticleSystem pressParticle;

	void SetCollidable(bool collidable)
	{
		disabledCollision.SetActive(!collidable);
		box.enabled = collidable;

		Vector2 rbPos = Player.instance.rb.position;
		Vector2 offset = Vector2.right * Player.instance.regularCollision.bounds.extents.x;
		// Tests both edges of the player's collider. Re-enabling the button under a standing
		// player presses it at once, while calls made after a press do nothing because pressed is
		// already true.
		if(Utility.BoxColliderContainsPoint(box, rbPos - offset) || Utility.BoxColliderContainsPoint(box, rbPos + offset))
			ButtonPress(Player.instance.regularCollision, true);
	}

	void Start()
	{
		instance = this;
		box = GetComponent<BoxCollider2D>();
		pressParticle = GetComponentInChildren<ParticleSystem>();
		anim = GetComponent<Animator>();
		top = transform.position.y + box.bounds.extents.y;

		if(MinigameMain.wonMinigame)
			SetButton();
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		ButtonPress(collision);
	}

	void OnTriggerStay2D(Collider2D collision)
	{
		ButtonPress(collision);
	}

	void ButtonPress(Collider2D collision, bool force = false)
	{
		if(!pressed && collision.CompareTag("Player"))
		{
			// Reads as (forced or above the top, and not rising) or sliding or dashing, so slides
			// and dashes press the button from any height.
			if((force || Player.instance.rb.position.y > top) && Player.instance.velocity.y <= 0 || (Player.instance.sliding || Player.instance.dashing))
			{
				if(force || Player.instance.sliding || Player.instance.dashing || Mathf.Abs(Player.instance.rb.position.x - transform.position.x) < 0.9f)
				{
					pressed = true;
					if(Player.instance.velocity.y >= 0 && !Player.instance.dashing)
						Player.instance.velocity.y = -10;
					
					anim.Play("Pressed");
					pressParticle.Emit(2);

					AudioManager.instance.PlaySound(SoundEffects.Objects, "MinigameButton");
					SetCollidable(false);
					if(minigame != null)
						Timing.RunCoroutine(ActivateMinigame().CancelWith(gameObject));
				}
			}
		}
	}

	IEnumerator<float> ActivateMinigame()
	{
		yield return Timing.WaitForOneFrame;
		minigame.ActivateMinigame();
	}

	public void ResetButton()
	{
		if(pressed)
		{
			pressed = false;
			SetCollidable(true);
			// The forced press inside SetCollidable can set pressed again, and then Depressed is
			// skipped.
			if(!pressed)
				anim.Play("Depressed");
		}
	}

	public void SetButton()
	{
		pressed = true;
		anim.Play("Pressed");
		SetCollidable(false);
	}
}
