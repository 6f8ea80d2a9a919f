/*
 * Drives the character-swap wheel HUD. Each LateUpdate it reads keyboard keys or the right
 * thumbstick, performs instant swaps, toggles a slow-motion selection mode, and keeps the lock
 * icon, thumbstick icon and wheel transparency current. Slow motion lowers Time.timeScale, and the
 * SlowmoTimer coroutine runs on unscaled time: it blurs and tints the screen, drains the current
 * circle's fill and zooms the camera until the timer ends or a selection finishes it. Swap
 * availability is held in canSwap. Using an ability after a swap greys the wheel until the player
 * is grounded or hooked, and Recharge, OnBounce and barrier entry restore it. Start skips all
 * setup when PlayerInput or InputControl is missing.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;
using MEC;

public class CharacterSwapUI : MonoBehaviour {
    [SerializeField] private Image blur;
    [SerializeField] private RectTransform charUI;
    [SerializeField] private GameObject gamepadContainer;
    [SerializeField] private GameObject keyboardContainer;
    [SerializeField] private GameObject lockIcon;
    [SerializeField] private GameObject thumbstickIcon;
    [SerializeField] private RectTransform gamepadArrow;
    [SerializeField] private Transform topRight;
    [SerializeField] private RectTransform rStick;
    [SerializeField] private RectTransform rechargeGlowRect;
    [SerializeField] private Image[] circleMain;
    [SerializeField] private Image circleEdge;
    [SerializeField] private CanvasGroup[] canvasGroups;
    [SerializeField] private Material charHeadMaterial;
    [SerializeField] private GameObject[] arrowKeyIcons;
    [SerializeField] private Text[] letterIcons;
    #region Characters Setup
    [SerializeField] private RectTransform[] charactersGamepad;
    [SerializeField] private RectTransform[] charactersKeyboard;
    Image[] gamepadCharImages;
    Image[] keyboardCharImages;
    /// <summary>
    /// Points at either charactersGamepad or charactersKeyboard, as chosen by
    /// SetDisplayToControlType; icon lookups by character index go through it.
    /// </summary>
    private RectTransform[] characters;
    #endregion

    /// <summary>
    /// Cleared by Close; while false, LateUpdate returns before reading any input.
    /// </summary>
    [HideInInspector] public bool canOpen = true;
    /// <summary>
    /// False while a swap is spent or a barrier forbids swapping; it drives deny feedback and the
    /// lock icon.
    /// </summary>
    private bool canSwap = true;
    /// <summary>
    /// The currently enlarged icon; when it is non-null on gamepad at the end of slow motion,
    /// OnSlowmoFinished commits the swap.
    /// </summary>
    private RectTransform lastSelection;
    private CharacterSwapping characterSwapping;
    private Vector2 defaultSize;
    private Image rechargeGlowImage;
    private Image currentCircle;
    Canvas canvas;
    Player player;
    private Sequence blurTween;
    private Tweener grayScaleTween;
    public const float defaultSlowmoTimeScale = 0.1f;
    private const float defaultSlowmoDuration = 2f;
    /// <summary>
    /// Static, so values set through SetSlowmoTimeScaleAndDuration persist until set again;
    /// CheckQuickSwap compares Time.timeScale against it.
    /// </summary>
    public static float slowmoTimescale = defaultSlowmoTimeScale;
    private static float slowmoDuration = defaultSlowmoDuration;
    public static bool slowmo;
    private bool usedAbility;
    private bool isTransparent;
    /// <summary>
    /// Alpha that the blur tint fades up to over a slow-motion period.
    /// </summary>
    private const float tintAlpha = 0.15686275f;
    private Color cardinalColor = new Color(0.8117647f, 0.37254903f, 0.37254903f);
    private Color azuraColor = new Color(0.3764706f, 0.6392157f, 0.8117647f);
    private Color pistachioColor = new Color(0.3764706f, 0.8117647f, 0.43529412f);
    private Color bananaColor = new Color(0.8117647f, 0.7607843f, 0.37254903f);
    /// <summary>
    /// swapTo is the character index the wheel currently targets, compared against
    /// Player.currentCharacter before a swap is committed.
    /// </summary>
    private int swapTo, currentChar;
    private bool slowmoKeyToggle;
    /// <summary>
    /// Stick input below a magnitude of 0.5 is ignored; arrowDist is the gamepad arrow's offset at
    /// full deflection.
    /// </summary>
    private float deadzone = 0.5f, arrowDist = 12f;
    /// <summary>
    /// Changes only in SetDisplayToControlType, which LateUpdate calls only outside slow motion, so
    /// the input mode cannot flip mid-selection.
    /// </summary>
    private bool setToGamepad;
    public static CharacterSwapUI instance;
    private float cameraZoomFactor;
    private float circleAnchorX;
    /// <summary>
    /// Zoom factor captured when slow motion starts and restored by ResetCameraZoom.
    /// </summary>
    private float defaultCameraZoom;
    private CoroutineHandle barrierShow;
    private bool resettingZoom;
    private Tweener circleCol;

    /// <summary>
    /// Arrow keys show a rotated arrow icon; any other key shows abbreviated text instead. For
    /// example, LeftArrow activates the arrow rotated 90 degrees about Z and hides the letter.
    /// </summary>
    private void SetKeyToDisplay(KeyCode playerInput, int character) {
        switch (playerInput) {
            // Listed first but reached only when none of the arrow cases match.
            default:
                arrowKeyIcons[character].SetActive(false);
                letterIcons[character].gameObject.SetActive(true);
                letterIcons[character].text = KeycodeAbbreviator.AbbreviateKeycode(playerInput);
                break;
            case KeyCode.UpArrow:
                SetKey(0);
                break;
            case KeyCode.DownArrow:
                SetKey(180);
                break;
            case KeyCode.LeftArrow:
                SetKey(90);
                break;
            case KeyCode.RightArrow:
                SetKey(-90);
                break;
        }
        void SetKey(int rotation) {
            arrowKeyIcons[character].SetActive(true);
            arrowKeyIcons[character].transform.localRotation = Quaternion.Euler(0, 0, rotation);
            letterIcons[character].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Calling with no arguments restores the default duration of 2 seconds and time scale of 0.1.
    /// </summary>
    public static void SetSlowmoTimeScaleAndDuration(float duration = defaultSlowmoDuration, float timeScale = defaultSlowmoTimeScale) {
        slowmoDuration = duration;
        slowmoTimescale = timeScale;
    }

    /// <summary>
    /// Reads the current keyboard bindings, so calling it again refreshes the labels shown on each
    /// icon.
    /// </summary>
    public void SetDisplayKeys() {
        SetKeyToDisplay(PlayerInput.instance.keyboardControls.swapToCardinal, (int)Character.Cardinal);
        SetKeyToDisplay(PlayerInput.instance.keyboardControls.swapToAzura, (int)Character.Azura);
        SetKeyToDisplay(PlayerInput.instance.keyboardControls.swapToPistachio, (int)Character.Pistachio);
        SetKeyToDisplay(PlayerInput.instance.keyboardControls.swapToBanana, (int)Character.Banana);
    }

    private void SetDisplayToControlType(bool isStartup = false) {
        bool usingGamepad = InputControl.instance.UsingGamepad;

        // Each branch switches only when the mode actually differs from setToGamepad, or
        // unconditionally at startup. Without isStartup, a keyboard player would never match the
        // second branch, because setToGamepad starts false, and characters would stay null.
        if (!setToGamepad && usingGamepad || isStartup && usingGamepad) {
            characters = charactersGamepad;
            keyboardContainer.SetActive(false);
            gamepadContainer.SetActive(true);
            setToGamepad = true;
        } else if (setToGamepad && !usingGamepad || isStartup && !usingGamepad) {
            characters = charactersKeyboard;
            keyboardContainer.SetActive(true);
            gamepadContainer.SetActive(false);
            setToGamepad = false;
        }
    }

    private void Start() {
        if (PlayerInput.instance == null) return;
        if (InputControl.instance == null) return;

        instance = this;
        player = Player.instance;
        canvas = GetComponent<Canvas>();
        characterSwapping = Player.instance.GetComponent<CharacterSwapping>();
        rechargeGlowImage = rechargeGlowRect.GetComponent<Image>();
        rechargeGlowImage.gameObject.SetActive(false);
        SetDisplayKeys();
        SetDisplayToControlType(true);
        // Must follow SetDisplayToControlType, which assigns characters; this is the size that
        // deselected icons shrink back to.
        defaultSize = characters[0].sizeDelta;
        slowmo = false;
        currentChar = Player.currentCharacter;
        swapTo = currentChar;

        // Both arrays are sized from the active set, while the loops run over each set's own
        // length, so neither set may be longer than the active one.
        gamepadCharImages = new Image[characters.Length];
        keyboardCharImages = new Image[characters.Length];
        for(int i = 0; i < charactersGamepad.Length; i++) {
            gamepadCharImages[i] = charactersGamepad[i].GetComponent<Image>();
        }
        for(int i = 0; i < charactersKeyboard.Length; i++) {
            keyboardCharImages[i] = charactersKeyboard[i].GetComponent<Image>();
        }

        // Remembered so that DenySwap's shake returns the wheel to this exact position.
        circleAnchorX = charUI.anchoredPosition.x;
        // A level that starts with swapping disabled reuses the barrier path to grey out the
        // wheel.
        if (!Player.canSwapCharacter){
            SetCircleColor(true);
            OnEnterBarrier(false, true);
        } else {
            SetCircleColor();
            SetGrayscale(false);
        }
    }

    /// <summary>
    /// Plays the recharge flash. The glow starts transparent at 40x40 and grows back to its
    /// authored size over 0.2 s, while its alpha rises in 0.05 s and falls again after 0.125 s. The
    /// glow tweens use unscaled time, so they play at normal speed during slow motion. It also
    /// fades the player's grayscale to 0 and hides the sweat object.
    /// </summary>
    private void OnSwapRecharged() {
        rechargeGlowImage.color = new Color(1, 1, 1, 0);
        rechargeGlowImage.gameObject.SetActive(true);
        Vector2 glowSize = rechargeGlowRect.sizeDelta;
        rechargeGlowRect.sizeDelta = new Vector2(40, 40);
        rechargeGlowRect.DOSizeDelta(glowSize, 0.2f).SetUpdate(true);
        rechargeGlowImage.DOColor(new Color(1, 1, 1, 1), 0.05f).SetUpdate(true).SetEase(Ease.Linear);
        rechargeGlowImage.DOColor(new Color(1, 1, 1, 0), 0.05f).SetDelay(0.125f).SetUpdate(true).SetEase(Ease.Linear);

        player.characterSwapping.DOKill();
        player.characterSwapping.playerMaterial.DOFloat(0, "_grayScaleAmount", 0.1f).SetEase(Ease.Linear);
        player.characterSwapping.sweat.SetActive(false);
    }

    /// <summary>
    /// Flashes only when a spent swap is being restored. It always clears usedAbility and didSwap,
    /// so the next swap-then-ability sequence is counted from scratch.
    /// </summary>
    public void Recharge() {
        if(!canSwap && Player.canSwapCharacter) {
            SetGrayscale(false);
            OnSwapRecharged();
        }
        if (Player.canSwapCharacter) {
            canSwap = true;
            LevelHUD.instance.ShowHUDElement(LevelHUDElement.CharacterWheel);
        }
        usedAbility = false;
        didSwap = false;
    }
    public void OnBounce() {
        Recharge();
    }

    private bool didSwap;
    /// <summary>
    /// didSwap is set only when an ability was already used since the last recharge. So ability,
    /// then swap, then ability locks swapping in OnAbilityUsed until the player is grounded or
    /// hooked.
    /// </summary>
    public void OnSwap() {
        LevelHUD.instance.ShowHUDElement(LevelHUDElement.CharacterWheel);
        if (usedAbility) {
            didSwap = true;
        }
    }

    public void OnAbilityUsed() {
        usedAbility = true;

        if (didSwap && canSwap) {
            SetGrayscale();
            player.characterSwapping.DOKill();
            // Greys the player material to 0.43, which is 0.24 plus 0.19.
            player.characterSwapping.playerMaterial.DOFloat((0.24f + 0.19f), "_grayScaleAmount", 0.1f).SetEase(Ease.Linear);
            player.characterSwapping.sweat.SetActive(true);
            // Restores swapping once the player reaches a swapable state; CancelWith stops it if
            // this object goes away.
            Timing.RunCoroutine(_OnAbilityUsed().CancelWith(gameObject));
        }
    }

    /// <summary>
    /// Shows the wheel and recharges first. It waits a single frame if the wheel was already on
    /// screen (standing still, forced, locked or timer running), otherwise 0.3 s, before applying
    /// the locked or unlocked look.
    /// </summary>
    IEnumerator<float> _OnBarrierEnter(bool canSwapAfter, bool playSound = true) {
        float charWheelTimer = LevelHUD.instance.charWheelTimer;
        LevelHUD.instance.ShowHUDElement(LevelHUDElement.CharacterWheel);
        Recharge();
        if (LevelHUD.instance.standingStill || LevelHUD.instance.forceShowHUD || LevelHUD.instance.lockCharacterWheel || charWheelTimer > 0) {
            yield return Timing.WaitForOneFrame;
        } else {
            yield return Timing.WaitForSeconds(0.3f);
        }
        if (!canSwapAfter) {
            SetGrayscale();
            SetCircleColor(true);
        } else {
            if (playSound) {
                AudioManager.instance.PlaySound(SoundEffects.Objects, "SwappingReactivated");
            }
            SetCircleColor();
            SetGrayscale(false);
            OnSwapRecharged();
        }
    }

    /// <summary>
    /// Any earlier barrier routine is killed, so only the latest barrier's result is applied.
    /// </summary>
    public void OnEnterBarrier(bool canSwapAfter, bool playSound = true) {
        swapTo = Player.currentCharacter;
        canSwap = canSwapAfter;
        if (barrierShow != null) Timing.KillCoroutines(barrierShow);
        barrierShow = Timing.RunCoroutine(_OnBarrierEnter(canSwapAfter, playSound).CancelWith(gameObject));
    }

    /// <summary>
    /// Polls every frame until the player is grounded or on a hook.
    /// </summary>
    IEnumerator<float> _OnAbilityUsed() {
        canSwap = false;
        while (!inSwapableState) {
            yield return Timing.WaitForOneFrame;
        }
        // If something else set canSwap back to true meanwhile, such as Recharge, the flash is
        // skipped because it already played there.
        if (!canSwap) {
            OnSwapRecharged();
        }
        SetGrayscale(false);
        canSwap = true;
    }

    /// <summary>
    /// The value is inverted: greying writes 0 to _colorAmount and ungreying writes 1. With fade
    /// set, the change is tweened over 0.2 s instead of applied at once.
    /// </summary>
    private void SetGrayscale(bool setGray = true, bool fade = false) {
        float amount = setGray ? 0 : 1;
        if (grayScaleTween != null) grayScaleTween.Kill();
        if (!fade) {
            charHeadMaterial.SetFloat("_colorAmount", amount);
        } else {
            grayScaleTween = charHeadMaterial.DOFloat(amount, "_colorAmount", 0.2f);
        }

        SetCircleColor(setGray);
    }

    /// <summary>
    /// With an explicit characterNum, nothing happens unless it is the current character. For
    /// example, highlighting Azura while Cardinal is active leaves the circles as they are.
    /// Otherwise every other circle is hidden, and the current one is reset to transparent and
    /// faded in over 0.2 s of unscaled time.
    /// </summary>
    private void SetCircleColor(bool setGray = false, int characterNum = -1) {
        if (characterNum >= 0) {
            if (characterNum != Player.currentCharacter) {
                return;
            }
        } else {
            characterNum = Player.currentCharacter;
        }

        for(int i = 0; i < circleMain.Length; i++) {
            if(i != characterNum) {
                circleMain[i].DOColor(new Color(1, 1, 1, 0), 0.2f).SetUpdate(true);
                circleMain[i].gameObject.SetActive(false);
            }
        }

        currentCircle = circleMain[characterNum];
        currentCircle.color = new Color(1, 1, 1, 0);
        currentCircle.DOColor(new Color(1, 1, 1, 1), 0.2f).SetUpdate(true);
        currentCircle.gameObject.SetActive(true);
    }

    private void HighlightCharacterIcon(int characterNum) {
        // Re-selecting the already targeted index or passing a negative index does nothing;
        // otherwise the previous icon shrinks and this one grows to 35x35.
        if(characterNum != swapTo && characterNum >= 0) { //highlight
            RectTransform character = characters[characterNum];
            swapTo = characterNum;
            SetCircleColor(false, swapTo);
            print(lastSelection);
            DeselectCharacterIcon();
            character.DOSizeDelta(new Vector2(35, 35), 0.1f).SetUpdate(true);
            lastSelection = character;
        }
    }

    private void DeselectCharacterIcon() {
        if (lastSelection) { //deselect last one
            lastSelection.DOSizeDelta(defaultSize, 0.1f).SetUpdate(true);
            lastSelection = null;
        }
    }

    /// <summary>
    /// rot is Atan2 in degrees minus 90, so it lies between -270 and 90. Boundaries go to the first
    /// matching branch: -45 is Azura and 45 is Cardinal. Example: rot 90 or -250 gives Pistachio,
    /// and -180 gives Banana.
    /// </summary>
    private void SetCharacterDisplay(float rot) {
        if (rot <= -45 && rot >= -135) {
            HighlightCharacterIcon((int)Character.Azura);
        } else if (rot <= 45 && rot >= -45) {
            HighlightCharacterIcon((int)Character.Cardinal);
        } else if (rot >= 45 || rot <= -225) {
            HighlightCharacterIcon((int)Character.Pistachio);
        } else if (rot <= -135 && rot >= -225) {
            HighlightCharacterIcon((int)Character.Banana);
        }
    }

    /// <summary>
    /// Grounded or hanging on a hook; _OnAbilityUsed waits for this before restoring swapping.
    /// </summary>
    public bool inSwapableState {
        get {
            return player.controller.collisions.below || player.onHook;
        }
    }

    /// <summary>
    /// Does nothing while Player.canSwapCharacter is false. Clearing slowmoKeyToggle makes the
    /// keyboard path end slow motion on its next check.
    /// </summary>
    void SwapToCharacter() {
        if (Player.canSwapCharacter) {
            characterSwapping.SwapToCharacter(swapTo);
            if (slowmo) DeselectCharacterIcon();
            slowmoKeyToggle = false;
            OnSwap();
            SetCircleColor();
        }
    }

    /// <summary>
    /// Held keys are checked in the order Cardinal, Azura, Pistachio, Banana, and the first one
    /// held wins. A selection highlights that icon and ends slow motion.
    /// </summary>
    private void SetSelectionViaKeyboard() {
        int keySelected = -1;
        if (Input.GetKey(PlayerInput.instance.keyboardControls.swapToCardinal)) {
            keySelected = (int)Character.Cardinal;
        } else if (Input.GetKey(PlayerInput.instance.keyboardControls.swapToAzura)) {
            keySelected = (int)Character.Azura;
        } else if (Input.GetKey(PlayerInput.instance.keyboardControls.swapToPistachio)) {
            keySelected = (int)Character.Pistachio;
        } else if (Input.GetKey(PlayerInput.instance.keyboardControls.swapToBanana)) {
            keySelected = (int)Character.Banana;
        }
        if (keySelected < 0) return;

        HighlightCharacterIcon(keySelected);
        SetSlowmo(false, true);
    }

    /// <summary>
    /// Guarded by the current slowmo value, so a repeated enable or disable is a no-op. Passing
    /// setTimeScale as false leaves Time.timeScale to the caller.
    /// </summary>
    void SetSlowmo(bool enable = true, bool setTimeScale = true) {
        if (enable && !slowmo) {
            slowmo = true;
            Time.timeScale = slowmoTimescale;
            Timing.RunCoroutine(SlowmoTimer().CancelWith(gameObject));
            LevelHUD.instance.OnSlowmoToggled(true);
        } else if(!enable && slowmo) {
            slowmo = false;
            if(setTimeScale)
                Time.timeScale = 1;
            OnSlowmoFinished();
            LevelHUD.instance.OnSlowmoToggled(false);
        }
    }

    void OnSlowmoFinished() {
        gamepadArrow.gameObject.SetActive(false);
        // On gamepad, a pending highlighted icon is committed as the swap when slow motion ends.
        if (lastSelection && setToGamepad) {
            SwapToCharacter();
        }
        DeselectCharacterIcon();
        foreach(Image c in circleMain)
            c.fillAmount = 1;
        currentCircle.fillAmount = 1;
        circleEdge.fillAmount = 1;
    }

    /// <summary>
    /// Raises the zoom by 0.4 per real second back to the captured default and stops early if slow
    /// motion restarts. It then snaps exactly to the default.
    /// </summary>
    IEnumerator<float> ResetCameraZoom() {
        resettingZoom = true;
        while (CameraController.instance.defaultZoomFactor < defaultCameraZoom && !slowmo) {
            CameraController.instance.defaultZoomFactor += Time.unscaledDeltaTime * 0.4f;
            yield return Timing.WaitForOneFrame;
        }
        CameraController.instance.defaultZoomFactor = defaultCameraZoom;
        resettingZoom = false;
    }

    private void DisableBlur() {
        // Skipped while slow motion is active, so a blur-out finishing late cannot hide the blur
        // that a new slow-motion period has just shown.
        if (!slowmo) {
            blur.material.SetFloat("_BlurSize", 0);
            blur.gameObject.SetActive(false);
        }
    }

    Color GetTintColor() {
        switch (Player.currentCharacter) {
            case (int)Character.Cardinal:
                return cardinalColor;
            case (int)Character.Azura:
                return azuraColor;
            case (int)Character.Pistachio:
                return pistachioColor;
            case (int)Character.Banana:
                return bananaColor;
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Fades blur size and tint alpha to 0 over 0.1 s of unscaled time; both tweens call
    /// DisableBlur when they complete.
    /// </summary>
    void BlurOut(Color tintColor) {
        blurTween.Kill();
        blurTween = DOTween.Sequence();
        blurTween.Join(blur.material.DOFloat(0, "_BlurSize", 0.1f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(DisableBlur));
        blurTween.Join(blur.material.DOColor(new Color(tintColor.r, tintColor.g, tintColor.b, 0), "_TintColor", 0.1f).SetEase(Ease.Linear).SetUpdate(true).OnComplete(DisableBlur));
        blurTween.SetUpdate(true);
    }

    /// <summary>
    /// Runs one slow-motion period on real time. With a duration of 2 s, after 0.5 s the fills are
    /// 1 - 0.25 = 0.75. The zoom moves toward default minus 0.2 at 0.035 per second, so it covers
    /// only 0.07 in 2 s.
    /// </summary>
    IEnumerator<float> SlowmoTimer() {
        if (blurTween != null) blurTween.Kill();

        Color tintColor = GetTintColor();
        tintColor.a = tintAlpha;
        blur.gameObject.SetActive(true);
        blur.material.SetFloat("_BlurSize", 0);
        blur.material.SetColor("_TintColor", new Color(tintColor.r, tintColor.g, tintColor.b, 0));
        blurTween = DOTween.Sequence();
        blurTween.Join(blur.material.DOFloat(4, "_BlurSize", slowmoDuration).SetEase(Ease.Linear));
        blurTween.Join(blur.material.DOColor(tintColor, "_TintColor", slowmoDuration).SetEase(Ease.Linear));
        blurTween.SetUpdate(true);

        // A reset still in progress is jumped to its end, so that the zoom captured below is the
        // true default.
        if(resettingZoom) {
            CameraController.instance.defaultZoomFactor = defaultCameraZoom;
        }

        float pauseEndTime = Time.realtimeSinceStartup + slowmoDuration;
        float timer = 0f;
        if (defaultCameraZoom != CameraController.instance.defaultZoomFactor) {
            defaultCameraZoom = CameraController.instance.defaultZoomFactor;
        }
        float zoomTarget = defaultCameraZoom - 0.2f;
        // Also exits early when slow motion is cleared elsewhere, swapping is disabled globally,
        // input is disabled or the player dies.
        while (Time.realtimeSinceStartup < pauseEndTime && slowmo && Player.canSwapCharacter && !PlayerInput.instance.inputDisabled && !Player.instance.dead) {
            timer += Time.unscaledDeltaTime;
            currentCircle.fillAmount = 1 - (timer / slowmoDuration);
            circleEdge.fillAmount = 1 - (timer / slowmoDuration);
            CameraController.instance.defaultZoomFactor = Mathf.MoveTowards(CameraController.instance.defaultZoomFactor, zoomTarget, Time.unscaledDeltaTime * 0.035f);
            yield return Timing.WaitForOneFrame;
            // Keyboard selection is polled after each frame's wait, for as long as the period
            // lasts.
            if(!setToGamepad)
                SetSelectionViaKeyboard();
        }

        // The cleanup runs however the loop ended: slow motion is switched off if still on, the
        // blur fades out, and the zoom eases back.
        slowmoKeyToggle = false;
        if (slowmo)
            SetSlowmo(false);
        BlurOut(tintColor);
        Timing.RunCoroutine(ResetCameraZoom().CancelWith(gameObject));
    }

    /// <summary>
    /// Shows the wheel, plays a denial sound and shakes the wheel: +12 in 0.05 s, -12 in 0.1 s,
    /// then back to circleAnchorX in 0.05 s.
    /// </summary>
    private void DenySwap() {
        LevelHUD.instance.ShowHUDElement(LevelHUDElement.CharacterWheel); //denied a swap, but show the hud
        AudioManager.instance.PlaySound(SoundEffects.UI, "Denied");
        void MoveRight() {
            charUI.DOAnchorPosX(circleAnchorX + 12f, 0.05f).OnComplete(() => {
                charUI.DOAnchorPosX(circleAnchorX - 12f, 0.1f).OnComplete(() => {
                    charUI.DOAnchorPosX(circleAnchorX, 0.05f);
                });
            });
        }

        MoveRight();
    }

    private void CheckQuickSwap() {
        // Returns while time runs at or below the slow-motion scale, so instant swaps apply only
        // at normal speed.
        if (Time.timeScale <= slowmoTimescale) return;

        int keyPress = -1;
        if (Input.GetKeyDown(PlayerInput.instance.keyboardControls.swapToCardinal)) {
            keyPress = (int)Character.Cardinal;
        } else if (Input.GetKeyDown(PlayerInput.instance.keyboardControls.swapToAzura)) {
            keyPress = (int)Character.Azura;
        } else if (Input.GetKeyDown(PlayerInput.instance.keyboardControls.swapToPistachio)) {
            keyPress = (int)Character.Pistachio;
        } else if (Input.GetKeyDown(PlayerInput.instance.keyboardControls.swapToBanana)) {
            keyPress = (int)Character.Banana;
        }

        // A gamepad stick flick outside slow motion selects and swaps at once. Example: rightX 0
        // and rightY 1 give an angle of 90 - 90 = 0, which is Cardinal. deniedSwapGamepad limits
        // the denial to once per flick and resets when the stick returns inside the deadzone.
        if (setToGamepad) {
            if (!slowmo) {
                float rightX = Input.GetAxisRaw("RightThumbstickX");
                float rightY = -Input.GetAxisRaw("RightThumbstickY");
                Vector2 rightThumbstickDirection = new Vector2(rightX, rightY);
                if (rightThumbstickDirection.magnitude >= deadzone) {
                    if (!canSwap) {
                        if (!deniedSwapGamepad) {
                            deniedSwapGamepad = true;
                            DenySwap();
                        }
                        return;
                    }
                    float angle = Mathf.Atan2(rightY, rightX) * Mathf.Rad2Deg - 90;
                    SetCharacterDisplay(angle);
                    if(swapTo != Player.currentCharacter) {
                        SwapToCharacter();
                    }
                } else {
                    deniedSwapGamepad = false;
                    DeselectCharacterIcon();
                }
            }
        }

        // Swap keys are read in both input modes. Pressing the key of the active character does
        // nothing, and any swap key pressed while swapping is locked gets the denial.
        if (canSwap) {
            if(keyPress >= 0 && keyPress != Player.currentCharacter) {
                swapTo = keyPress;
                SwapToCharacter();
            }
        } else if(!canSwap && keyPress >= 0) {
            DenySwap();
        }
    }

    /// <summary>
    /// The activateSwap key toggles slow motion on and off. Toggling it on while swapping is locked
    /// clears the toggle and denies instead.
    /// </summary>
    private void Keyboard_CheckSlowmoInput() {
        if (Input.GetKeyDown(PlayerInput.instance.keyboardControls.activateSwap)) {
            slowmoKeyToggle = !slowmoKeyToggle;
        }

        if (!canSwap && slowmoKeyToggle) { 
            slowmoKeyToggle = false;
            DenySwap();
            return;
        }

        if (slowmoKeyToggle) { //if player presses activatewswap
            SetSlowmo();
        } else { //no toggle
            if (slowmo)
                SetSlowmo(false);
        }
    }

    private void Gamepad_CheckSlowmoInput() {
        float rightX = Input.GetAxisRaw("RightThumbstickX");
        float rightY = -Input.GetAxisRaw("RightThumbstickY");
        Vector2 rightThumbstickDirection = new Vector2(rightX, rightY);

        // The jump input also closes slow motion, but only while it is already on.
        bool inputDown = Input.GetKeyDown(PlayerInput.instance.gamepadControls.activateSwap) || (slowmo && PlayerInput.instance.CheckJumpInput());
        // Captured before the toggle below, so the end of this method can detect that slow motion
        // ended this frame.
        bool wasSlowmo = slowmo;

        if (inputDown && !canSwap) { //pressed slowmo input
            DenySwap();
            return;
        } else {
            if (inputDown && !slowmo) {
                SetSlowmo();
            } else if(inputDown && slowmo){
                SetSlowmo(false);
            }
        }

        // The arrow sits up to arrowDist (12) units from the centre in the stick direction and is
        // rotated by the same angle; icons are highlighted only during slow motion.
        if(canSwap && rightThumbstickDirection.magnitude >= deadzone) {
            float angle = Mathf.Atan2(rightY, rightX) * Mathf.Rad2Deg - 90;
            rightThumbstickDirection = rightThumbstickDirection.ClampMagnitude(1f, 0f);
            gamepadArrow.gameObject.SetActive(true);
            gamepadArrow.anchoredPosition = new Vector2(rightThumbstickDirection.x * arrowDist, rightThumbstickDirection.y * arrowDist);
            gamepadArrow.localRotation = Quaternion.Euler(0, 0, angle);
            if (slowmo) {
                SetCharacterDisplay(angle);
            }
        } else {
            gamepadArrow.gameObject.SetActive(false);
        }

        if (slowmo) {
            if (!canSwap && !deniedSwapGamepad) {
                deniedSwapGamepad = true;
                DenySwap();
                return;
            }
            // Letting the stick return to the deadzone after aiming at another character ends slow
            // motion, and OnSlowmoFinished then commits the swap.
            if (swapTo != Player.currentCharacter && Mathf.Abs(rightX) < deadzone && Mathf.Abs(rightY) < deadzone) {
                SetSlowmo(false);
            }
        } else if (wasSlowmo) {
            // Resets the one-time denial flag for the next slow-motion period.
            deniedSwapGamepad = false;
            if (canSwap) {
                SetSlowmo(false);
            }
        }
    }

    /// <summary>
    /// Ends slow motion and blocks further input; passing setTimeScale as false keeps whatever
    /// Time.timeScale the caller set.
    /// </summary>
    public void Close(bool setTimeScale = true) {
        SetSlowmo(false, setTimeScale);
        canOpen = false;
    }

    void CheckIfPlayerIsInWheelSpace() {
        Vector2 playerPos = player.rb.position;
        // While the player is below and left of topRight, where the wheel is drawn, every canvas
        // group drops to 0.25 alpha. isTransparent avoids rewriting the alpha every frame.
        if(playerPos.x < topRight.position.x && playerPos.y < topRight.position.y) {
            if(!isTransparent) {
                isTransparent = true;
                for(int i = 0; i < canvasGroups.Length; i++) {
                    canvasGroups[i].alpha = 0.25f;
                }
            }
        } else {
            if (isTransparent) {
                isTransparent = false;
                for (int i = 0; i < canvasGroups.Length; i++) {
                    canvasGroups[i].alpha = 1;
                }
            }
        }
    }

    bool deniedSwapGamepad;
    private void LateUpdate() {
        if (InputControl.instance == null) return;
        if (PlayerInput.instance == null) return;
        if (PlayerInput.instance.inputDisabled) return;
        if (Player.instance.dead) return;
        // A zero time scale, as when paused, skips all wheel input.
        if (Time.timeScale == 0) return;
        if (!canOpen) return;
        CheckQuickSwap();
        
        if (!setToGamepad) {
            Keyboard_CheckSlowmoInput();
        } else if (setToGamepad) {
            Gamepad_CheckSlowmoInput();
        }

        // Touching the ground breaks the swap-then-ability sequence that would lock swapping.
        if (Player.instance.controller.collisions.below) {
            didSwap = false;
            usedAbility = false;
        }
        if (!slowmo) {
            SetDisplayToControlType();
        }

        lockIcon.SetActive(!canSwap);
        // The thumbstick hint is hidden whenever the lock icon is visible.
        thumbstickIcon.SetActive(!lockIcon.activeInHierarchy);

        CheckIfPlayerIsInWheelSpace();
    }
}
