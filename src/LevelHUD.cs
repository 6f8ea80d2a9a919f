/*
 * Slides the level HUD's character wheel, gem counter and coin panel in and out. Update shows
 * everything after the player has stood still for one second and hides it as soon as the player
 * moves. ShowHUDElement gives a single element a two-second timer that keeps it visible while
 * moving, and CheckHUDTimer hides it when that runs out. DisableHUD and EnableHUD force the whole
 * HUD away and back, slow motion moves the wheel to the centre, and collected challenge coins fill
 * in their parts with a glow effect.
 */
using DG.Tweening;
using System.Collections.Generic;
using MEC;
using UnityEngine;
using UnityEngine.UI;

public class LevelHUD : MonoBehaviour
{
	public static LevelHUD instance;

	[HideInInspector] public bool slowmoTweening;
    [HideInInspector] public bool standingStill = true;
    [HideInInspector] public bool forceShowHUD;
    [HideInInspector] public bool hideStats;
    [HideInInspector] public bool hideAbilityUI;
    [HideInInspector] public bool lockCharacterWheel;

    [SerializeField] RectTransform charWheel;
    [SerializeField] RectTransform gemHUD;
    [SerializeField] RectTransform coinHUD;
    [SerializeField] RectTransform charWheelCentered;
    [SerializeField] ParticleSystem poofParticle;
    [SerializeField] GameObject coinCompleteSparks;
    [SerializeField] Image glow;
    [SerializeField] Text gemCounterText;

    [SerializeField] GameObject[] coinPartsFilled;
	[SerializeField] GameObject[] coinPartsOutlined;

	Player player;
    RectTransform glowRect;

    /// <summary>
    /// These are anchored positions: the wheel is only partly hidden during normal play and fully
    /// hidden by DisableHUD, while the gem and coin panels each have a single hidden position.
    /// </summary>
    Vector2 charWheelPosPartiallyHidden = new Vector2(60, -48);
    Vector2 charWheelPosFullyHidden = new Vector2(60, -105);
    Vector2 charWheelPosOrigin;
    Vector2 charWheelPosSlowMo = new Vector2(400, 100);

    Vector2 gemPosOrigin;
    Vector2 gemPosHidden = new Vector2(16, 40);
    Vector2 coinPosOrigin;
    Vector2 coinPosHidden = new Vector2(0, 68);

    const float showHUDStandStillTime = 1f;
    const float showHUDOnUpdateTime = 2f;
    const float animateHUDTimeIn = 0.3f;
    const float animateHUDTimeOut = 0.25f;

    float standingStillTimer;
    float coinTimer;
    float gemTimer;
    [HideInInspector] public float charWheelTimer;

    bool forceHideUI;
    bool slowmo;

    void Awake()
	{
		instance = this;
	}

	void Start()
	{
		player = Player.instance;
        glowRect = glow.GetComponent<RectTransform>();

        charWheelPosOrigin = charWheel.anchoredPosition;
        gemPosOrigin = gemHUD.anchoredPosition;
        coinPosOrigin = coinHUD.anchoredPosition;

        // A saved 1 turns the option on and any other stored int turns it off; a missing key keeps
        // the field's default.
        if (PlayerPrefs.HasKey("HideAbilityIcons"))
        {
            hideAbilityUI = PlayerPrefs.GetInt("HideAbilityIcons") == 1;
        }

        if (PlayerPrefs.HasKey("LockCharacterWheel"))
        {
            lockCharacterWheel = PlayerPrefs.GetInt("LockCharacterWheel") == 1;
        }

        // Display gem counter in current level.
        UpdateGemCounter();

        Timing.RunCoroutine(_Start());
    }

    IEnumerator<float> _Start()
    {
        // Waits one frame so the saved coins are read after the Start methods of objects in the
        // scene have run; each saved coin is redrawn without animation.
        yield return Timing.WaitForOneFrame;

        foreach (GameObject coin in CollectibleManager.instance.savedCoins)
        {
            CoinCollected(coin.GetComponent<ChallengeCoin>().coinType, false, false);
        }
    }

    void Update()
    {
        // Do not perform this update if the HUD is force hidden.
        if (forceHideUI)
        {
            // Both early returns also skip the element timers, so the timers stay frozen while the
            // HUD is disabled or the swap UI is in slow motion.
            return;
        }

        // Don't show the hud if there is character swap ui.
        if (CharacterSwapUI.slowmo)
        {
            return;
        }

        // If the player is standing still.
        if (forceShowHUD || PlayerStandingStill())
        {
            // The timer is capped at one second, so standingStill flips once and ShowHUD(All) runs
            // only on that frame, not on every frame.
            standingStillTimer += Time.deltaTime;

            // Maximum cap of standing still timer.
            if (standingStillTimer > showHUDStandStillTime)
            {
                standingStillTimer = showHUDStandStillTime;
            }

            if (!standingStill && standingStillTimer >= showHUDStandStillTime)
            {
                standingStillTimer = showHUDStandStillTime;
                standingStill = true;

                // Show HUD
                ShowHUD(LevelHUDElement.All);
            }
        }
        else
        {
            // Reset standing still timer as player is moving.
            standingStillTimer = 0f;
            // Moving hides every element whose own timer is zero, because HideHUD(All) checks
            // those timers, so recently updated elements stay up.
            standingStill = false;

            // Also hide everything when the player is moving.
            HideHUD(LevelHUDElement.All);
        }

        // Check timers.
        CheckHUDTimer(ref charWheelTimer, LevelHUDElement.CharacterWheel);
        // Example: the player picks up a gem mid-run, so gemTimer becomes 2 and the panel slides
        // in; HideHUD(All) skips it while gemTimer is above 0, and about two seconds later
        // CheckHUDTimer slides it out.
        CheckHUDTimer(ref gemTimer, LevelHUDElement.GemHUD);
        CheckHUDTimer(ref coinTimer, LevelHUDElement.CoinHUD);
    }

    void CheckHUDTimer(ref float timer, LevelHUDElement elementToHide)
    {
        // Hide only one stat if it's timer has expired.
        if (timer > 0f)
        {
            // On expiry the timer is pinned to 0, which lets HideHUD(All) hide this element from
            // then on.
            timer -= Time.deltaTime;

            if (timer <= 0f)
            {
                timer = 0f;

                // Player will already hide all stats because they are standing still.
                if (!standingStill)
                {
                    HideHUD(elementToHide);
                }
            }
        }
    }

    bool PlayerStandingStill()
    {
        // The player is still if the grounding velocity is within a tiny error value.

        float forwardVelocity = Mathf.Abs(player.velocity.x);
        float verticalVelocity = Mathf.Abs(player.velocity.y);

        // Both velocity components must be within 0.01 of zero: a velocity of (0.005, 0) counts as
        // still, and (0.02, 0) does not.
        return (forwardVelocity <= 0.01f) && (verticalVelocity <= 0.01f);
    }

    void ShowHUD(LevelHUDElement element)
    {
        if (!forceHideUI)
        {
            switch (element)
            {
                case LevelHUDElement.CharacterWheel:
                    // Single-element shows skip the wheel in slow motion and skip the stat panels
                    // when hideStats is set; SetUpdate(true) makes these tweens ignore
                    // Time.timeScale.
                    if (!slowmo) charWheel.DOAnchorPos(charWheelPosOrigin, animateHUDTimeIn).SetUpdate(true);
                    break;
                case LevelHUDElement.CoinHUD:
                    if (!hideStats) coinHUD.DOAnchorPos(coinPosOrigin, animateHUDTimeIn).SetUpdate(true);
                    break;
                case LevelHUDElement.GemHUD:
                    if (!hideStats) gemHUD.DOAnchorPos(gemPosOrigin, animateHUDTimeIn).SetUpdate(true);
                    break;

                case LevelHUDElement.All:
                    // For All, the wheel waits only for the slow-motion tween, not for the slowmo
                    // flag.
                    if (!slowmoTweening) charWheel.DOAnchorPos(charWheelPosOrigin, animateHUDTimeIn).SetUpdate(true);
                    if (!hideStats)
                    {
                        gemHUD.DOAnchorPos(gemPosOrigin, animateHUDTimeIn).SetUpdate(true);
                        coinHUD.DOAnchorPos(coinPosOrigin, animateHUDTimeIn).SetUpdate(true);
                    }
                    break;
            }
        }
    }

    // This is called when a gem is collected.
    public void UpdateGemCounter()
	{
		gemCounterText.text = "x" + CollectibleManager.instance.GetTotalGemsCollectedInLevel().ToString();
	}

    public void HideHUD(LevelHUDElement element)
    {
        switch (element)
        {
            case LevelHUDElement.CharacterWheel:
                // The wheel never goes fully hidden here: it drops to the partly hidden spot, and
                // stays put when lockCharacterWheel is set.
                if (!slowmo && !lockCharacterWheel) charWheel.DOAnchorPos(charWheelPosPartiallyHidden, animateHUDTimeOut).SetUpdate(true);
                break;
            case LevelHUDElement.CoinHUD:
                coinHUD.DOAnchorPos(coinPosHidden, animateHUDTimeOut).SetUpdate(true);
                break;
            case LevelHUDElement.GemHUD:
                gemHUD.DOAnchorPos(gemPosHidden, animateHUDTimeOut).SetUpdate(true);
                break;

            case LevelHUDElement.All:
                if (charWheelTimer <= 0f && !lockCharacterWheel) charWheel.DOAnchorPos(charWheelPosPartiallyHidden, animateHUDTimeOut).SetUpdate(true);
                if (gemTimer <= 0f) gemHUD.DOAnchorPos(gemPosHidden, animateHUDTimeOut).SetUpdate(true);
                if (coinTimer <= 0f) coinHUD.DOAnchorPos(coinPosHidden, animateHUDTimeOut).SetUpdate(true);
                break;
        }
    }

    public void DisableHUD(bool animate = true)
    {
        // Running tweens are killed first so a pending show cannot move elements back after the
        // hide; these tweens have no SetUpdate call, so they follow Time.timeScale.
        charWheel.DOKill();
        gemHUD.DOKill();
        coinHUD.DOKill();

        if (animate)
        {
            charWheel.DOAnchorPos(charWheelPosFullyHidden, animateHUDTimeOut);
            gemHUD.DOAnchorPos(gemPosHidden, animateHUDTimeOut);
            coinHUD.DOAnchorPos(coinPosHidden, animateHUDTimeOut);
        }
        else
        {
            charWheel.anchoredPosition = charWheelPosFullyHidden;
            gemHUD.anchoredPosition = gemPosHidden;
            coinHUD.anchoredPosition = coinPosHidden;
        }

        // forceHideUI makes Update and ShowHUD do nothing until EnableHUD; clearing standingStill
        // lets Update show the HUD again once the player is still after that.
        forceHideUI = true;
        standingStill = false;
    }

    public void EnableHUD(bool animate = true)
    {
        if (animate)
        {
            charWheel.DOAnchorPos(charWheelPosPartiallyHidden, animateHUDTimeOut);
            gemHUD.DOAnchorPos(gemPosHidden, animateHUDTimeOut);
            coinHUD.DOAnchorPos(coinPosHidden, animateHUDTimeOut);
        }
        else
        {
            charWheel.anchoredPosition = charWheelPosPartiallyHidden;
            gemHUD.anchoredPosition = gemPosHidden;
            coinHUD.anchoredPosition = coinPosHidden;
        }

        forceHideUI = false;
    }

    public void ShowHUDElement(LevelHUDElement element)
    {
        switch (element)
        {
            case LevelHUDElement.CharacterWheel:
                // The timer keeps the element up while the player moves; if the player is standing
                // still, everything is already shown, so no tween is started.
                charWheelTimer = showHUDOnUpdateTime;
                break;
            case LevelHUDElement.GemHUD:
                gemTimer = showHUDOnUpdateTime;
                break;
            case LevelHUDElement.CoinHUD:
                coinTimer = showHUDOnUpdateTime;
                break;
        }

        if (!standingStill)
        {
            ShowHUD(element);
        }
    }

    public void OnSlowmoToggled(bool activated)
    {
        charWheel.DOKill();
        // slowmoTweening stays true until the move tween's OnComplete, which keeps ShowHUD(All)
        // off the wheel; DOKill drops the callback of any earlier tween, so the new tween is what
        // clears the flag.
        slowmoTweening = true;

        if (activated)
        {
            // Activating moves the wheel in world space to charWheelCentered and scales it to
            // 1.25; deactivating returns it to its origin at scale 1. Both take 0.1 s and ignore
            // time scale.
            charWheel.DOMove(charWheelCentered.position, 0.1f).SetUpdate(true).OnComplete(() => { slowmoTweening = false; });
            charWheel.DOScale(1.25f, 0.1f).SetUpdate(true);
        }
        else
        {
            charWheel.DOAnchorPos(charWheelPosOrigin, 0.1f).SetUpdate(true).OnComplete(() => { slowmoTweening = false; });
            charWheel.DOScale(1f, 0.1f).SetUpdate(true);
        }

        slowmo = activated;
        // The two-second wheel timer stops HideHUD(All) from moving the wheel right after the
        // toggle.
        charWheelTimer = showHUDOnUpdateTime;
    }

    public void CoinCollected(ChallengeCoinType coinType, bool animate = true, bool alreadyCollected = false)
    {
        // alreadyCollected skips the glow and the part update entirely; with animate false the
        // parts fill at once, with no glow and without showing the panel.
        if (!alreadyCollected) Timing.RunCoroutine(GlowEffect(coinType, animate));
        if (animate)
        {
            ShowHUDElement(LevelHUDElement.CoinHUD);
            coinTimer = showHUDOnUpdateTime;
        }
    }

    IEnumerator<float> GlowEffect(ChallengeCoinType coinType, bool animate)
	{
		// The coin type's int value indexes coinPartsFilled and coinPartsOutlined, so both arrays
		// must follow the enum order.
		int coin = (int)coinType;

        if (animate)
        {
            // Waits for the panel's slide-in, then grows the glow from 20 to 80 units while fading
            // it in over 0.25 s, emits 15 particles, and starts fading it out 0.1 s later.
            yield return Timing.WaitForSeconds(animateHUDTimeIn);

            glowRect.sizeDelta = new Vector2(20, 20);
            glow.color = new Color(1, 1, 1, 0);
            glow.gameObject.SetActive(true);

            glow.DOColor(new Color(1, 1, 1, 1), animateHUDTimeOut);
            glowRect.DOSizeDelta(new Vector2(80, 80), animateHUDTimeOut);

            poofParticle.Emit(15);
            yield return Timing.WaitForSeconds(0.1f);

            glow.DOColor(new Color(1, 1, 1, 0), animateHUDTimeOut);
        }

        coinPartsFilled[coin].SetActive(true);
        coinPartsOutlined[coin].SetActive(false);

        // Merge crescent parts into single one.
        if (coinType == ChallengeCoinType.CrescentL || coinType == ChallengeCoinType.CrescentR)
        {
            // Once slots 0 and 1 are both filled they are replaced by slot 3, and sparks appear
            // once slots 2 and 3 are both filled, so either collection order reaches the sparks.
            if (coinPartsFilled[0].activeSelf && coinPartsFilled[1].activeSelf)
            {
                coinPartsFilled[0].SetActive(false);
                coinPartsFilled[1].SetActive(false);
                coinPartsFilled[3].SetActive(true);
            }
        }

        if (coinPartsFilled[2].activeSelf && coinPartsFilled[3].activeSelf)
        {
            coinCompleteSparks.gameObject.SetActive(true);
        }
    }
}
