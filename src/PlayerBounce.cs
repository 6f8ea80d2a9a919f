/*
 * Applies bounces to the Player. ParasolBounce is used for stabbing into goo, and Bounce takes an
 * optional fixed height or direction. Both restore jump, dash and ability state, and both can
 * spawn the short pow effect, which is rate-limited by a timer that Update advances every frame.
 */
using System.Collections;
using UnityEngine;

public class PlayerBounce : MonoBehaviour {
    [HideInInspector] public ParticleSystemRenderer stabParticleRenderer;
    [SerializeField] private ParticleSystem stabParticle;

    private Player player;
    /// <summary>
    /// Seconds since the last pow effect; it starts at 0, so no pow appears in the first 0.1 s.
    /// </summary>
    private float parasolBouncedTimer;

    private void Start () {
        stabParticleRenderer = stabParticle.GetComponent<ParticleSystemRenderer> ();
        player = this.GetComponent<Player> ();
    }

    public IEnumerator ParasolPow () {
        // Rate-limits the effect to one pow per 0.1 s, since both bounce paths may start it.
        if (parasolBouncedTimer > 0.1f) {
            parasolBouncedTimer = 0;
            AudioManager.instance.PlaySound (SoundEffects.Player, "ParasolStab", false);
            stabParticleRenderer.sortingLayerName = player.swimming ? "BehindGround" : "ParticlesMain";
            stabParticle.Emit (7);
            // Spawns the pow 0.6 units toward gravity from the player and destroys it after 0.07
            // s. While swimming, it is drawn one order above the player sprite on the player's
            // layer.
            var newPow = Instantiate (player.slidePow, transform.position - Vector3.up * 0.6f * player.gravityDirection,
                Quaternion.identity);
            if (player.swimming) {
                var sr = newPow.GetComponent<SpriteRenderer> ();
                sr.sortingLayerName = player.sprite.sortingLayerName;
                sr.sortingOrder = player.sprite.sortingOrder + 1;
            }
            yield return new WaitForSeconds (0.07f);
            Destroy (newPow);
        }
    }

    public void ParasolBounce () {
        if (!player.dead) {
            player.forceBounceVelocity = false;
            // Sets the override flag so later bounce handling can tell that this bounce came from
            // the parasol.
            player.doOverwriteParasolBounce = true;
            player.canDash = true;
            player.jumped = true;
            player.glideShortJumped = false;
            player.doubleJumped = false;
            // A goo stab always gives a full jump against gravity.
            player.velocity.y = player.maxJumpVelocity * player.gravityDirection;

            StartCoroutine (ParasolPow ());
            CameraController.instance.SetY(false);
            player.fallTime = player.timeBeforeFalling;
            player.ResetAbilities ();
            player.RechargeAbilities ();
            CharacterSwapUI.instance.OnBounce ();
        }
    }

    private IEnumerator SpringVelocity(float velocityX) {
        float springBounceTime = 0.25f;
        // Holds horizontal velocity at the spring's x for 0.25 s so ground friction or input
        // cannot cancel it; a dash ends the hold early.
        while (springBounceTime > 0f && !player.dashing) {
            player.velocity.x = velocityX;
            springBounceTime -= Time.deltaTime;
            yield return null;
        }
    }

    public void Bounce (float yVelocity = 0f, bool forceVelocity = false, Vector2? bounceDir = null, bool overwriteParasolBounce = false) {
        // While slamming, a bounce without forceVelocity only pauses the slide and returns. A
        // forced bounce clears the slam flags only with the iron oyster; without it, the bounce
        // goes ahead with the slam flags still set.
        if (player.slamming || player.slammedInWater) {
            if (!forceVelocity) {
                player.SlidePause ();
                return;
            } else if (forceVelocity && player.ironOyster) {
                player.slammedInWater = false;
                player.slamming = false;
                player.anim.Play ("Jump");
            }
        }
        // Clearing the ground contact keeps code later in this frame from treating the player as
        // grounded.
        player.controller.collisions.below = false;

        if (player.sliding) player.StopSlideKick (false);
        if (player.longJumping) {
            player.anim.SetBool ("LongJumping", false);
            player.longJumping = false;
        }

        if (Player.currentCharacter == (int)Character.Pistachio) {
            // A bounce refunds 20% of timeGlide and lifts the out-of-stamina lock. A running glide
            // drops to glideVelocity -4 with glideStarted cleared, so the next glide in this fall
            // is free.
            player.glideTimer += (player.timeGlide * 0.2f);
            player.ranOutOfStamina = false;
            if (player.gliding) {
                player.glideVelocity = -4;
                player.glideStarted = false;
            }
        }
        if (player.parasolStabbing)
            StartCoroutine (ParasolPow ());

        player.abilities.CancelAbility ();
        if (player.crawling)
            player.main["StopCrawl"] ();
        if (player.sliding) player.StopSlideKick (false);
        SpriteSquishing.JumpSquish (player.spriteContainer);
        player.forceBounceVelocity = forceVelocity;
        player.doOverwriteParasolBounce = overwriteParasolBounce;
        player.jumped = true;
        player.fallTime = player.timeBeforeFalling;

        // Velocity is chosen in three ways. With no height and no direction, the result is a full
        // jump. With a direction, and either no stab or an override, the direction sets y and
        // replaces x only if |x| > 0.01; Bounce(0, false, (8, 12)) gives x 8 held for 0.25 s and y
        // 12 along gravity. Otherwise y is yVelocity along gravity, so a direction given during a
        // stab without override is ignored.
        if (yVelocity == 0f && !bounceDir.HasValue) {
            player.velocity.y = player.maxJumpVelocity * player.gravityDirection;
        } else if (bounceDir.HasValue && (!player.parasolStabbing || overwriteParasolBounce)) {
            player.velocity.x = Mathf.Abs(bounceDir.Value.x) > 0.01f ? bounceDir.Value.x : player.velocity.x;
            player.velocity.y = bounceDir.Value.y * player.gravityDirection;
            if (Mathf.Abs(bounceDir.Value.x) > 0.01f) {
                StartCoroutine(SpringVelocity(bounceDir.Value.x));
            }
        } else
            player.velocity.y = yVelocity * player.gravityDirection;

        player.anim.SetBool ("Jumping", true);
        player.anim.SetBool ("Falling", false);
        player.fallTime = player.timeBeforeFalling;
        CharacterSwapUI.instance.OnBounce ();
        player.RechargeAbilities ();
        player.ResetAbilities ();
        CameraController.instance.SetY(false);
    }

    private void Update() {
        parasolBouncedTimer += Time.deltaTime;
    }
}
