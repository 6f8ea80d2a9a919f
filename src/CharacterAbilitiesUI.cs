/*
 * Drives the HUD ability icons for the active character. Start builds a table of four rows of two
 * icons from the children of the two ability slots, giving each icon its own grayscale material
 * copy. LateUpdate then runs each unpaused frame: it shows or hides the icon container, swaps icon
 * sets when Player.currentCharacter changes, and compares player flags with isAbilityCharged.
 * CheckAbility tweens an icon's "_colorAmount" to 0 when its ability is used and back to 1 when it
 * returns, firing a spark and white flash through RefreshVisualCue. The container also slides
 * between two heights during slow motion.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class CharacterAbilitiesUI : MonoBehaviour
{
    /// <summary>
    /// The flash fades in and out over this time each, so a flash lasts 0.3 seconds, and the
    /// recolor in CheckAbility waits one flashTime.
    /// </summary>
    private float flashTime = 0.15f;
    /// <summary>
    /// Gates RefreshVisualCue. SetDisplayIcon clears it so icons recharging right after a swap
    /// don't flash, and the next use in CheckAbility sets it again.
    /// </summary>
    private bool doRefreshFlash = true;
    [SerializeField] private Material grayScaleMaterial;
    [SerializeField] private RectTransform abilityIconsContainer;
    private Player player;
    private Transform refreshSpark;
    [SerializeField] private RectTransform charUIContainer;
    [SerializeField] private GameObject abilitySlot1;
    [SerializeField] private GameObject abilitySlot2;
    private Image[] cardinalIcons;
    private Image[] azuraIcons;
    private Image[] pistachioIcons;
    private Image[] bananaIcons;
    /// <summary>
    /// Indexed by character number, then slot 0 or 1.
    /// </summary>
    private Image[][] abilityIcons;
    [SerializeField] private Image staminaGreen;
    [SerializeField] private Image staminaRed;
    [SerializeField] private Image[] whiteFlashes;
    private RectTransform[] whiteFlashRects;
    private Vector2 whiteFlashSize;
    private int currentChar;

    // The grayscale-to-vibrant image is determined by whether the ability can be used at the time (for the dash, is it not on cooldown)
    Dictionary<Image, bool> isAbilityCharged = new Dictionary<Image, bool>();
    
    void Start()
    {
        player = Player.instance;
        refreshSpark = player.transform.Find("Effects").Find("AbilityRechargeSpark");
        refreshSpark.GetComponent<Animator>().speed = 2;
        whiteFlashRects = new RectTransform[2];
        whiteFlashRects[0] = whiteFlashes[0].GetComponent<RectTransform>();
        whiteFlashRects[1] = whiteFlashes[1].GetComponent<RectTransform>();
        // The first flash's editor size is the size both flashes grow back to in RefreshVisualCue.
        whiteFlashSize = whiteFlashRects[0].sizeDelta;
        cardinalIcons = new Image[2];
        azuraIcons = new Image[2];
        pistachioIcons = new Image[2];
        bananaIcons = new Image[2];
        abilityIcons = new Image[4][] { cardinalIcons, azuraIcons, pistachioIcons, bananaIcons };
        for (int r = 0; r < abilityIcons.Length; r++)
        {
            // The rows are the same arrays as cardinalIcons and the other per-character fields, so
            // filling them here also fills those fields.
            SetupIconArray(ref abilityIcons[r], r);
        }
        SetDisplayIcon();
    }

    private void SetupIconArray(ref Image[] iconArray, int charNum)
    {
        for (int r = 0; r < 2; r++)
        {
            Transform slot = r == 0 ? abilitySlot1.transform : abilitySlot2.transform;
            // A slot's child index equals the character number, so charNum 2 takes the third child
            // of each slot.
            iconArray[r] = slot.transform.GetChild(charNum).GetComponent<Image>();
            // The copy lets tweening "_colorAmount" gray one icon without changing any other icon.
            iconArray[r].material = Instantiate(grayScaleMaterial);
            iconArray[r].gameObject.SetActive(false);
            isAbilityCharged[iconArray[r]] = true;
        }
    }

    // enabling fades the icons in from transparent, disabling fades them out
    private void DoIconColors(bool enable)
    {
        // Alpha target for the tween: 1 fades in, 0 fades out.
        int opacity = enable ? 1 : 0;
        for (int i = 0; i < 2; i++)
        {
            if (enable)
            {
                // Only an enable resets alpha to 0 so the fade-in is seen; a disable fades from
                // the current alpha.
                abilityIcons[currentChar][i].color = new Color(1, 1, 1, 0f);
            }
            abilityIcons[currentChar][i].DOColor(new Color(1, 1, 1, opacity), 0.2f);
            // Set active even when disabling so the fade-out tween stays visible.
            abilityIcons[currentChar][i].gameObject.SetActive(true);
            if (abilityIcons[currentChar][i].transform.childCount > 0)
            {
                abilityIcons[currentChar][i].transform.GetChild(0).gameObject.SetActive(enable);
            }
        }
    }

    // called to initialize and swap which icons are displayed and updated
    private void SetDisplayIcon()
    {
        // Fades out the old character's icons, so it must run before currentChar changes.
        DoIconColors(false);
        currentChar = Player.currentCharacter;
        Transform slot1 = abilitySlot1.transform.GetChild(currentChar);
        Transform slot2 = abilitySlot2.transform.GetChild(currentChar);
        DoIconColors(true);
        // Each flash now overlays the new character's icon in its slot; local scale is reset after
        // reparenting.
        whiteFlashes[0].transform.SetParent(slot1);
        whiteFlashes[0].transform.localScale = new Vector3(1, 1, 1);
        whiteFlashes[1].transform.SetParent(slot2);
        whiteFlashes[1].transform.localScale = new Vector3(1, 1, 1);
        doRefreshFlash = false;
    }

    // yellow spark with white flash
    private void RefreshVisualCue(int abilityValue)
    {
        if (!doRefreshFlash || player.dead) { return; }
        refreshSpark.gameObject.SetActive(true);
        whiteFlashes[abilityValue].gameObject.SetActive(true);
        whiteFlashes[abilityValue].color = new Color(1, 1, 1, 0f);
        // The flash starts at 2x2 and grows to whiteFlashSize over half of flashTime. Its alpha
        // rises to 1 over flashTime, then falls to 0 after a flashTime delay.
        whiteFlashRects[abilityValue].sizeDelta = new Vector2(2f, 2f);
        DOTweenModuleUI.DOSizeDelta(whiteFlashRects[abilityValue], whiteFlashSize, flashTime * 0.5f);
        DOTweenModuleUI.DOColor(whiteFlashes[abilityValue], new Color(1, 1, 1, 1f), flashTime).SetEase(Ease.Linear);
        DOTweenModuleUI.DOColor(whiteFlashes[abilityValue], new Color(1, 1, 1, 0f), flashTime).
            SetEase(Ease.Linear).SetDelay(flashTime);
    }

    /// <summary>
    /// A true abilityToCheckIfUsed means the ability is unavailable. For example, when doubleJumped
    /// turns true, cardinal icon 0 grays; when it turns false again, the icon flashes and regains
    /// color.
    /// </summary>
    private void CheckAbility(Image[] iconArray, bool abilityToCheckIfUsed, int abilityValue)
    {
        // check if ability disabled but icon is vibrant
        if (abilityToCheckIfUsed && isAbilityCharged[iconArray[abilityValue]])
        {
            isAbilityCharged[iconArray[abilityValue]] = false;
            iconArray[abilityValue].material.DOFloat(0f, "_colorAmount", 0.125f);
            doRefreshFlash = true;
        }
        // or ability enabled but icon is gray
        else if (!abilityToCheckIfUsed && !isAbilityCharged[iconArray[abilityValue]])
        {
            RefreshVisualCue(abilityValue);
            isAbilityCharged[iconArray[abilityValue]] = true;
            // A zero duration after a flashTime delay snaps the icon vibrant as the flash peaks.
            iconArray[abilityValue].material.DOFloat(1f, "_colorAmount", 0f).SetDelay(flashTime);
        }
    }

    // update radial filling on stamina wheel based on stamina
    private void SetStaminaWheel()
    {
        if (!player.dead)
        {
            staminaGreen.fillAmount = player.pistachioAbilities.staminaGreen.fillAmount;
            staminaRed.fillAmount = player.pistachioAbilities.staminaRed.fillAmount;
        }
    }
    // called every frame to update the ability states
    private void SetIconStates()
    {
        // All four rows are checked every frame, not just the displayed one, so hidden icons keep
        // their state. Pistachio uses only slot 0 and banana only slot 1.
        CheckAbility(cardinalIcons, player.doubleJumped, 0);
        CheckAbility(cardinalIcons, player.airKicked, 1);
        CheckAbility(azuraIcons, !player.canDash, 0);
        CheckAbility(azuraIcons, !player.canHomingAttack, 1);
        SetStaminaWheel();
        CheckAbility(pistachioIcons, player.ranOutOfStamina, 0);
        CheckAbility(bananaIcons, player.slamming, 1);
    }

    /// <summary>
    /// Records whether the container is in its slow-motion position, so each slide starts once.
    /// </summary>
    bool slowMoTweening = false;

    void OnSlowMoEnded()
    {
        slowMoTweening = false;
        // SetUpdate(true) runs the slide on unscaled time, so slow motion doesn't slow it.
        DOTweenModuleUI.DOAnchorPosY(abilityIconsContainer, 60f, 0.1f).SetUpdate(true);
    }

    void OnSlowMoStarted()
    {
        slowMoTweening = true;
        DOTweenModuleUI.DOAnchorPosY(abilityIconsContainer, -48f, 0.1f).SetUpdate(true);
    }

    private void LateUpdate()
    {
        // Nothing updates while time is paused.
        if (Time.timeScale == 0) { return; }
        // Hiding here doesn't return, so icon states still update.
        if (!charUIContainer.gameObject.activeInHierarchy)
        {
            abilityIconsContainer.gameObject.SetActive(false);
        }
        else if (LevelHUD.instance.hideAbilityUI && abilityIconsContainer.gameObject.activeInHierarchy)
        {
            abilityIconsContainer.gameObject.SetActive(false);
            return;
        }
        else if (!abilityIconsContainer.gameObject.activeInHierarchy && !LevelHUD.instance.hideAbilityUI)
        {
            abilityIconsContainer.gameObject.SetActive(true);
        }
        if (currentChar != Player.currentCharacter)
        {
            SetDisplayIcon();
        }
        SetIconStates();
        if (refreshSpark.gameObject.activeInHierarchy)
        {
            // Uses the absolute x times player.faceDirection, so the spark's side follows that
            // value's sign.
            refreshSpark.transform.localPosition = new Vector2(Mathf.Abs(refreshSpark.transform.localPosition.x)
                                                               * player.faceDirection, refreshSpark.transform.localPosition.y);
            // Spins the spark 900 degrees per second of scaled time.
            refreshSpark.transform.Rotate(0f, 0f, Time.deltaTime * 900);
        }
        if (LevelHUD.instance.slowmoTweening && CharacterSwapUI.slowmo && !slowMoTweening)
        {
            OnSlowMoStarted();
        }
        else if (slowMoTweening && !CharacterSwapUI.slowmo)
        {
            OnSlowMoEnded();
        }
        if (!CharacterSwapUI.slowmo && !LevelHUD.instance.slowmoTweening)
        {
            // Outside slow motion, the icons follow the character UI's height each frame.
            abilityIconsContainer.anchoredPosition = new Vector2(abilityIconsContainer.anchoredPosition.x, charUIContainer.anchoredPosition.y);
        }
    }
}
