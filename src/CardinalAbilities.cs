/*
 * Implements Cardinal's two abilities: a double jump with an attacking twirl hitbox and light as
 * the primary, and a horizontal air kick with its own hitbox and flame or bubble effects as the
 * secondary. DoubleJump sets the jump velocity, enables the twirl and starts DoubleJumpEnded,
 * which disables the hitbox after 0.25 s and fades the light; LightFadeComplete then hides it.
 * AirKick picks an effect set with SetKickParticles and places it with SetKickEffectPositions, in
 * that order, because kickParticle and kickSprite stay unset until the first call. Update keeps
 * the kick going and ends it on landing, turning or a max slope through StopAirKick.
 */
using System.Collections; 
using UnityEngine;
using DG.Tweening;

public class CardinalAbilities : PlayerAbilities {
    
    //Double Jump
    private float kickSpeed = 15f;

    [SerializeField]
    private ParticleSystem dJumpSmoke;
    [SerializeField]
    private BoxCollider2D twirlCollision;
    [SerializeField]
    private LightingSpriteRenderer2D twirlLight;
    [SerializeField]
    private LightingSpriteRenderer2D airKickLight;
    [SerializeField]
    private GameObject flameTwirl;
    [SerializeField]
    private GameObject waterTwirl;
    /// <summary>
    /// Light alpha from Start; each double jump fades the light from 0 up to this over 0.2 s.
    /// </summary>
    float twirlLightIntensity; 


    [Header("Airkick")]
    [SerializeField]
    private SpriteRenderer airkickSpriteFlame = null;
    [SerializeField]
    private ParticleSystem airkickFlameParticle = null;
    [SerializeField]
    private SpriteRenderer airkickSpriteBubble = null;
    [SerializeField]
    private ParticleSystem airkickBubbleParticle = null;
    /// <summary>
    /// faceDirection times the dir argument; Update ends the kick once faceDirection no longer
    /// matches it.
    /// </summary>
    int kickDir;

    /// <summary>
    /// Baseline twirl hitbox; underwater it becomes 2.5 wide and 1.1 taller.
    /// </summary>
    Vector2 twirlCollisionSize;
    Animator flameTwirlAnim;
    Player player;

    ParticleSystem kickParticle;
    SpriteRenderer kickSprite;

    void Start() {
        flameTwirlAnim = flameTwirl.GetComponent<Animator>();
        player = GetComponent<Player>();
        twirlLightIntensity = twirlLight.alpha;
        twirlCollisionSize = twirlCollision.size;
        player.airKickLandTimer = 0f;
    }

    /// <summary>
    /// Tween callback; the light stays on if a new double jump began during the fade.
    /// </summary>
    void LightFadeComplete() {

        if (!player.doubleJumping)
            twirlLight.gameObject.SetActive(false);

    }

    /// <summary>
    /// Timeline: after 0.05 s the flame plays its end animation, and 0.2 s later the hitbox and
    /// doubleJumping clear and the light fades over 0.25 s.
    /// </summary>
    IEnumerator DoubleJumpEnded() {

        yield return new WaitForSeconds(0.05f);
        if (flameTwirl.activeInHierarchy) flameTwirlAnim.Play("End");
        player.anim.SetBool("DoubleJumped", false);
        yield return new WaitForSeconds(0.2f);
        twirlCollision.enabled = false;
        player.doubleJumping = false;
        twirlLight.DOAlpha(0, .25f).OnComplete(LightFadeComplete);
    }

    void DoubleJump() {

        if (player.dead)
            return;

        // doubleJumped is cleared only on landing or climbing in Update, giving one double jump
        // per airtime.
        if (player.doubleJumped || player.CrawlRaycast() || !player.playerJump.CheckCanJump())
            return;
        if (player.airKicking && player.playerJump.CheckAirKickCollision())
            return;
        if (player.longJumping)
            player.main["StopLongJump"].Invoke();

        CharacterSwapUI.instance.OnAbilityUsed();
        // Any running air kick ends so the double jump replaces it.
        StopAirKick();
        player.ResetCollider();
        player.playerUtils.CheckForCeilings();
        player.forceBounceVelocity = false;
        if (CameraController.instance)
            CameraController.instance.SetY(false);
        player.doubleJumped = true; //Start double jump properly
        player.doubleJumping = true; //Start the same animation as just double jumping
        player.anim.SetBool("DoubleJumped", true);
        player.anim.Play("DoubleJumpEntrance");
        AudioManager.instance.PlaySound(SoundEffects.Player, "DoubleJump");
        
        //Give momentum
        var newVelocity = Mathf.Clamp((Mathf.Abs(player.velocity.x) / 1.8f), 0, player.defaultSpeed);
        player.velocity.x = newVelocity * Mathf.Sign(player.velocity.x);
        player.moveSpeed = Mathf.Clamp(newVelocity, 4, player.defaultSpeed);

        // If gravityDirection is 1 and maxJumpVelocity is 20, this gives 18.5.
        player.velocity.y = (player.maxJumpVelocity * player.gravityDirection) - 1.5f; //Actual double jump velocity


        // Out of water: smoke and flame twirl with the normal hitbox. In water: water twirl with
        // the larger hitbox.
        if (!player.swimming) {
            dJumpSmoke.Emit(7);
            twirlCollision.size = twirlCollisionSize;
            flameTwirl.SetActive(true);
            flameTwirlAnim.Play("Loop");
        }
        else {
            waterTwirl.SetActive(true);
            twirlCollision.size = new Vector2(2.5f, twirlCollisionSize.y + 1.1f);
        }

        twirlCollision.enabled = true; //Attack hitbox
        twirlLight.alpha = 0;
        twirlLight.DOAlpha(twirlLightIntensity, 0.2f);
        twirlLight.gameObject.SetActive(true);
        StartCoroutine(DoubleJumpEnded());
    }

    void SetKickParticles(bool swimming) {
        kickParticle = (swimming) ? airkickBubbleParticle : airkickFlameParticle;
        kickSprite = (swimming) ? airkickSpriteBubble : airkickSpriteFlame;
    }

    /// <summary>
    /// Taking the absolute value of each current offset before applying the sign lets repeated
    /// calls mirror correctly whatever side the effects were on. Particle and sprite offsets also
    /// follow gravityDirection, and the light sits on the opposite side (-kickDir).
    /// </summary>
    public void SetKickEffectPositions(int dir = 1) {
        kickDir = (int)player.faceDirection * dir;

        player.sprite.transform.localRotation = Quaternion.Euler(0, 0, -20 * kickDir);

        player.airKickHitbox.offset = new Vector2(Mathf.Abs(player.airKickHitbox.offset.x) * kickDir, player.airKickHitbox.offset.y);
        player.airKickHitbox.enabled = true;

        var currentKickParticleObjectPosition = kickParticle.transform.localPosition;
        kickParticle.transform.localPosition = new Vector3(Mathf.Abs(currentKickParticleObjectPosition.x) * kickDir * player.gravityDirection, currentKickParticleObjectPosition.y, currentKickParticleObjectPosition.z);

        var currentKickParticleRotation = kickParticle.transform.localRotation.eulerAngles;
        // min(y, 360 - y) undoes Euler wrap-around, so 330 becomes 30, before the sign is applied.
        kickParticle.transform.localRotation = Quaternion.Euler(currentKickParticleRotation.x, Mathf.Min(currentKickParticleRotation.y, 360 - currentKickParticleRotation.y) * kickDir, currentKickParticleRotation.z);
        kickParticle.Play();

        var currentKickSpritePosition = kickSprite.transform.localPosition;
        kickSprite.transform.localPosition = new Vector3(Mathf.Abs(currentKickSpritePosition.x) * kickDir * player.gravityDirection, currentKickSpritePosition.y, currentKickSpritePosition.z);

        var currentLightPosition = airKickLight.transform.localPosition;
        airKickLight.transform.localPosition = new Vector3(Mathf.Abs(currentLightPosition.x) * -kickDir, currentLightPosition.y, currentLightPosition.z);
        var rot = airKickLight.transform.localRotation.eulerAngles;
        if (kickDir < 0) airKickLight.transform.localRotation = Quaternion.Euler(rot.x, rot.y, -90);
        else airKickLight.transform.localRotation = Quaternion.Euler(rot.x, rot.y, 90);

        kickSprite.flipX = (kickDir * player.gravityDirection) < 0;
     
    }


    void AirKick() {

        // Requires being airborne and not already kicking or having kicked, no slide-raycast hit,
        // out of water unless ironOyster, not hooked or crawling, falling longer than one frame,
        // and room to stand.
        if (!player.controller.collisions.below && !player.airKicking && !player.airKicked && player.slideKick.SlideRaycast() == null && (!player.swimming || (player.swimming && player.ironOyster)) && !player.onHook && player.fallTime > Time.deltaTime && !player.crawling && player.CanGetUp()) {
            if (player.longJumping)
                player.playerJump.StopLongJump();

            player.airKicked = true;
            CharacterSwapUI.instance.OnAbilityUsed();
            player.ResetCollider();
            player.airKicking = true;
            player.moveSpeed = player.sprintSpeed;

            if (player.ironOyster && player.swimming)
                player.velocity.x = kickSpeed * player.faceDirection * player.gravityMultiplier;
            else if(player)
                player.velocity.x = kickSpeed * player.faceDirection;

            // Vertical speed is zeroed so the kick starts level.
            player.velocity.y = 0;
            player.anim.SetBool("AirKicking", true);
            player.anim.Play("AirKick");
            player.slideCollisionCollider.enabled = true;
            
            SetKickParticles(player.swimming);

            AudioManager.instance.PlaySound(SoundEffects.Player, "CardinalAirKick");
            kickSprite.gameObject.SetActive(true);
            SetKickEffectPositions(1);
            airKickLight.gameObject.SetActive(true);
            airKickLight.alpha = 0;
            airKickLight.DOAlpha(1, .6f);
            kickSprite.flipX = (kickDir * player.gravityDirection) < 0;
        }
    }

    /// <summary>
    /// Does nothing unless kicking; slideCollisionCollider stays on while crawling.
    /// </summary>
    void StopAirKick() {
        if (player.airKicking) {
            player.airKicking = false;
            player.anim.SetBool("AirKicking", false);
            player.sprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
            player.airKickHitbox.enabled = false;
            if (!player.crawling)
                player.slideCollisionCollider.enabled = false;
            AudioManager.instance.StopSound(SoundEffects.Player, "CardinalAirKick");
            kickParticle.Stop();
            kickSprite.gameObject.SetActive(false);
            airKickLight.gameObject.SetActive(false);
        }
    }

    private void Update() {
        if (Player.currentCharacter != (int)Character.Cardinal)
            return;


        // Grows every frame and is zeroed on each kicking frame, so it measures time since the
        // kick last ran.
        player.airKickLandTimer += Time.deltaTime;
        // Ground, climbing or the anti-gravity floor restores the double jump and ends the kick,
        // except while sliding down a max slope.
        if ((player.controller.collisions.below || player.climbing || player.AntiGravityFloor()) && !player.controller.collisions.slidingDownMaxSlope) { //Stop airkick name was on landing
            player.doubleJumped = false;
            StopAirKick();
        }

        // Turning around or hitting a max slope ends the kick.
        if (player.airKicking && (kickDir != player.faceDirection || player.controller.collisions.slidingDownMaxSlope)) {
            StopAirKick();
            player.playerUtils.CheckForCeilings();
        }

        if (player.airKicking) {

            player.airKickLandTimer = 0f;
            // Tilt is velocity.y × 2 degrees times kickDir; vy -5 facing right gives -10°.
            player.sprite.transform.localRotation = Quaternion.Euler(0, 0, (player.velocity.y * 2) * kickDir);

            // Horizontal speed never drops below 6 while kicking.
            if (Mathf.Abs(player.velocity.x) <= 6f) {
                player.velocity.x = 6f * kickDir;
            }
            
            // Entering water mid-kick swaps flame for bubbles once, guarded by the bubble sprite
            // being inactive.
            if (player.swimming && !airkickSpriteBubble.gameObject.activeInHierarchy) {
                airkickSpriteFlame.gameObject.SetActive(false);
                airkickSpriteBubble.gameObject.SetActive(true);
                airkickFlameParticle.Stop();
                airkickBubbleParticle.Play();
                SetKickParticles(true);
                SetKickEffectPositions(1);
            }
        } else if (player.airKickHitbox) {
            if (player.airKickHitbox.enabled)
                player.airKickHitbox.enabled = false;
        }

    }

    public override void TriggerAbility() {
        DoubleJump();
    }

    /// <summary>
    /// Hides only the flame twirl and hitbox; doubleJumping and the light are left to
    /// DoubleJumpEnded.
    /// </summary>
    public override void CancelAbility() {
        flameTwirl.SetActive(false);
        twirlCollision.enabled = false;
    }

    public override void TriggerSecondAbility() {
        AirKick();
    }

    public override void CancelSecondAbility() {
        StopAirKick();
    }

    public override bool HasSecondAbility() {
        return true;
    }


}
