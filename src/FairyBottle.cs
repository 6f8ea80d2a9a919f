using UnityEngine;

public class FairyBottle : MonoBehaviour, IKillable
{
	private ParticleSystem shatterPtcl;
	private SpriteRenderer sprite;
	private LightingSpriteRenderer2D objLight;
	[SerializeField] private bool behindWater = false;
	[SerializeField] private GameObject fairy = null;
	[SerializeField] private GameObject gem = null;
	[SerializeField] private GameObject largeGem = null;
	[SerializeField] private ParticleSystem shineEmitter = null;
	private BoxCollider2D trigger;
	[SerializeField] private BoxCollider2D collision = null;
	private bool destroyed = false;
	private bool setup = false;

	private float[] gemDirections = new float[4] {-3f, -1.5f, 1.5f, 3f};
	
	void Start()
	{
		sprite = GetComponent<SpriteRenderer>();
		shatterPtcl = GetComponentInChildren<ParticleSystem>();
		objLight = GetComponentInChildren<LightingSpriteRenderer2D>();
		trigger = GetComponent<BoxCollider2D>();
		// If the bottle does not respect the BehindWater system for whatever reason, make it Behind Ground instead of top layer
		if(behindWater) {
			sprite.sortingLayerName = "BehindGround";
			shatterPtcl.GetComponent<ParticleSystemRenderer>().sortingLayerName = "BehindGround";
			shineEmitter.GetComponent<ParticleSystemRenderer>().sortingLayerName = "BehindGround";
		}

		transform.position = new Vector3(transform.position.x, FairyBottleManager.GetBottleHeight(transform, trigger));
		setup = true;
	}
	void Spawn5NormalGems() {
		GameObject firstGem = Instantiate(gem, transform.position - new Vector3(0f, 0.2f), Quaternion.identity);
		BoxCollider2D gemCollision = firstGem.AddComponent<BoxCollider2D>();
		gemCollision.isTrigger = true;
		gemCollision.size = new Vector2(0.65f, 1f);
		DestroyImmediate(firstGem.GetComponentInChildren<Gem>());
		FairyBottleGem bottleGem = firstGem.AddComponent<FairyBottleGem>();
		if(behindWater) {
			bottleGem.SetBehindWater();
		}
		// Spawn 4 more bottled gems (with different horizontal momentums) from the one that was just set up
		for(int i = 0; i < 4; i++) {
			Instantiate(firstGem, transform.position - new Vector3(0f, 0.2f), Quaternion.identity).GetComponent<FairyBottleGem>().direction = gemDirections[i];
		}
	}
	void Spawn2LargeGems() {
		GameObject firstGem = Instantiate(largeGem, transform.position, Quaternion.identity);
		BoxCollider2D gemCollision = firstGem.AddComponent<BoxCollider2D>();
		gemCollision.isTrigger = true;
		gemCollision.size = new Vector2(2f, 2f);
		DestroyImmediate(firstGem.GetComponentInChildren<Gem>());
		FairyBottleGem bottleGem = firstGem.AddComponent<FairyBottleGem>();
		bottleGem.direction = -3f;
		bottleGem.gemType = typeOfGem.Large15;
		if(behindWater) {
			bottleGem.SetBehindWater();
		}
		Instantiate(firstGem).GetComponent<FairyBottleGem>().direction = 3f;
	}
	
	void SpawnGems() {
		FairyBottleManager.OnBottleDroppedGems(transform.name);
		Spawn5NormalGems();
	}
	private void OnTriggerEnter2D(Collider2D otherCollision) {
		bool isVioBall = otherCollision.CompareTag("ViolastroBall");
		//If destroyed or otherCollision is not harmful, there is no need to check if the player can break it
		if(!destroyed && (otherCollision.CompareTag("Player") || otherCollision.CompareTag("AttackCollision") || isVioBall)) {
			bool playerAbove = Player.instance.transform.position.y > transform.position.y + 0.75f;
			// <- Breaking conditions ->
			// The player is sliding
			// OR The player is above and has a downwards or 0 velocity (downwards properties so there is less need to check for them) OR
			// The player is kicking OR
			// The player is dashing OR
			// The player is slamming OR
			// The bottle was hit by a ViolastroBall
			if((Player.instance.sliding || (playerAbove && Player.instance.velocity.y <= 0f) || Player.instance.airKicking || Player.instance.dashing || Player.instance.slamming) || isVioBall) {
				Shatter(playerAbove, isVioBall);
			}
		}
	}
	public void Shatter(bool bounce, bool isViolastroBall = false) {
		destroyed = true;
		collision.gameObject.SetActive(false);
		gameObject.layer = 0;
		shatterPtcl.Emit(8);
		sprite.enabled = false;
		AudioManager.instance.PlaySound(SoundEffects.Objects, "BottleBreak", false);
		shineEmitter.Stop();
		if(objLight) {
			Destroy(objLight.gameObject);
		}
		if(bounce && !Player.instance.dashing && !Player.instance.airKicking && !isViolastroBall && !Player.instance.homingAttacking) {
			Player.instance.Bounce();
		}
		if(!Player.instance.fairy && !isViolastroBall) { // Spawn fairy
			GameObject newFairy = Instantiate(fairy, transform.position, Quaternion.identity);
			Player.instance.fairySprite = newFairy.GetComponent<SpriteRenderer>();
			if(behindWater && Player.instance.swimming) {
				Player.instance.playerSwim.SetFairy();
			}
		// If the player already has the fairy (or a ViolastroBall broke the bottle), spawn the extra gems instead, unless this bottle already dropped them
		} else if(!FairyBottleManager.DidBottleDropGems(transform.name)) {
			SpawnGems();
		}
		Destroy(gameObject, 2f);
	}
	public bool IsDead() {
		return destroyed;
	}
	public bool EnvironmentKills() {
		return false;
	}
	public bool CanHomingAttack() {
		return true;
	}
	public void Kill() {
		if(!destroyed) {
			Shatter(false);
		}
	}
	private void LateUpdate() {
		if(setup && !destroyed) {
			collision.enabled = !Player.instance.slamming && !Player.instance.dashing && !Player.instance.airKicking;
		}
	}
}
