/*
 * Spawns a gem that pops out, arcs under its own per-frame gravity and turns into an ordinary
 * collectible once it lands. Start sets the landing-ray length from the gem type, adds the object
 * to CollectibleManager's temporary gem list and grows it from 0.1 to full scale. Update moves it
 * by (direction, bounceHeight) every frame until CheckBelow finds ground while it is falling; then
 * it squashes, stops simulating and calls SetToDefaultGem. The trigger callbacks keep pickupOnLand
 * current, so a gem that lands inside the player is collected at once.
 */
using DG.Tweening;
using UnityEngine;

public class FairyBottleGem : MonoBehaviour
{
	/// <summary>
	/// Vertical speed in units per second. Update subtracts 1 every frame, so the arc depends on
	/// frame rate and the speed turns negative after 13 frames.
	/// </summary>
	private float bounceHeight = 12;

	[HideInInspector]
	public float direction;
	[HideInInspector]
	public typeOfGem gemType;

	LayerMask collisionLayer;
	private int groundLayer;
	private int enemyLayer;

	float rayLen;

	bool grounded;
	bool pickupOnLand;

	void Start()
	{
		collisionLayer = LayerMask.GetMask("Ground", "Enemies");
		groundLayer = LayerMask.NameToLayer("Ground");
		enemyLayer = LayerMask.NameToLayer("Enemies");

		switch(gemType)
		{
			case typeOfGem.Normal1:
				rayLen = 0.4f;
				break;
			case typeOfGem.Large15:
				rayLen = 0.8f;
				break;
		}

		CollectibleManager.instance.tempGems.Add(gameObject);
		transform.localScale = new Vector3(0.1f, 0.1f, 1);
		transform.DOScale(1, 0.25f).SetEase(Ease.InSine);
	}

	void Update()
	{
		if(grounded)
			return;

		// Ground is tested only while the gem is falling, so nothing below it is checked during
		// the rising part of the arc.
		if(bounceHeight < 0 && CheckBelow())
		{
			grounded = true;
			transform.DOScale(new Vector3(1.1f, 0.8f, 1), 0.075f).OnComplete(ResetScale);
			transform.DOMoveY(transform.position.y - 0.1f, 0.075f);
			SetToDefaultGem();
		}
		else
		{
			// The sign of -2.5 is -1, so the rays start 0.25 to the left and reach 0.2 further; a
			// hit zeroes horizontal speed for the rest of the flight.
			if(CheckForWalls((int)Mathf.Sign(direction)))
				direction = 0;

			transform.Translate(new Vector2(direction, bounceHeight) * Time.deltaTime);
			bounceHeight--;
		}
	}

	bool IsHit(RaycastHit2D hit)
	{
		if(hit)
		{
			// Only ground objects and enemy-layer objects tagged BrachinGoo count as surfaces;
			// other enemies in the mask are ignored.
			if(hit.transform.gameObject.layer == groundLayer)
				return true;
			else if(hit.transform.gameObject.layer == enemyLayer && hit.transform.CompareTag("BrachinGoo"))
				return true;
		}
		
		return false;
	}

	bool CheckBelow()
	{
		Vector2 originL = new Vector2(transform.position.x - 0.25f, transform.position.y - 0.4f);
		Vector2 originR = new Vector2(transform.position.x + 0.25f, transform.position.y - 0.4f);
		RaycastHit2D hitL = Physics2D.Raycast(originL, Vector2.down, rayLen, collisionLayer);
		RaycastHit2D hitR = Physics2D.Raycast(originR, Vector2.down, rayLen, collisionLayer);
		Debug.DrawRay(originL, Vector2.down * 0.4f, Color.red);
		Debug.DrawRay(originR, Vector2.down * 0.4f, Color.red);

		return IsHit(hitL) || IsHit(hitR);
	}

	bool CheckForWalls(int dir)
	{
		Vector2 originLow = new Vector2(transform.position.x + 0.25f * dir, transform.position.y - 0.4f);
		Vector2 originHigh = new Vector2(transform.position.x + 0.25f * dir, transform.position.y + 0.4f);
		RaycastHit2D hitLow = Physics2D.Raycast(originLow, Vector2.right * dir, 0.2f, collisionLayer);
		RaycastHit2D hitHigh = Physics2D.Raycast(originHigh, Vector2.right * dir, 0.2f, collisionLayer);

		return IsHit(hitLow) || IsHit(hitHigh);
	}

	public void SetBehindWater()
	{
		GetComponentInChildren<SpriteRenderer>().sortingLayerName = "BehindGround";
	}

	void SetToDefaultGem()
	{
		Gem gem = transform.GetChild(0).gameObject.AddComponent<Gem>();
		gem.fairyBottleGem = true;
		gem.gemType = gemType;

		if(pickupOnLand)
			gem.pickupOnStart = true;
		else
			GemMover.instance.AddFairyGem(transform);
	}

	void ResetScale()
	{
		transform.DOMoveY(transform.position.y + 0.1f, 0.075f);
		transform.DOScale(new Vector3(1, 1, 1), 0.075f);
	}

	void OnTriggerStay2D(Collider2D collision)
	{
		if(collision.CompareTag("Player"))
			pickupOnLand = true;
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		if(collision.CompareTag("Player"))
			pickupOnLand = false;
	}
}
