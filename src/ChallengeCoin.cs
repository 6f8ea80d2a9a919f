/*
 * Drives a challenge coin that bobs in place, can be collected, hidden, made to reappear and
 * reset. After any scene transition ends, CheckStats looks up the active scene's saved stats. If
 * this coin's name is recorded there, it switches to a ghost animation and marks the coin as
 * already collected. Touching the coin plays effects, tells the HUD and CollectibleManager, and
 * tweens the coin up as it fades out. Only a first-time pickup is added to coinsCollected. The
 * flags used, animating and hidden stop the sine bob in Update while any of these states apply.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using MEC;

public class ChallengeCoin : MonoBehaviour
{
    float ySpeed = 2.5f;
    public ChallengeCoinType coinType;
    [SerializeField] bool behindWater;

    [SerializeField] ParticleSystem burst;
    [SerializeField] ParticleSystem sparks;
    [SerializeField] ParticleSystem shine;
    [SerializeField] ParticleSystem beams;
    [SerializeField] ParticleSystem glowParticleSmall;
    [SerializeField] ParticleSystem glowParticleBig;
    ParticleSystem[] particles;

    float yStart;
    float timeAnimate;
    bool used, animating, hidden, collected;

    Animator anim;
    SpriteRenderer coinSprite;
    LightingSpriteRenderer2D glowLight;

    private void OnEnable()
    {
        // anim is only assigned in Start, so this replays the crescent animation only on
        // re-enables after the first one.
        if (anim)
        {
            switch (coinType)
            {
                case ChallengeCoinType.CrescentL:
                    anim.Play("CrescentL");
                    break;
                case ChallengeCoinType.CrescentR:
                    anim.Play("CrescentR");
                    break;
            }
        }
    }

    private void Awake()
    {
        coinSprite = GetComponent<SpriteRenderer>();
        glowLight = transform.Find("Light").GetComponent<LightingSpriteRenderer2D>();
    }

    private void Start()
    {
        anim = GetComponent<Animator>();
        timeAnimate = Time.time;

        switch (coinType)
        {
            case ChallengeCoinType.CrescentL:
                anim.Play("CrescentL");
                break;
            case ChallengeCoinType.CrescentR:
                anim.Play("CrescentR");
                break;
        }

        yStart = transform.position.y;

        if (behindWater)
        {
            coinSprite.sortingLayerName = "BehindGround";

            particles = new ParticleSystem[] { burst, sparks, shine, beams, glowParticleSmall, glowParticleBig };

            for (int i = 0; i < particles.Length; i++)
            {
                particles[i].GetComponent<ParticleSystemRenderer>().sortingLayerName = "BehindGround";
                // With behindWater set, each particle system is moved to the BehindGround sorting
                // layer and set to local z 1.
                particles[i].transform.localPosition = new Vector3(0, 0, 1);
            }
        }

        Timing.RunCoroutine(CheckStats().CancelWith(gameObject));
    }

    IEnumerator<float> CheckStats()
    {
        // Waits until no transition is playing before reading the saved stats.
        while (Transitions.TransitionPlaying)
        {
            yield return Timing.WaitForOneFrame;
        }

        // Find returns null when the active scene has no stats entry, and the check below handles
        // that case.
        PlayerLevelStats stats = PlayerData.playerValues.playerLevelStats.Find(data => data.levelName == UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        if (stats != null && stats.challengeCoins.Contains(gameObject.name))
        {
            switch (coinType)
            {
                case ChallengeCoinType.CrescentL:
                    anim.Play("Ghost_CrescentL");
                    break;
                case ChallengeCoinType.CrescentR:
                    anim.Play("Ghost_CrescentR");
                    break;
                case ChallengeCoinType.Coin:
                    anim.Play("Ghost_Coin");
                    break;
            }
            collected = true;
            LevelHUD.instance.CoinCollected(coinType, false, false);

            // Checked first so a coin re-registered after a reload is not added to savedCoins
            // twice.
            if (!CollectibleManager.instance.savedCoins.Contains(gameObject))
            {
                CollectibleManager.instance.savedCoins.Add(gameObject);
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Requiring alpha above 0 keeps a hidden, fully transparent coin from being picked up.
        if (collision.CompareTag("Player") && !used && coinSprite.color.a > 0)
        {
            used = true;
            shine.Stop();
            sparks.Emit(10);
            burst.Emit(1);
            beams.Stop();
            glowParticleBig.Stop();
            glowParticleSmall.Stop();

            // A coin that was already saved is not counted as newly collected. The HUD still gets
            // told, with the collected flag.
            if (!collected)
            {
                CollectibleManager.instance.coinsCollected.Add(gameObject);
            }

            AudioManager.instance.PlaySound(SoundEffects.Collectibles, "ChallengeCoin");
            LevelHUD.instance.CoinCollected(coinType, true, collected);
            CollectibleManager.instance.UpdateCollectibles();
            StartCoroutine(CollectCoin());
        }
    }

    IEnumerator CollectCoin()
    {
        // Rises 1 unit over 1 s. The light fades over the first 0.5 s and the sprite fades over
        // the second.
        anim.speed = 2;
        transform.DOLocalMoveY(transform.localPosition.y + 1, 1);
        glowLight.DOAlpha(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        coinSprite.DOColor(new Color(1, 1, 1, 0), 0.5f);
    }

    /// <summary>
    /// Restores the look and the bob start, but leaves collected and hidden unchanged.
    /// </summary>
    public void ResetCoin()
    {
        coinSprite.color = new Color(1, 1, 1, 1);
        transform.position = new Vector2(transform.position.x, yStart);
        anim.speed = 1;
        used = false;
        shine.Play();
        beams.Play();
        glowParticleBig.Play();
        glowParticleSmall.Play();
        glowLight.alpha = 1;
    }

    IEnumerator AppearAnimation()
    {
        shine.Play();
        sparks.Emit(10);
        beams.Play();
        glowParticleBig.Play();
        glowParticleSmall.Play();

        glowLight.DOAlpha(1, 0.5f);
        coinSprite.DOColor(new Color(coinSprite.color.r, coinSprite.color.g, coinSprite.color.b, 1), 0.5f).SetEase(Ease.Linear);
        // The coin starts 1.5 units below its current spot and springs back up over 1 s. The 1.05
        // s wait lets that tween finish before the bob starts again.
        Vector3 finalPos = transform.position;
        transform.position -= new Vector3(0, 1.5f);
        transform.DOMove(finalPos, 1).SetEase(Ease.OutBack);

        yield return new WaitForSeconds(1.05f);

        animating = false;
        hidden = false;
        // Resets the sine phase to zero, so the bob restarts at yStart.
        timeAnimate = Time.time;
    }

    public void AnimateAppear()
    {
        if (!animating)
        {
            animating = true;
            StartCoroutine(AppearAnimation());
        }
    }

    public void Hide()
    {
        hidden = true;
        coinSprite.color = new Color(coinSprite.color.r, coinSprite.color.g, coinSprite.color.b, 0);
        shine.Stop();
        glowLight.alpha = 0;
        beams.Stop();
        glowParticleBig.Stop();
        glowParticleSmall.Stop();
    }

    private void Update()
    {
        if (!used && !animating && !hidden)
        {
            // Offset is sin(t × 2.5) × 0.25: it swings ±0.25 units around yStart, with a period of
            // about 2.5 s.
            transform.position = new Vector2(transform.position.x, yStart + Mathf.Sin((Time.time - timeAnimate) * ySpeed) * 0.25f);
        }
    }
}
