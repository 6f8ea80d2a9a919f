/*
 * Collectible gem that, when the player or a ViolastroBall touches it, hides itself, adds itself
 * to the CollectibleManager list for its size, updates the gem HUD, plays a sound and shows the
 * sibling Collect effect. Start must run first, because it finds that effect through the parent
 * and chooses the list. Fairy bottle gems set pickupOnStart to be collected inside Start.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public enum typeOfGem
{
	Normal1,
	Large15,
}

public class Gem : MonoBehaviour
{
	[SerializeField]
	private bool behindWater;

	public typeOfGem gemType;

	[Header("2-4 Minigame")]
	[SerializeField]
	private UnityEvent OnCollected;

	[HideInInspector]
	public bool fairyBottleGem;
	[HideInInspector]
	public bool pickupOnStart;

	GameObject collect;
	SpriteRenderer sprite;
	Animator collectAnim;
	Rigidbody2D rb;
	ParticleSystemRenderer shineParticle;

	List<GameObject> gemList;
	bool magnetUsed;

	void Start()
	{
		rb = GetComponent<Rigidbody2D>();
		shineParticle = GetComponentInChildren<ParticleSystemRenderer>();

		collect = transform.parent.Find("Collect").gameObject;
		collectAnim = collect.GetComponent<Animator>();
		gemList = (gemType == typeOfGem.Normal1) ? CollectibleManager.instance.gemsCollected : CollectibleManager.instance.largeGemsCollected;

		sprite = GetComponent<SpriteRenderer>();
		if(behindWater)
		{
			sprite.sortingLayerName = "BehindGround";
			sprite.sortingOrder = -2;
			shineParticle.sortingLayerName = "BehindGround";
			shineParticle.sortingOrder = sprite.sortingOrder + 1;
		}

		if(pickupOnStart)
			PickUp();
	}

	void PickUp()
	{
		gameObject.SetActive(false);
		gemList.Add(gameObject);

		LevelHUD.instance.ShowHUDElement(LevelHUDElement.GemHUD);
		LevelHUD.instance.UpdateGemCounter();
		AudioManager.instance.PlaySound(SoundEffects.Collectibles, "Gem");

		collect.SetActive(true);
		// The effect appears at the rigidbody position when there is one, and at the transform
		// otherwise.
		if(rb)
			collect.transform.position = rb.position;
		else
			collect.transform.position = transform.position;

		OnCollected?.Invoke();
	}

	void OnTriggerEnter2D(Collider2D collision)
	{
		// gemList is null until Start has run, and pickupOnStart gems are skipped here because
		// Start already picks them up.
		if((collision.CompareTag("Player") || collision.CompareTag("ViolastroBall")) && !Player.instance.dead && gemList != null && !pickupOnStart)
		{
			// Stops a second trigger from counting the same gem twice.
			if(!gemList.Contains(gameObject) && this.enabled)
				PickUp();
		}
	}
}
