/*
 * Keeps a companion sprite hovering behind the player, who holds it in player.fairy from Start
 * until FairyDeath clears it. Each frame, Update picks a target height, uses WallCheck raycasts to
 * drop lower or switch to the player's front side when ground is in the way, then eases toward the
 * target with SmoothDamp.
 */
using UnityEngine;

public class Fairy : MonoBehaviour
{
	private float smoothing = 0.14f;
	private float distFromPlayer = 1.5f;
	private float heightFromPlayer = 0.5f;
	[SerializeField] private GameObject fairyLight = null;
	[SerializeField] private ParticleSystem sparklesParticle = null;
	[SerializeField] private ParticleSystem poofParticle = null;
	[SerializeField] private ParticleSystem poofParticleLarge = null;
	private bool died = false;
	private SpriteRenderer sprite;
	private Animator anim;
	private Player player;
	private Vector2 velocitySmoothing;
	private float poofLargeX;
	private LayerMask collisionLayer;
	
	void Start()
	{
		player = Player.instance;
		collisionLayer = LayerMask.GetMask("Ground");
		sprite = GetComponent<SpriteRenderer>();
		anim = GetComponent<Animator>();
		player.fairy = this;
		// Stored so the large poof can be mirrored; with poofLargeX 0.5 and faceDirection -1 it
		// sits at -0.5.
		poofLargeX = poofParticleLarge.transform.localPosition.x;
	}
	
	void ResetToNormalFairy() {
		sparklesParticle.Emit(5);
		poofParticleLarge.Emit(1);
		poofParticleLarge.transform.localPosition = new Vector3(poofLargeX * player.faceDirection, poofParticleLarge.transform.localPosition.y, 0f);
		anim.Play("Fairy_Fly");
	}

	public void FairyDeath() {
		died = true;
		fairyLight.SetActive(false);
		sprite.enabled = false;
		sparklesParticle.Emit(8);
		poofParticle.Emit(1);
		// Stays for 1 second so the particles can play, while died stops Update from moving it.
		Destroy(gameObject, 1f);
		player.fairy = null;
	}
	
	private bool WallCheck(float dir, float goalY, Vector2 playerPos) {
		Vector2 raycastPos = new Vector2(playerPos.x, goalY);
		// Casts 1.9 units from the player's x at goalY toward the fairy's side, leftward when dir
		// is 1; hits tagged One-sided are not walls.
		RaycastHit2D outerRaycastHit = Physics2D.Raycast(raycastPos, Vector2.left * dir, 1.9f, collisionLayer);
		Vector2 innerRaycastPos = new Vector2(playerPos.x, goalY);
		RaycastHit2D innerRaycastHit = Physics2D.Raycast(innerRaycastPos, Vector2.left * dir, 1.9f, collisionLayer);
		Debug.DrawRay(raycastPos, Vector2.left * dir, Color.red);
		Debug.DrawRay(innerRaycastPos, Vector2.left * dir, Color.red);

		if(outerRaycastHit && !outerRaycastHit.transform.CompareTag("One-sided")) {
			return (outerRaycastHit);
		}
		return innerRaycastHit && !innerRaycastHit.transform.CompareTag("One-sided") && innerRaycastHit;
		
	}

	void Update()
	{
		if(!died) {
			Vector2 playerPos = player.rb.position;
			float playerFacingDirection = player.faceDirection;
			float goalY;
			if(player.crawling || player.sliding) {
				goalY = playerPos.y - 0.4f;
			} else {
				goalY = playerPos.y + heightFromPlayer;
			}
			bool wall = WallCheck(playerFacingDirection, goalY, playerPos); // If there is a wall we fly lower, unless the wall is there too, then we reverse direction
			if(wall) {
				// If the lower probe is clear the fairy drops to 0.4 below the player, otherwise
				// it moves to the side the player faces.
				if(!WallCheck(playerFacingDirection, playerPos.y - 0.5f, playerPos)) {
					goalY = playerPos.y - 0.4f;
				} else {
					playerFacingDirection = -(playerFacingDirection);
				}
			}
			// Bobs by Sin(time * 4) / 20, at most 0.05; a player at (10, 2) facing right gives
			// roughly (8.5, 2.5).
			Vector2 goalPos = new Vector2(playerPos.x - distFromPlayer * playerFacingDirection, goalY + Mathf.Sin(Time.time * 4) / 20);
			sprite.flipX = player.faceDirection < 1f;
			transform.position = Vector2.SmoothDamp(transform.position, goalPos, ref velocitySmoothing, smoothing); // Make him smoothly approach the position next to the player
		}
	}
}
