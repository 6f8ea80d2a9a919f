/*
 * Reads keyboard and gamepad bindings from PlayerPrefs, polls them every frame and turns them into
 * a movement vector plus named actions invoked through the Player's main table (Jump, CancelJump,
 * SlideKick, Sprint, Crawl, StopCrawl). Start must run first: it claims the single static
 * instance, loads bindings and options, and builds the button-sprite dictionaries. Update then
 * handles pausing, pushes directionalInput to the Player, runs the double-tap sprint detector and
 * dispatches actions. All of this is gated by the shared inputDisabled flag, which DisableInput
 * and EnableInput toggle. Other scripts call the public Check methods to query the same bindings.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerInput : MonoBehaviour
{
    /// <summary>
    /// Inspector entry pairing a key with the sprite that shows it; Start copies these pairs into
    /// the lookup dictionaries, and name is not read there.
    /// </summary>
    [System.Serializable]
    public struct KeycodeSprite
    {
        public string name;

        public KeyCode key;

        public Sprite sprite;
    }



    /// <summary>
    /// sprinting is a latch set by the double-tap detector and cleared by DisableInput or after
    /// 0.15 s without horizontal input; inputDisabled makes Update feed a zero direction and cancel
    /// jumps instead of dispatching actions.
    /// </summary>
    [HideInInspector]
    public bool sprinting, inputDisabled;

    /// <summary>
    /// Loaded from PlayerPrefs in Start; autoSprint makes every dispatching frame request Sprint,
    /// and doubleTapToSprint turns on the tap detector.
    /// </summary>
    [HideInInspector]
    public bool autoSprint, doubleTapToSprint, moveWithDpad;

    /// <summary>
    /// Starts at 0 and grows by deltaTime each Update; actions are dispatched only while it is
    /// above zero, so a negative value written to this public field holds them off until it climbs
    /// back.
    /// </summary>
    [HideInInspector]
    public float pauseTimer;

    /// <summary>
    /// Last direction computed by Update, zero while input is disabled; door checks and crawl
    /// compare its y against exactly 1 and -1.
    /// </summary>
    [HideInInspector]
    public Vector2 directionalInput;

    public KeycodeSprite[] keyCodeSprites;

    public KeycodeSprite[] keyCodeSprites16x;

    public Sprite defaultGamepadSprite;

    /// <summary>
    /// Built from the two arrays in Start; each key may appear only once per array, because
    /// Dictionary.Add throws on a duplicate key.
    /// </summary>
    public Dictionary<KeyCode, Sprite> keyCodeSpriteDic = new Dictionary<KeyCode, Sprite>();

    public Dictionary<KeyCode, Sprite> keyCodeSprite16xDic = new Dictionary<KeyCode, Sprite>();

    /// <summary>
    /// Set by the first instance to run Start; any later copy destroys itself.
    /// </summary>
    public static PlayerInput instance;

    /// <summary>
    /// Keyboard bindings, each stored under a PlayerPrefs key such as "Jump Keyboard" holding the
    /// KeyCode name as a string.
    /// </summary>
    public struct KeyboardControls
    {
        public KeyCode up, down, left, right, jump, kick, interact, sprint, activateSwap, swapToCardinal, swapToAzura, swapToPistachio, swapToBanana, pause;
        public bool doubleTapToSprint;

        /// <summary>
        /// Enum.Parse throws if the stored string is not a KeyCode name, so a corrupted preference
        /// makes loading fail.
        /// </summary>
        KeyCode StringToKeycode(string str)
        {
            // converts a string to a keycode enumerator
            return (KeyCode)System.Enum.Parse(typeof(KeyCode), str);
        }

        /// <summary>
        /// Each binding falls back to its default only when its PlayerPrefs key is absent; pause is
        /// fixed to Escape and is never loaded or saved.
        /// </summary>
        public void GetKeys()
        {
            // get the keys from player prefs
            jump = PlayerPrefs.HasKey("Jump Keyboard") ? StringToKeycode(PlayerPrefs.GetString("Jump Keyboard")) : KeyCode.Space;
            kick = PlayerPrefs.HasKey("Attack Keyboard") ? StringToKeycode(PlayerPrefs.GetString("Attack Keyboard")) : KeyCode.E;
            interact = PlayerPrefs.HasKey("Interact Keyboard") ? StringToKeycode(PlayerPrefs.GetString("Interact Keyboard")) : KeyCode.F;
            sprint = PlayerPrefs.HasKey("Sprint Keyboard") ? StringToKeycode(PlayerPrefs.GetString("Sprint Keyboard")) : KeyCode.LeftShift;
            activateSwap = PlayerPrefs.HasKey("ActivateSwap Keyboard") ? StringToKeycode(PlayerPrefs.GetString("ActivateSwap Keyboard")) : KeyCode.Q;
            up = PlayerPrefs.HasKey("Up Keyboard") ? StringToKeycode(PlayerPrefs.GetString("Up Keyboard")) : KeyCode.W;
            down = PlayerPrefs.HasKey("Down Keyboard") ? StringToKeycode(PlayerPrefs.GetString("Down Keyboard")) : KeyCode.S;
            left = PlayerPrefs.HasKey("Left Keyboard") ? StringToKeycode(PlayerPrefs.GetString("Left Keyboard")) : KeyCode.A;
            right = PlayerPrefs.HasKey("Right Keyboard") ? StringToKeycode(PlayerPrefs.GetString("Right Keyboard")) : KeyCode.D;
            swapToCardinal = PlayerPrefs.HasKey("SwapToCardinal Keyboard") ? StringToKeycode(PlayerPrefs.GetString("SwapToCardinal Keyboard")) : KeyCode.UpArrow;
            swapToAzura = PlayerPrefs.HasKey("SwapToAzura Keyboard") ? StringToKeycode(PlayerPrefs.GetString("SwapToAzura Keyboard")) : KeyCode.RightArrow;
            swapToPistachio = PlayerPrefs.HasKey("SwapToPistachio Keyboard") ? StringToKeycode(PlayerPrefs.GetString("SwapToPistachio Keyboard")) : KeyCode.LeftArrow;
            swapToBanana = PlayerPrefs.HasKey("SwapToBanana Keyboard") ? StringToKeycode(PlayerPrefs.GetString("SwapToBanana Keyboard")) : KeyCode.DownArrow;
            pause = KeyCode.Escape;
        }

        /// <summary>
        /// Assigns these defaults and writes all thirteen rebindable keys back to PlayerPrefs, so
        /// the next GetKeys reads exactly these values.
        /// </summary>
        public void ResetKeyboard()
        {
            // reset the keyboard controls to default
            up = KeyCode.W;
            down = KeyCode.S;
            left = KeyCode.A;
            right = KeyCode.D;
            PlayerPrefs.SetString("Up Keyboard", up.ToString());
            PlayerPrefs.SetString("Down Keyboard", down.ToString());
            PlayerPrefs.SetString("Left Keyboard", left.ToString());
            PlayerPrefs.SetString("Right Keyboard", right.ToString());

            jump = KeyCode.Space;
            kick = KeyCode.LeftShift;
            interact = KeyCode.E;
            sprint = KeyCode.LeftControl;
            activateSwap = KeyCode.Q;

            PlayerPrefs.SetString("Jump Keyboard", jump.ToString());
            PlayerPrefs.SetString("Attack Keyboard", kick.ToString());
            PlayerPrefs.SetString("Interact Keyboard", interact.ToString());
            PlayerPrefs.SetString("Sprint Keyboard", sprint.ToString());
            PlayerPrefs.SetString("ActivateSwap Keyboard", activateSwap.ToString());

            swapToCardinal = KeyCode.UpArrow;
            swapToAzura = KeyCode.RightArrow;
            swapToPistachio = KeyCode.LeftArrow;
            swapToBanana = KeyCode.DownArrow;
            PlayerPrefs.SetString("SwapToCardinal Keyboard", swapToCardinal.ToString());
            PlayerPrefs.SetString("SwapToAzura Keyboard", swapToAzura.ToString());
            PlayerPrefs.SetString("SwapToPistachio Keyboard", swapToPistachio.ToString());
            PlayerPrefs.SetString("SwapToBanana Keyboard", swapToBanana.ToString());

            pause = KeyCode.Escape;
        }
    }

    /// <summary>
    /// Gamepad counterpart of KeyboardControls; movement has no binding here because it comes from
    /// the stick and D-pad axes.
    /// </summary>
    public struct GamepadControls
    {
        public KeyCode jump, kick, interact, sprint, activateSwap, pause;
        public bool doubleTapToSprint;

        KeyCode StringToKeycode(string str)
        {
            // converts a string to a keycode enumerator
            return (KeyCode)System.Enum.Parse(typeof(KeyCode), str);
        }

        public void GetButtons()
        {
            // get the gamepad buttons from player prefs
            jump = PlayerPrefs.HasKey("Jump Gamepad") ? StringToKeycode(PlayerPrefs.GetString("Jump Gamepad")) : KeyCode.JoystickButton0;
            kick = PlayerPrefs.HasKey("Attack Gamepad") ? StringToKeycode(PlayerPrefs.GetString("Attack Gamepad")) : KeyCode.JoystickButton2;
            interact = PlayerPrefs.HasKey("Interact Gamepad") ? StringToKeycode(PlayerPrefs.GetString("Interact Gamepad")) : KeyCode.JoystickButton3;
            sprint = PlayerPrefs.HasKey("Sprint Gamepad") ? StringToKeycode(PlayerPrefs.GetString("Sprint Gamepad")) : KeyCode.JoystickButton10;
            activateSwap = PlayerPrefs.HasKey("ActivateSwap Gamepad") ? StringToKeycode(PlayerPrefs.GetString("ActivateSwap Gamepad")) : KeyCode.JoystickButton4;
            // Writes the resolved buttons back, so after the first call every gamepad action has a
            // stored PlayerPrefs entry.
            PlayerPrefs.SetString("Jump Gamepad", jump.ToString());
            PlayerPrefs.SetString("Attack Gamepad", kick.ToString());
            PlayerPrefs.SetString("Interact Gamepad", interact.ToString());
            PlayerPrefs.SetString("Sprint Gamepad", sprint.ToString());
            PlayerPrefs.SetString("ActivateSwap Gamepad", activateSwap.ToString());
            pause = KeyCode.JoystickButton7;
        }

        /// <summary>
        /// Uses the same defaults as the fallbacks in GetButtons and saves them immediately.
        /// </summary>
        public void ResetControlsToDefault()
        {
            // reset the gamepad controls to default
            jump = KeyCode.JoystickButton0;
            kick = KeyCode.JoystickButton2;
            interact = KeyCode.JoystickButton3;
            sprint = KeyCode.JoystickButton10;
            activateSwap = KeyCode.JoystickButton4;
            PlayerPrefs.SetString("Jump Gamepad", jump.ToString());
            PlayerPrefs.SetString("Attack Gamepad", kick.ToString());
            PlayerPrefs.SetString("Interact Gamepad", interact.ToString());
            PlayerPrefs.SetString("Sprint Gamepad", sprint.ToString());
            PlayerPrefs.SetString("ActivateSwap Gamepad", activateSwap.ToString());
            pause = KeyCode.JoystickButton7;
        }
    }

    public KeyboardControls keyboardControls;

    public GamepadControls gamepadControls;

    private Player player;

    /// <summary>
    /// Order matters: bindings are read first, and on the very first run the "PlayerPrefsSet" flag
    /// is missing, so ResetKeyboard overwrites the keyboard bindings just read and saves them, and
    /// AutoSprint is stored as on.
    /// </summary>
    void Start()
    {
        pauseTimer = 0;
        // A second PlayerInput destroys its own GameObject and returns before touching preferences
        // or dictionaries.
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
            return;
        }
        keyboardControls.GetKeys();
        gamepadControls.GetButtons();
        if (!PlayerPrefs.HasKey("PlayerPrefsSet"))
        {
            PlayerPrefs.SetInt("PlayerPrefsSet", 1);
            PlayerPrefs.SetInt("AutoSprint", 1);
            keyboardControls.ResetKeyboard();
        }
        // PlayerPrefs.GetInt returns 0 for a missing key, so absent AutoSprint or DoubleTapSprint
        // entries leave these options off; neither flag is set back to false here.
        if (PlayerPrefs.GetInt("AutoSprint") == 1)
        {
            autoSprint = true;
        }
        if (PlayerPrefs.GetInt("DoubleTapSprint") == 1)
        {
            doubleTapToSprint = true;
        }
        // The D-Pad option defaults to off, and its key is created with 0 when missing.
        moveWithDpad = false;
        if (PlayerPrefs.HasKey("Move with D-Pad"))
        {
            if (PlayerPrefs.GetInt("Move with D-Pad") == 1)
            {
                moveWithDpad = true;
            }
        }
        else
        {
            PlayerPrefs.SetInt("Move with D-Pad", 0);
        }
        // May still be null if no Player exists yet; Update retries from Player.instance.
        player = Player.instance;

        // get all of the keycode sprites
        for (int i = 0; i < keyCodeSprites.Length; i++)
        {
            KeyCode key = keyCodeSprites[i].key;
            Sprite sprite = keyCodeSprites[i].sprite;
            keyCodeSpriteDic.Add(key, sprite);
        }
        for (int i = 0; i < keyCodeSprites16x.Length; i++)
        {
            KeyCode key = keyCodeSprites16x[i].key;
            Sprite sprite = keyCodeSprites16x[i].sprite;
            keyCodeSprite16xDic.Add(key, sprite);
        }
    }

    /// <summary>
    /// Both lookups return defaultGamepadSprite for any key without an entry, including keyboard
    /// keys absent from the arrays.
    /// </summary>
    public Sprite GetGamepadSpriteFromKeycode(KeyCode keyCode)
    {
        // get the gamepad button using our keycode dictionary
        if (keyCodeSpriteDic.ContainsKey(keyCode))
        {
            return keyCodeSpriteDic[keyCode];
        }
        else
        {
            return defaultGamepadSprite;
        }
    }

    public Sprite GetGamepad16xSpriteFromKeycode(KeyCode keyCode)
    {
        // get the gamepad button using our keycode dictionary
        if (keyCodeSprite16xDic.ContainsKey(keyCode))
        {
            return keyCodeSprite16xDic[keyCode];
        }
        else
        {
            return defaultGamepadSprite;
        }
    }

    /// <summary>
    /// Gamepad buttons read as false while InputControl reports the gamepad disabled, so keyboard
    /// checks still work alone; InputControl.instance must exist before this is called.
    /// </summary>
    bool CheckGamepadButton(KeyCode keyCode, bool getKeyDown = true)
    {
        // check a gamepad button, can check for key down or key just being held down
        if (!InputControl.instance.gamepadEnabled)
        {
            return false;
        }
        // JoystickButton9 and 10 are served by the LT and RT axes: any nonzero trigger reading
        // counts as pressed on every frame it is held, whatever getKeyDown asks. With the default
        // sprint binding JoystickButton10, holding RT sprints.
        if (keyCode == KeyCode.JoystickButton9 || keyCode == KeyCode.JoystickButton10)
        {
            if (keyCode == KeyCode.JoystickButton10)
            {
                if (Input.GetAxis("GamepadRT") != 0)
                {
                    return true;
                }
            }
            else if (keyCode == KeyCode.JoystickButton9)
            {
                if (Input.GetAxis("GamepadLT") != 0)
                {
                    return true;
                }
            }
            return false;
        }
        else if (getKeyDown)
        {
            return Input.GetKeyDown(keyCode);
        }
        else
        {
            return Input.GetKey(keyCode);
        }
    }

    /// <summary>
    /// keyDown chooses between a fresh press this frame and the key being held; the keyboard and
    /// gamepad bindings are OR'd.
    /// </summary>
    public bool CheckJumpInput(bool keyDown = false)
    {
        // check the jump input, we most likely want to use them pressing the jump button
        if (keyDown)
        {
            return Input.GetKeyDown(keyboardControls.jump) || CheckGamepadButton(gamepadControls.jump);
        }
        else
        {
            return Input.GetKey(keyboardControls.jump) || CheckGamepadButton(gamepadControls.jump, false);
        }
    }

    public bool CheckInteractInput(bool isDoor = false)
    {
        // check the interact input, doors allow for up usage
        if (isDoor)
        {
            // Doors also accept a fresh up-key press, or a vertical direction of exactly 1, which
            // a full stick push or the D-pad gives but a partial tilt such as 0.6 does not.
            return Input.GetKeyDown(keyboardControls.up) || directionalInput.y == 1;
        }
        return Input.GetKeyDown(keyboardControls.interact) || CheckGamepadButton(gamepadControls.interact);
    }

    /// <summary>
    /// True while the double-tap latch is set, the sprint key or gamepad sprint is held, or, unless
    /// checkAutosprint is false, autoSprint is on.
    /// </summary>
    public bool CheckSprintInput(bool checkAutosprint = true)
    {
        // check the sprint input, we most likely want to use them holding the sprint button
        return sprinting || CheckGamepadButton(gamepadControls.sprint, false) || Input.GetKey(keyboardControls.sprint) || (checkAutosprint && autoSprint);
    }

    public bool CheckSlideInput(bool keyDown = false)
    {
        // check the slide input, we most likely want to use them pressing the kick button
        if (keyDown)
        {
            return Input.GetKeyDown(keyboardControls.kick) || CheckGamepadButton(gamepadControls.kick);
        }
        else
        {
            return Input.GetKey(keyboardControls.kick) || CheckGamepadButton(gamepadControls.kick, false);
        }
    }

    /// <summary>
    /// Clears the sprint latch and, when a Player is known, stops its abilities, zeroes its
    /// direction, optionally overwrites its velocity and restores its default move speed; without a
    /// Player only the flags change. Input stays off until EnableInput is called.
    /// </summary>
    public void DisableInput(Vector2? newVelocity = null)
    {
        // disable the input, so we can't move (used when taking damage/dying)
        inputDisabled = true;
        sprinting = false;
        if (player)
        {
            player.StopAbilities();
            player.SetDirectionalInput(Vector2.zero);
            if (newVelocity != null)
            {
                player.velocity = (Vector2)newVelocity;
            }
            player.moveSpeed = player.defaultSpeed;
        }
    }

    public void EnableInput()
    {
        // enable the input (used after taking damage)
        inputDisabled = false;
    }

    void Update()
    {
        pauseTimer += Time.deltaTime;
        if (InputControl.instance && PauseMenu.instance)
        {
            // Either pause binding counts, while Cancel counts only when the pause menu is already
            // open and the gamepad is in use.
            if (Input.GetKeyDown(keyboardControls.pause) || Input.GetKeyDown(gamepadControls.pause) || (PauseMenu.instance.isOpen && Input.GetButtonDown("Cancel") && InputControl.instance.UsingGamepad)) // pause game
            {
                // The wall-slide sound stops once input is enabled and slowmo is off, but the
                // pause itself also needs the player to be absent, or not sliding, dead or
                // slamming.
                if (!inputDisabled && !CharacterSwapUI.slowmo)
                {
                    AudioManager.instance.StopSound(SoundEffects.Player, "WallSlide");
                    if (!player || (player && (!player.sliding && !player.dead && !player.sliding) && !player.slamming))
                    {
                        PauseMenu.instance.SetPause();
                    }
                }
            }
        }
        // Without a Player only directionalInput is updated, and nothing below runs.
        if (Player.instance == null)
        {
            directionalInput = !inputDisabled ? GetDirectionalInput() : Vector2.zero;
            return;
        }

        if (player == null)
        {
            player = Player.instance;
        }

        // While the player takes damage or time is frozen, no direction is sent and no actions
        // fire, so directionalInput keeps its last value.
        if (!player.takingDamage && Time.timeScale > 0)
        {
            directionalInput = !inputDisabled ? GetDirectionalInput() : Vector2.zero;
            player.SetDirectionalInput(directionalInput);
            // Double-tap detection runs only on the ground and not while sliding or crawling, so
            // the tap timers stay frozen otherwise.
            if (doubleTapToSprint && !player.sliding && !player.crawling && player.controller.collisions.below)
            {
                CheckRightInputDoubleTap();
                CheckLeftInputDoubleTap();
            }
            // Feeds the 0.15 s sprint timeout below: releasing at t = 2.00 clears sprinting on the
            // first frame after t = 2.15.
            if (directionalInput.x != 0)
            {
                timeLastHeldDirection = Time.time;
            }
            // attach click or button to player action effects (cancel jump)
            if (inputDisabled)
            {
                // While disabled, CancelJump is sent every frame and the method returns early,
                // which also skips the debug restart check at the end.
                player.main["CancelJump"].Invoke();
                return;
            }
            else
            {
                if (Time.time - timeLastHeldDirection > 0.15f)
                {
                    sprinting = false;
                }
                if (pauseTimer > 0)
                {
                    // Cardinal may slide-kick by holding the kick key once airKickLandTimer is at
                    // most 0.05; above that a fresh press is needed, as it always is for the other
                    // characters.
                    if (Player.currentCharacter != (int)Character.Cardinal)
                    {
                        if (CheckSlideInput(true))
                        {
                            player.main["SlideKick"].Invoke();
                        }
                    }
                    else if (Player.currentCharacter == (int)Character.Cardinal)
                    {
                        if (player.airKickLandTimer <= 0.05f && CheckSlideInput(false))
                        {
                            player.main["SlideKick"].Invoke();
                        }
                        else if (player.airKickLandTimer > 0.05f && CheckSlideInput(true))
                        {
                            player.main["SlideKick"].Invoke();
                        }
                    }
                    CheckJump();
                    CheckSprint();
                    CheckCrawl();
                }
            }
        }
        // In debug mode, TakeDamage is called on every frame the Restart button is held.
        if (LoadPreloadScene.instance && LoadPreloadScene.debugMode)
        {
            if (Input.GetButton("Restart"))
            {
                Player.instance.TakeDamage(Vector3.zero, true, true);
            }
        }
    }

    /// <summary>
    /// Countdown timers for the double-tap detector, and the last time any horizontal input was
    /// held.
    /// </summary>
    private float timeHeldRight, timeHeldLeft, timeLastHeldDirection;

    /// <summary>
    /// Gamepad stick values are read first and any D-pad direction replaces them with a full -1 or
    /// 1; a keyboard direction then overrides when exactly one key of a pair is held. With left and
    /// right both held and the stick at 0.4, h stays 0.4; with the gamepad disabled only the
    /// keyboard counts.
    /// </summary>
    public Vector2 GetDirectionalInput()
    {
        float h = 0;
        float v = 0;
        if (InputControl.instance.gamepadEnabled)
        {
            h = Input.GetAxisRaw("Horizontal");
            if (Input.GetAxisRaw("DPadX") < 0)
            {
                h = -1;
            }
            else if (Input.GetAxisRaw("DPadX") > 0)
            {
                h = 1;
            }
            v = Input.GetAxisRaw("Vertical");
            if (Input.GetAxisRaw("DPadY") < 0)
            {
                v = -1;
            }
            else if (Input.GetAxisRaw("DPadY") > 0)
            {
                v = 1;
            }
        }
        if (Input.GetKey(keyboardControls.left) && !Input.GetKey(keyboardControls.right))
        {
            h = -1;
        }
        else if (!Input.GetKey(keyboardControls.left) && Input.GetKey(keyboardControls.right))
        {
            h = 1;
        }
        if (Input.GetKey(keyboardControls.down) && !Input.GetKey(keyboardControls.up))
        {
            v = -1;
        }
        else if (!Input.GetKey(keyboardControls.down) && Input.GetKey(keyboardControls.up))
        {
            v = 1;
        }
        return new Vector2(h, v);
    }

    /// <summary>
    /// Ignores its argument and reports only whether the left key went down this frame.
    /// </summary>
    bool CheckKeyboardDirection(float directionalInputX)
    {
        // if their input is only left, then they are sprinting left
        return Input.GetKeyDown(keyboardControls.left);
    }

    /// <summary>
    /// True for any rightward value, and for a leftward value unless both right and left went down
    /// on this same frame.
    /// </summary>
    bool CheckGamepadDirection(float directionalInputX)
    {
        // if their input is only right or left, then they are sprint left
        return directionalInputX > 0 || (directionalInputX < 0 && (!Input.GetKeyDown(keyboardControls.right) || !Input.GetKeyDown(keyboardControls.left)));
    }

    /// <summary>
    /// timeHeldRight is a 0.1 s window: holding keeps it at 0.1, releasing counts it down, and
    /// pressing again while it is between 0 and 0.1 latches sprinting. At 60 fps a 3-frame release
    /// leaves 0.05, so the next press sprints; a release longer than 0.1 s runs it to zero or
    /// below, and the next press only restarts the window. Held state is tested, so a held stick
    /// counts too.
    /// </summary>
    void CheckRightInputDoubleTap()
    {
        // if they hold their movement left or right, we enable autosprint
        if (Input.GetKey(keyboardControls.right) || directionalInput.x > 0)
        {
            if (timeHeldRight > 0 && timeHeldRight < 0.1f)
            {
                sprinting = true;
            }
            else
            {
                timeHeldRight = 0.1f;
            }
        }
        else
        {
            if (timeHeldRight > 0)
            {
                timeHeldRight -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Mirror of the right-hand check, using timeHeldLeft and negative x.
    /// </summary>
    void CheckLeftInputDoubleTap()
    {
        if (Input.GetKey(keyboardControls.left) || directionalInput.x < 0)
        {
            if (timeHeldLeft > 0 && timeHeldLeft < 0.1f)
            {
                sprinting = true;
            }
            else
            {
                timeHeldLeft = 0.1f;
            }
        }
        else
        {
            if (timeHeldLeft > 0)
            {
                timeHeldLeft -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// A fresh press sends Jump, holding sends nothing, and while the button is up CancelJump is
    /// sent every frame.
    /// </summary>
    void CheckJump()
    {
        if (Input.GetKeyDown(keyboardControls.jump) || CheckGamepadButton(gamepadControls.jump))
        {
            player.main["Jump"].Invoke();
        }
        else if (Input.GetKey(keyboardControls.jump) || CheckGamepadButton(gamepadControls.jump, false))
        {

        }
        else
        {
            player.main["CancelJump"].Invoke();
        }
    }

    /// <summary>
    /// Sprint is requested on every frame the condition holds; this method never sends a stop
    /// action.
    /// </summary>
    void CheckSprint()
    {
        // check if they are holding the sprint button, or if they have autosprint enabled
        if (autoSprint)
        {
            player.main["Sprint"].Invoke();
        }
        else
        {
            if (CheckSprintInput(true))
            {
                player.main["Sprint"].Invoke();
            }
        }
    }

    /// <summary>
    /// Crawl is sent on every frame down is held or the direction is exactly -1, and StopCrawl on
    /// every other frame.
    /// </summary>
    void CheckCrawl()
    {
        if (Input.GetKey(keyboardControls.down) || directionalInput.y == -1)
        {
            player.main["Crawl"].Invoke();
        }
        else
        {
            player.main["StopCrawl"].Invoke();
        }
    }

    public int JoystickKeycodeToInt(KeyCode keyCode)
    {
        // convert our joystick keycode to an int: the digits after the last 'n', that of "Button"
        string keyName = keyCode.ToString();
        int buttonNumber = 0;
        // A name without digits after its last 'n' fails to parse and yields 0: "Space" has no
        // 'n', so the whole name is parsed and 0 is returned.
        int.TryParse(keyName.Substring(keyName.LastIndexOf('n') + 1), out buttonNumber);
        return buttonNumber;
    }
}
