/*
 * Gives the Pistachio character a parasol glide as its primary ability and a parasol stab as its
 * secondary, sharing stamina and state fields kept on Player. Each frame, Update recharges or
 * drains glideTimer, starts and holds a glide while jump is held in the direction of gravity, and
 * handles the underwater glide variant. It then mirrors the timer into the green and red stamina
 * bars and stops the glide when stamina runs out. While a stab is active, a downward box cast
 * looks for goo and hands any hit to PlayerBounce.
 */
using UnityEngine;
using UnityEngine.UI;

public class PistachioAbilities : PlayerAbilities {
    [SerializeField] private GameObject pistachioSprite;
    [SerializeField] private ParticleSystem[] leafParticles;
    [SerializeField] private Animator parasol;
    [SerializeField] private LayerMask gooLayer;

    [HideInInspector] public ParticleSystemRenderer[] leafParticleRenderers;

    [SerializeField] private GameObject pistachioStamina;

    public Image staminaGreen;
    public Image staminaRed;

    /// <summary>
    /// Tracks which side the leaf emitters were last moved to, so LeafFaceDirection only
    /// repositions them when the sprite's flip changes.
    /// </summary>
    private bool flippedLeafEmitter;
    private SpriteRenderer parasolSprite;

    private Player player;

    private void Start () {
        player = this.GetComponent<Player> ();
        parasolSprite = parasol.GetComponent<SpriteRenderer> ();
        leafParticleRenderers = new ParticleSystemRenderer[leafParticles.Length];
        for (var i = 0; i < leafParticles.Length; i++) {
            leafParticleRenderers[i] = leafParticles[i].GetComponent<ParticleSystemRenderer> ();
        }

        // Stamina starts full.
        player.glideTimer = player.timeGlide;
    }

    private void LeafFaceDirection () {
        // Flipped sprites put the emitters at x = 0.37 and unflipped ones at x = -0.37, both 0.85
        // above the origin.
        if (player.sprite.flipX && !flippedLeafEmitter) {
            for (var i = 0; i < leafParticles.Length; i++) {
                leafParticles[i].gameObject.transform.localPosition = new Vector3 (0.37f, 0.85f, 0);
                flippedLeafEmitter = true;
            }
        } else if (!player.sprite.flipX && flippedLeafEmitter) {
            for (var i = 0; i < leafParticles.Length; i++) {
                leafParticles[i].gameObject.transform.localPosition = new Vector3 (-0.37f, 0.85f, 0);
                flippedLeafEmitter = false;
            }
        }
    }

    private void EnableLeafParticles (bool enable = true) {
        for (var i = 0; i < leafParticles.Length; i++) {
            if (enable) {
                // Emitting one particle before Play makes a leaf show up on the same frame the
                // glide starts.
                leafParticles[i].Emit (1);
                leafParticles[i].Play ();
            } else {
                leafParticles[i].Stop ();
            }
        }

        LeafFaceDirection ();
    }

    public void StopParticles () {
        // Clears leaves only while Pistachio is the active character; for other characters it does
        // nothing.
        if (Player.currentCharacter == (int)Character.Pistachio) {
            for (var i = 0; i < leafParticles.Length; i++)
                leafParticles[i].Stop (true, ParticleSystemStopBehavior.StopEmittingAndClear);
        }
    }

    private void StopGlide () { // normal input for glide is cut off when in water. needed for both situations
        // A dead player keeps whatever glide state it had.
        if (player.dead) return;
        if (player.gliding) {
            parasol.gameObject.SetActive (false);
            EnableLeafParticles (false);
            player.gliding = false;
            player.anim.SetBool ("Gliding", false);

            AudioManager.instance.StopSound (SoundEffects.Player, "Glide");
            pistachioSprite.transform.localPosition = Vector2.zero;
        }
        // The underwater flag is cleared even when no glide was running.
        player.underwaterGliding = false;
    }

    public void SetParasol () {
        parasolSprite.flipX = player.sprite.flipX;
        parasolSprite.sortingLayerID = player.sprite.sortingLayerID;
        // One sorting order below the player sprite, on the same layer, so the parasol draws
        // behind Pistachio.
        parasolSprite.sortingOrder = player.sprite.sortingOrder - 1;
    }

    private void Glide () {
        if (player.dead) return;
        // No glide while the time scale is at or below the character-swap slow-motion scale.
        if (Time.timeScale <= CharacterSwapUI.slowmoTimescale) return;
        if (player.CrawlRaycast () || !player.playerCrawl.CanGetUp ()) return;
        // A glide starts only while not moving upward in velocity.y, and never while hurt,
        // crawling, stabbing or with input disabled.
        if (!(player.takingDamage || PlayerInput.instance.inputDisabled || player.crawling || player.parasolStabbing) && player.velocity.y <= 0) {
            if (player.longJumping) player.main["StopLongJump"] ();
            CharacterSwapUI.instance.OnAbilityUsed ();
            player.ResetCollider ();
            EnableLeafParticles ();
            // The first glide of a fall is free and sets glideStarted. Re-opening the parasol in
            // the air after that costs 20% of timeGlide, e.g. 0.4 s when timeGlide is 2.
            // glideStarted is cleared on landing, and by Bounce while gliding.
            if (!player.controller.collisions.below && !player.AntiGravityFloor () && player.glideStarted) {
                player.glideTimer -= player.timeGlide * 0.2f;
            } else
                player.glideStarted = true;
            // Raises the sprite by 0.321 to make room for the parasol pose; StopGlide and
            // StopParasolStab put it back to zero.
            pistachioSprite.transform.localPosition = new Vector2 (0, 0.321f);
            player.anim.SetBool ("Gliding", true);
            player.anim.Play ("Pistachio_Glide", 0, 0);
            player.gliding = true;
            SetParasol ();
            parasol.gameObject.SetActive (true);
            parasol.Play ("Glide", 0, 0);
        }
    }

    void Update () {
        #region recharge

        // Recharge runs for every character, before the character check below. On ground, on an
        // anti-gravity floor, or with glideVelocity at or above zero, it refills at five times
        // real time unless swimming without the iron oyster. Falling in the air without gliding,
        // it refills at real time, but only when stamina has not run out and the player is not
        // swimming.
        if ((player.controller.collisions.below || player.AntiGravityFloor () || player.glideVelocity >= 0) && (!player.swimming || (player.swimming && player.ironOyster)))
            player.glideTimer += Time.deltaTime * 5f;
        else if (!player.gliding && !player.controller.collisions.below && (!player.ranOutOfStamina) && !player.swimming && !player.AntiGravityFloor ())
            player.glideTimer += Time.deltaTime;
        #endregion

        // Hides the stamina UI and skips the rest of the frame for other characters, or when the
        // player is dead while the UI is showing. A full bar is also hidden once not gliding.
        if (Player.currentCharacter != (int)Character.Pistachio || (pistachioStamina.activeInHierarchy && player.dead)) {
            pistachioStamina.SetActive (false);
            return;
        } else if (pistachioStamina.activeInHierarchy && staminaGreen.fillAmount >= 1f && !player.gliding)
            pistachioStamina.SetActive (false);

        if (player.gliding) {
            parasolSprite.flipX = player.sprite.flipX;
            LeafFaceDirection ();
        }

        // Taken after recharge, so a drop measured against it below means stamina was spent in
        // this frame.
        var lastTimerValue = player.glideTimer;

        // Landing, climbing, or rising while swimming without the iron oyster ends both abilities
        // and clears the short-jump and glide-started flags.
        if (player.controller.collisions.below || player.AntiGravityFloor () || player.climbing || (player.swimming && !player.ironOyster && player.velocity.y > 0)) {
            player.glideShortJumped = false;
            player.glideStarted = false;
            StopGlide ();
            StopParasolStab ();
        }

        if (Player.currentCharacter == (int)Character.Pistachio)
            if (player.swimming && !player.ironOyster && player.velocity.y >= 0f && PlayerInput.instance.CheckJumpInput () && !player.swimSurfaced && !player.ranOutOfStamina) // swimming underwater glide
            {
                if (!player.underwaterGliding) {
                    player.underwaterGliding = true;
                    pistachioStamina.SetActive (true);
                }
                player.glideTimer -= Time.deltaTime * 2f;
            } else if (player.swimming && !PlayerInput.instance.CheckJumpInput () || player.swimSurfaced || player.glideTimer <= 0) {
                player.underwaterGliding = false;
            }

        if (player.parasolStabbing && !player.dead)
            CheckParasolStab ();

        if (Player.currentCharacter == (int)Character.Pistachio && PlayerInput.instance.CheckJumpInput ()) {
            if ((player.velocity.y < 0 && !player.antiGravity) || (player.glideVelocity >= 0 || (player.velocity.y > 0 && player.antiGravity))) // detects glide if in direction of gravity
                if (!player.swimming || (player.swimming && player.ironOyster)) {
                    if (!player.gliding && player.glideTimer > 0 && !player.ranOutOfStamina)
                        Glide ();

                    if (player.gliding) {
                        // Each frame of a glide replaces vertical velocity with glideVelocity
                        // along gravity. The iron oyster out of water adds 3 more units along
                        // gravity, so the glide sinks faster.
                        player.velocity.y = player.glideVelocity * player.gravityDirection;
                        if (player.ironOyster && !player.swimming)
                            player.velocity.y -= (3 * player.gravityDirection);

                        // Stamina drains only while glideVelocity points down; a zero or positive
                        // glideVelocity holds the glide without cost.
                        if (player.glideVelocity < 0)
                            player.glideTimer -= Time.deltaTime;
                    }
                }
        }

        if (player.gliding && !PlayerInput.instance.CheckJumpInput ()) // release jump to cancel glide
        {
            if (!player.swimming || (player.swimming && player.ironOyster)) StopGlide ();
        }

        // A full timer, another character, or surfacing after a swim clamps stamina to full and
        // clears ranOutOfStamina. That flag is otherwise cleared only by Bounce, so running out
        // blocks gliding until one of these happens.
        if (player.glideTimer >= player.timeGlide || Player.currentCharacter != (int)Character.Pistachio || (player.swimming && player.swimSurfaced)) {
            player.glideTimer = player.timeGlide;
            player.ranOutOfStamina = false;
            staminaGreen.fillAmount = 1;
            if (pistachioStamina.activeInHierarchy && (player.controller.collisions.below || player.AntiGravityFloor ())) {
                pistachioStamina.SetActive (false);
            }
        } else {
            if (!pistachioStamina.activeInHierarchy && !player.dead) {
                pistachioStamina.SetActive (true);
            }
            // The green bar shows the fraction left, or 0 once stamina has run out.
            var glidePercent = player.glideTimer / player.timeGlide;
            if (!player.ranOutOfStamina)
                staminaGreen.fillAmount = glidePercent;
            else
                staminaGreen.fillAmount = 0;
            // While stamina is falling, the red bar leads the green one by 0.075. With timeGlide 2
            // and timer 1, green is 0.5 and red is 0.575.
            if (player.glideTimer - lastTimerValue < 0 && !player.ranOutOfStamina)
                staminaRed.fillAmount = (player.glideTimer / player.timeGlide) + 0.075f;
            else
                staminaRed.fillAmount = glidePercent;

            if (player.glideTimer <= 0) {
                // Clamps at zero so the bars never go negative, and ends any running glide.
                player.glideTimer = 0;
                player.ranOutOfStamina = true;
                if (player.gliding)
                    StopGlide ();
            }
        }
    }

    private void ParasolStab () {
        if (Time.timeScale <= CharacterSwapUI.slowmoTimescale) return;
        if (player.CrawlRaycast () || !player.playerCrawl.CanGetUp ()) return;
        // A stab needs the player airborne with no ceiling, not climbing and not crawling, and
        // starts only once until StopParasolStab clears it.
        if (!player.parasolStabbing && !(player.controller.collisions.below || player.AntiGravityFloor ()) && !player.controller.collisions.above && !player.climbing && !player.crawling) {
            if (player.gliding) StopGlide ();
            if (player.crawling) player.playerCrawl.StopCrawl ();
            // A slowed move speed is raised back to defaultSpeed, while a faster one is kept.
            if (player.moveSpeed < player.defaultSpeed) player.moveSpeed = player.defaultSpeed;
            CharacterSwapUI.instance.OnAbilityUsed ();
            player.ResetCollider ();

            player.playerUtils.CheckForCeilings ();

            player.parasolStabbing = true;
            player.doOverwriteParasolBounce = false;
            player.anim.SetBool ("ParasolStabbing", true);
            pistachioSprite.transform.localPosition = new Vector2 (0, 0.321f);
            // The stab points with gravity when falling or still and against it when rising. Under
            // anti-gravity, zero velocity counts as falling, so it stabs down (stabDir -1).
            if ((player.velocity.y <= 0 && !player.antiGravity) || (player.velocity.y >= 0 && player.antiGravity)) {
                player.anim.Play ("ParasolStabDown");
                player.playerUtils.stabDir = -1;
            } else if ((player.velocity.y > 0 && !player.antiGravity) || (player.velocity.y < 0 && player.antiGravity)) {
                player.anim.Play ("ParasolStabUp");
                player.playerUtils.stabDir = 1;
            }
        }
    }

    private void CheckParasolStab () {
        // The cast covers this frame's vertical travel plus half the collider height, minus the
        // cast's own thickness. At speed 10, dt 0.02 and extents 0.5, that is 0.2 + 0.5 - 0.015 =
        // 0.685. It always casts toward world down, whatever gravityDirection is.
        var distanceToCheck = (Mathf.Abs (player.velocity.y) * Time.deltaTime) + player.regularCollision.bounds.extents.y - 0.015f;
        var castSize = new Vector2 (player.regularCollision.size.x, 0.015f);
        var hit = Physics2D.BoxCast (player.rb.position, castSize, 0f, Vector2.down, distanceToCheck, gooLayer);
        // Only hits tagged BrachinGoo on gooLayer cause a bounce.
        if (hit && hit.transform.CompareTag ("BrachinGoo"))
            player.playerBounce.ParasolBounce ();
    }

    private void StopParasolStab () {
        // Under a ceiling the stab is kept and nothing changes, so it cannot end while headroom is
        // blocked.
        if (!player.controller.collisions.above) {
            if (player.parasolStabbing) {
                player.parasolStabbing = false;
                player.anim.SetBool ("ParasolStabbing", false);
                pistachioSprite.transform.localPosition = Vector2.zero;
                if (player.controller.collisions.below) {
                    player.anim.Play ("Idle");
                } else {
                    player.anim.Play ("Fall");
                    player.anim.SetBool ("Falling", true);
                }
            }
            // Cleared whenever there is headroom, even if no stab was running.
            player.doOverwriteParasolBounce = false;
        }
    }

    public override void TriggerAbility () {
        Glide ();
    }

    public override void CancelAbility () {
        StopGlide ();
    }

    public override void TriggerSecondAbility () {
        ParasolStab ();
    }

    public override void CancelSecondAbility () {
        StopParasolStab ();
    }

    public override bool HasSecondAbility () {
        return true;
    }
}
