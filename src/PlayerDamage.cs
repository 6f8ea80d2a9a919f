using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerDamage : MonoBehaviour
{

    [SerializeField]
    private Animator deathParticlesPoof;
    [SerializeField]
    private Transform deathParticleContainer;

    private float invincibilityFramesSeconds         = 1f;
    private float knockbackTime                      = 0.25f;

    private bool iFrames = false; // This is the bool that decides whether the player should flicker or not

    private Player player;

    void Start()
    {
        // Assigns the base script to a variable.
        player = GetComponent<Player>();
    }
    System.Collections.IEnumerator InvincibleFrames()
    {
        iFrames = true;

        yield return new WaitForSeconds(invincibilityFramesSeconds);

        iFrames = false;

        player.invincible = false;
        player.sprite.enabled = true;
    }


    System.Collections.IEnumerator FadeToNewScene()
    {
        yield return new WaitForSeconds(0.3f);

        Transitions.DoTransition()
            .SetScene(SceneManager.GetActiveScene().buildIndex)
            .SetDuration(0.6f, 0.4f)
            .SetStyle(TransitionStyle.WarpedStar, TransitionStyle.TopBottom)
            .SetEase(Ease.Linear, Ease.InQuad)
            .DisableInput(true)
            .SetTimeScale(null, 1)
            .UnloadLevelObjects(false);
    }

    System.Collections.IEnumerator DamageCooldown()
    {
        yield return new WaitForSeconds(knockbackTime);

        player.invincible = true;

        StartCoroutine(InvincibleFrames());

        player.takingDamage = false;
        player.anim.SetBool("TakingDamage", false);
    }

    System.Collections.IEnumerator DamagePow()
    {
        GameObject newPow = Instantiate(player.slidePow, transform.position + (Vector3.right * 0.2f * player.faceDirection), Quaternion.identity);
        yield return new WaitForSeconds(0.07f);
        Destroy(newPow);
    }

    public void TakeDamage(Vector3 dmgPos = new Vector3(), bool instantKill = false, bool knockback = true)
    {
        // Stops a rare issue with the player not being assigned on a reset
        if (player == null) return;

        // Stops the player from taking damage while debugging
        if (player && player.debugEnabled || player.physicsDisabled) return;

        // The reason this takedamage function is called is because a collision happened.
        // Just because the damagepos is different for collisions, and I only want it used then.
        // takingDamage is used for stepping on kettiy's, who will use instantKill
        // Fairy is never null, it is returned only when it's dead so this is the first check.
        if (!player.takingDamage || instantKill)
            if (player.fairy != null && !instantKill && !player.invincible)
            {
                player.CancelAbilities();
                
                if (player.onHook)
                {
                    player.onHook = false;
                    player.anim.SetBool("HookHanging", false);
                }

                player.takingDamage = true;
                player.wallSliding = false;
                player.wallJumping = false;

                // Stop the wall slide sound
                AudioManager.instance.StopSound(SoundEffects.Player, "WallSlide");
                PlayerInput.instance.sprinting = false;

                // Damage direction
                player.damageDir = Mathf.Sign(transform.position.x - dmgPos.x);
                player.faceDirection = -player.damageDir;

                // Set the player's Y velocity to 0 if no instantKill and if the player is not invincible
                player.velocity.y = 0;

                player.StopSlideKick(false);
                player.StopSprint(true);

                player.fairy.GetComponent<Fairy>().FairyDeath();

                // play sound
                AudioManager.instance.PlaySound(SoundEffects.Player, "TakeDamage");

                player.anim.Play("Damage");
                player.anim.SetBool("TakingDamage", true);
                player.anim.SetBool("TakingDamage", true);
                player.anim.SetBool("WallSliding", false);

                StartCoroutine(DamageCooldown());
                StartCoroutine(DamagePow());

                return;
            }
            else if(player.invincible && !instantKill)
            {
                if(knockback)
                {
                    float direction = Mathf.Sign(transform.position.x - dmgPos.x);
                    player.velocity.x = (direction * 10);
                }
            }
            else
            {
                // Can get here if you are dead and have a collision, so no fairy exists.
                KillPlayer();
            }
    }

    public void KillPlayer()
    {
        if (!player.dead)
        {
            PlayerData.playerValues.deaths++;

            // Hides the character orb ui
            if(CharacterOrbs.instance != null)
                CharacterOrbs.instance.gameObject.SetActive(false);


            // Stop the update call from running again.
            print("Player died.");
            player.dead = true;
            player.StopSprint(true);

            if(player.fairy)
                player.fairy.FairyDeath();

            deathParticlesPoof.transform.parent.gameObject.SetActive(true);

            deathParticleContainer.GetChild(Player.currentCharacter).gameObject.SetActive(true);

            switch(Player.currentCharacter)
            {
                case (int)Character.Cardinal:
                    deathParticlesPoof.Play("CardinalDeath");
                    break;
                case (int)Character.Azura:
                    deathParticlesPoof.Play("AzuraDeath");
                    break;
                case (int)Character.Pistachio:
                    deathParticlesPoof.Play("PistachioDeath");
                    break;
                case (int)Character.Banana:
                    deathParticlesPoof.Play("BananaDeath");
                    break;
            }

            player.characterSwapping.sweat.SetActive(false);
            player.sprite.gameObject.SetActive(false);

            AudioManager.instance.PlaySound(SoundEffects.Player, "TakeDamage");

            StartCoroutine(FadeToNewScene());
        }
    }

    void Update()
    {
        // This is for invincibility flashing:
        if (player.invincible && Time.timeScale > 0)
            if(iFrames)
                player.sprite.enabled = !player.sprite.enabled;
    }
}
