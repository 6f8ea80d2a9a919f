/*
 * Checks the four playable characters, the swap wheel, character-locking barriers and the tutorial
 * ghosts and boards, each test starting a level through Play and driving it with held keys.
 * Player.currentCharacter, Player.canSwapCharacter, BarrierManager.instance and
 * Transitions.ScreenCovered are static and outlive a level, so the constructor and Dispose both
 * reset them. The helpers only shorten calls: Hold presses keys for a time, Playing asks whether a
 * named sound is playing, and Place moves the player, stops it and waits 0.3 seconds.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Course = Scenes.Course;

public class CharacterTests : System.IDisposable
{
    /// <summary>
    /// One frame at 60 frames a second; holding a key for Frame makes a single tap.
    /// </summary>
    const float Frame = 1f / 60f;

    // The current character, the swap lock, the barriers' manager and the transition's cover are
    // static, as in the game: each test starts and leaves them as a fresh start has them.
    public CharacterTests() => Dispose();

    /// <summary>
    /// xUnit calls Dispose after each test, and the constructor calls it before, so state left by a
    /// failed test cannot leak into the next one.
    /// </summary>
    public void Dispose()
    {
        Player.currentCharacter = 0;
        Player.canSwapCharacter = true;
        BarrierManager.instance = null;
        Transitions.ScreenCovered = false;
    }

    static void Hold(float seconds, params KeyCode[] keys) => Play.Hold(seconds, keys);

    /// <summary>
    /// Single throws if the list has no sound of that name or more than one, so a renamed sound
    /// fails the test instead of reading as not playing.
    /// </summary>
    static bool Playing(Sound[] sounds, string name) => sounds.Single(s => s.name == name).source.isPlaying;

    static GameObject Find(string path) => GameObject.Find(path);

    static void Place(Player p, float x, float y)
    {
        p.rb.position = new Vector2(x, y);
        p.velocity = Vector2.zero;
        Play.Seconds(0.3f);
    }

    [Fact]
    public void ArrowKeysSwapAtOnceAndTheWheelSlowsTimeUntilAPick()
    {
        Player p = Play.Level();
        // A right arrow tap moves from character 0 to character 1 at once, with no wheel.
        Hold(Frame, KeyCode.RightArrow);
        Assert.Equal(1, Player.currentCharacter);
        Assert.True(Find("Player/Sprite/Azura").activeSelf);
        Assert.False(p.spriteContainer.Find("Cardinal").gameObject.activeSelf);
        Assert.True(Playing(AudioManager.instance.soundEffects.player, "CharacterSwap"));
        Assert.Equal(Color.blue, p.characterSwapping.playerMaterial.GetColor("_Color"));
        Play.Seconds(0.3f);
        Transform orbs = CharacterOrbs.instance.transform;
        // Of the four orbs, the second one is hidden and the others are shown.
        Assert.Equal(new[] { true, false, true, true }, Enumerable.Range(0, 4).Select(i => orbs.GetChild(i).gameObject.activeSelf));
        Assert.Equal(1f, Find("AbilitySlot1/Azura1").GetComponent<Image>().color.a);
        Assert.Equal(0f, Find("AbilitySlot1/Cardinal1").GetComponent<Image>().color.a);

        // Q opens the wheel instead, which drops the time scale to 0.1 until a character is
        // picked.
        Hold(Frame, KeyCode.Q);
        Assert.True(CharacterSwapUI.slowmo);
        Assert.Equal(0.1f, Time.timeScale);
        Play.Seconds(0.5f);
        Assert.InRange(CharacterSwapUI.instance.Get<Image>("circleEdge").fillAmount, 0.7f, 0.75f);
        // Picking with the left arrow from character 1 gives character 2 and restores normal time.
        Hold(Frame, KeyCode.LeftArrow);
        Assert.Equal(2, Player.currentCharacter);
        Assert.Equal(1f, Time.timeScale);

        // With no pick, time stays slowed at 1.9 seconds but is back to normal by 2.1 seconds, and
        // the character is unchanged.
        Hold(Frame, KeyCode.Q);
        Play.Seconds(1.9f);
        Assert.Equal(0.1f, Time.timeScale);
        Play.Seconds(0.2f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(2, Player.currentCharacter);
    }

    [Fact]
    public void AfterASwapInTheAirAndAnAbilitySwappingIsDeniedUntilLanding()
    {
        Player p = Play.Level();
        // Holding Space for 0.3 seconds jumps, and a second tap while airborne makes Cardinal's
        // double jump.
        Hold(0.3f, KeyCode.Space);
        Hold(Frame, KeyCode.Space);
        Assert.True(p.doubleJumped);
        Hold(Frame, KeyCode.RightArrow);
        Assert.Equal(1, Player.currentCharacter);
        Hold(Frame, KeyCode.Space);
        Assert.True(p.dashing);

        // After a swap and an ability in the same airtime, this swap is refused: the character
        // stays 1, the denied sound plays, the lock icon shows and the character UI is pushed off
        // x = 0.
        Hold(Frame, KeyCode.LeftArrow);
        Assert.Equal(1, Player.currentCharacter);
        Assert.True(Playing(AudioManager.instance.soundEffects.UI, "Denied"));
        Assert.True(Find("LevelUI/CharWheel/lockIcon").activeSelf);
        Play.Seconds(0.05f);
        Assert.NotEqual(0f, CharacterSwapUI.instance.Get<RectTransform>("charUI").anchoredPosition.x);

        while (!p.controller.collisions.below) Play.Seconds(Frame);
        Play.Seconds(0.3f);
        Hold(Frame, KeyCode.LeftArrow);
        Assert.Equal(2, Player.currentCharacter);
    }

    [Fact]
    public void CardinalDoubleJumpsOnceAndAirKicksUntilHeTurnsOrLands()
    {
        Player p = Play.Level();
        Hold(0.3f, KeyCode.Space);
        Hold(Frame, KeyCode.Space);
        Assert.True(p.doubleJumped);
        // The double jump sets an upward speed above 18, while the tap 0.2 seconds later must
        // leave it under 15, so it cannot be repeated.
        Assert.True(p.velocity.y > 18f);
        Assert.True(Playing(AudioManager.instance.soundEffects.player, "DoubleJump"));
        Assert.True(p.transform.Find("Effects/FlameTwirl").gameObject.activeSelf);
        Play.Seconds(0.2f);
        Hold(Frame, KeyCode.Space);
        Assert.True(p.velocity.y < 15f);

        Hold(Frame, KeyCode.LeftShift);
        Assert.True(p.airKicking);
        // Left shift in the air starts the kick at a sideways speed of 15, to whole units.
        Assert.Equal(15f, p.velocity.x, 0);
        Assert.True(p.airKickHitbox.enabled);
        Hold(0.2f);
        Assert.True(p.airKicking);
        // With no key held for 0.2 seconds the kick goes on and keeps at least 6 sideways speed.
        Assert.True(p.velocity.x >= 6f);
        // Pressing the opposite direction ends the kick, and a second left shift in the same
        // airtime does not start another one.
        Hold(Frame, KeyCode.A);
        Assert.False(p.airKicking);
        Hold(Frame, KeyCode.LeftShift);
        Assert.False(p.airKicking);

        while (!p.controller.collisions.below) Play.Seconds(Frame);
        // Landing clears both the air kick and double jump flags, so both are available again on
        // the next jump.
        Assert.False(p.airKicked || p.doubleJumped);
        Hold(0.3f, KeyCode.Space);
        Hold(Frame, KeyCode.LeftShift);
        Assert.True(p.airKicking);
        while (!p.controller.collisions.below) Play.Seconds(Frame);
        // The kick ends one frame after the ground is reached.
        Play.Seconds(Frame);
        Assert.False(p.airKicking);
    }

    [Fact]
    public void AzuraDashesSteeredUpAndDownAndHomesInOnAnEnemyAhead()
    {
        Player p = Play.Level();
        // Character 1 dashes on a second Space tap in the air.
        Hold(Frame, KeyCode.RightArrow);
        Hold(0.2f, KeyCode.Space);
        Hold(Frame, KeyCode.Space);
        Assert.True(p.dashing);
        Assert.True(Playing(AudioManager.instance.soundEffects.player, "Dash"));
        // Holding W or S during the dash tilts it to a vertical speed of plus or minus 5 while the
        // forward speed stays 15.
        Hold(0.1f, KeyCode.W);
        Assert.Equal(15f, p.velocity.x, 1);
        Assert.Equal(5f, p.velocity.y, 1);
        Hold(0.1f, KeyCode.S);
        Assert.Equal(-5f, p.velocity.y, 1);
        Play.Seconds(0.3f);
        Assert.False(p.dashing);

        // Six units left of the homing target at height 1, so the short jump brings the enemy into
        // lock-on range ahead.
        Place(p, Course.HomingTarget - 6f, 1f);
        Enemy enemy = Find("HomingTarget").GetComponent<Enemy>();
        Hold(0.15f, KeyCode.Space);
        Assert.True(enemy.transform.Find("homingAttackTarget").gameObject.activeSelf);
        Assert.True(Playing(AudioManager.instance.soundEffects.player, "HomingAttackLockOn"));
        Hold(Frame, KeyCode.LeftShift);
        Assert.True(p.homingAttacking);
        while (p.homingAttacking) Play.Seconds(Frame);
        Assert.True(enemy.dead);
        Assert.Equal(Course.HomingTarget, p.rb.position.x, 0);
        Assert.True(p.velocity.y > 20f);
    }

    [Fact]
    public void AzurasLockOnMarkerComesBackAfterItsEnemyIsRemovedByOtherMeans()
    {
        Player p = Play.Level();
        Hold(Frame, KeyCode.RightArrow);
        Place(p, Course.LeaflyStream - 7f, 3f);
        Transform marker = p.transform.Find("Effects/homingAttackTarget");
        // A jump as the stream's lowest Leafly nears its despawner, which removes it with the marker on it.
        LeaflyAINew leafly = Object.FindObjectsOfType<LeaflyAINew>().Where(l => l.transform.position.x == Course.LeaflyStream).OrderBy(l => l.transform.position.y).First();
        while (leafly.transform.position.y > 7.5f) Play.Seconds(Frame);
        Input.SetKeys(new[] { KeyCode.Space });
        Play.Seconds(0.3f);
        // While locked on, the player's marker is reparented under the Leafly, which is why
        // destroying the Leafly takes the marker with it.
        Assert.Same(leafly.transform, marker.parent);
        while (leafly) Play.Seconds(Frame);
        Assert.True(marker == null);
        Play.Seconds(2 * Frame);
        Input.SetKeys(new KeyCode[0]);
        // Two frames after the marker is gone, homing attack is available again.
        Assert.True(p.canHomingAttack);
    }

    [Fact]
    public void PistachioGlidesOnHerStaminaAndStabsHerParasolDownToBounce()
    {
        Player p = Play.Level();
        GameObject parasol = p.transform.Find("Effects/Parasol").gameObject;
        // A left arrow tap from character 0 brings out the parasol with its first sprite.
        Hold(2 * Frame, KeyCode.LeftArrow);
        Assert.True(parasol.activeSelf);
        Assert.Equal("PistachioParasol_0", parasol.GetComponent<SpriteRenderer>().sprite.name);

        Hold(0.6f, KeyCode.Space);
        // Keeping Space held after the jump turns the fall into a glide at glideVelocity.
        Input.SetKeys(new[] { KeyCode.Space });
        Play.Seconds(0.1f);
        Assert.True(p.gliding);
        Assert.Equal(p.glideVelocity, p.velocity.y, 1);
        float stamina = p.glideTimer;
        Play.Seconds(1f);
        // Stamina drains one unit a second of gliding, and the green bar's fill is the remaining
        // share, glideTimer divided by timeGlide.
        Assert.Equal(stamina - 1f, p.glideTimer, 1);
        Assert.Equal(p.glideTimer / p.timeGlide, p.pistachioAbilities.staminaGreen.fillAmount, 2);
        Input.SetKeys(new KeyCode[0]);
        Play.Seconds(Frame);
        Assert.False(p.gliding);
        while (!p.controller.collisions.below) Play.Seconds(Frame);
        Play.Seconds(0.5f);
        // Half a second after landing the stamina is back to exactly timeGlide.
        Assert.Equal(p.timeGlide, p.glideTimer);

        p.rb.position = new Vector2(Course.HomingTarget, 7f);
        Play.Seconds(Frame);
        Hold(Frame, KeyCode.LeftShift);
        Assert.True(p.parasolStabbing);
        Input.SetKeys(new[] { KeyCode.LeftShift });
        while (p.velocity.y <= 0f && !p.controller.collisions.below) Play.Seconds(Frame);
        Input.SetKeys(new KeyCode[0]);
        Assert.True(p.velocity.y > 5f);
        Assert.True(Playing(AudioManager.instance.soundEffects.player, "ParasolStab"));
        Assert.True(Find("HomingTarget").GetComponent<Enemy>().dead);

        // With vineStabDown set, S starts the stab in place of left shift.
        InputControl.instance.vineStabDown = true;
        Place(p, Course.TutorialSign + 10f, 1f);
        Hold(0.3f, KeyCode.Space);
        Hold(Frame, KeyCode.S);
        Assert.True(p.parasolStabbing);
        Play.Seconds(Frame);
        // One frame later, with no key held, the stab is over.
        Assert.False(p.parasolStabbing);

        // Swapping to another character with the up arrow hides the parasol.
        Hold(2 * Frame, KeyCode.UpArrow);
        Assert.False(parasol.activeSelf);
    }

    [Fact]
    public void BananaSlamsIntoTheGroundOrHopsOutAndWallJumpsOffAWall()
    {
        Player p = Play.Level();
        // A down arrow tap picks the character that slams with left shift after a jump.
        Hold(2 * Frame, KeyCode.DownArrow);
        Hold(0.3f, KeyCode.Space);
        Hold(Frame, KeyCode.LeftShift);
        Assert.True(p.slamming);
        Assert.True(Playing(AudioManager.instance.soundEffects.player, "GroundSlamLeap"));
        Play.Seconds(0.4f);
        SpriteRenderer afterImage = Object.FindObjectsOfType<SlamDashEffect>().First().GetComponent<SpriteRenderer>();
        while (!p.controller.collisions.below) Play.Seconds(Frame);
        // On landing the stomp collider is 5.5 wide, the camera shakes and exactly two smoke
        // clones appear.
        Assert.Equal(5.5f, p.transform.Find("StompCollider").GetComponent<BoxCollider2D>().size.x);
        Assert.True(Camera.main.GetComponent<CameraShake>().Get<bool>("shakeEnabled"));
        Assert.True(Playing(AudioManager.instance.soundEffects.player, "GroundSlam"));
        Assert.Equal(2, Object.FindObjectsOfType<SpriteRenderer>().Count(r => r.name == "bananaSlamSmoke(Clone)"));
        Play.Seconds(0.3f);
        // The after image is faded out or gone by 0.3 seconds after landing and destroyed by 0.5.
        Assert.True(afterImage == null || afterImage.color.a == 0f);
        Play.Seconds(0.2f);
        Assert.True(afterImage == null);

        Hold(0.3f, KeyCode.Space);
        Hold(Frame, KeyCode.LeftShift);
        Play.Seconds(0.1f);
        // A second left shift 0.1 seconds into a slam cancels it into a hop whose upward speed
        // lies between 7 and minJumpVelocity.
        Hold(Frame, KeyCode.LeftShift);
        Assert.False(p.slamming);
        Assert.InRange(p.velocity.y, 7f, p.minJumpVelocity);
        Assert.True(Playing(AudioManager.instance.soundEffects.player, "DoubleJump"));

        // Over the hill, whose slopes the wall-slide check hits and looks past to their tilemap's object.
        Place(p, Course.Slope - 1f, 1f);
        // Console output is captured while walking over the hill, and restored in the finally
        // block even if the walk throws, so any logged exception fails the test.
        System.IO.TextWriter console = System.Console.Out;
        var log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        try
        {
            Hold(1.5f, KeyCode.D);
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.DoesNotContain("Exception", log.ToString());
        Assert.True(p.rb.position.x > Course.Slope + 10f);

        Place(p, Course.WallJumpWall - 3f, 1f);
        Input.SetKeys(new[] { KeyCode.D, KeyCode.Space });
        // Holds right and Space for up to 90 frames, a second and a half, until the player slides
        // on the wall.
        for (int i = 0; i < 90 && !p.wallSliding; i++) Play.Seconds(Frame);
        Assert.True(p.wallSliding);
        Input.SetKeys(new[] { KeyCode.D });
        Play.Seconds(0.1f);
        // With Space let go the slide settles at a downward speed of 3.
        Assert.Equal(-3f, p.velocity.y, 1);
        Hold(Frame, KeyCode.D, KeyCode.Space);
        Assert.True(p.wallJumping);
        // Jumping off the wall throws the player left and up while right is still held.
        Assert.True(p.velocity.x < 0f && p.velocity.y > 0f);
    }

    [Fact]
    public void ABarrierSwapsAndLocksTheCharacterUntilANoneSideAndOutlivesARespawn()
    {
        Player p = Play.Level(debug: true);
        Hold(Frame, KeyCode.RightArrow);
        // The player is character 1 before walking through the barrier, which forces character 0
        // and locks swapping.
        Place(p, Course.LockBarrier - 2f, 1f);
        Hold(0.6f, KeyCode.D);
        Assert.Equal(0, Player.currentCharacter);
        Assert.False(Player.canSwapCharacter);
        Hold(Frame, KeyCode.RightArrow);
        Assert.Equal(0, Player.currentCharacter);
        Assert.True(Playing(AudioManager.instance.soundEffects.UI, "Denied"));

        BarrierManager manager = BarrierManager.instance;
        // The barrier parts live under the manager's first child; part 1 is the one shown while
        // locked.
        Transform parts = manager.transform.GetChild(0).Find("Barriers");
        Assert.True(parts.GetChild(1).gameObject.activeSelf);
        p.KillPlayer();
        while (Player.instance == p) Play.Seconds(Frame);
        Play.Seconds(1f);
        // The same manager, and only one, survives the respawn, with its parts back to the
        // unlocked state.
        Assert.Same(manager, BarrierManager.instance);
        Assert.Single(Object.FindObjectsOfType<BarrierManager>());
        Assert.True(parts.GetChild(0).gameObject.activeSelf);
        Assert.False(parts.GetChild(1).gameObject.activeSelf);
        Assert.True(Player.canSwapCharacter);

        p = Player.instance;
        Place(p, Course.LockBarrier - 2f, 1f);
        Hold(0.6f, KeyCode.D);
        Assert.False(Player.canSwapCharacter);
        // Walking on for another second reaches a side that unlocks swapping again.
        Hold(1f, KeyCode.D);
        Assert.True(Player.canSwapCharacter);
        Hold(Frame, KeyCode.RightArrow);
        Assert.Equal(1, Player.currentCharacter);

        // Resetting the level destroys the manager and clears its static instance.
        CleanUpLevel.ResetLevel();
        Play.Seconds(Frame);
        Assert.True(manager == null);
        Assert.Null(BarrierManager.instance);
    }

    [Fact]
    public void GhostsLoopTheirMovesBoardsFollowTheBindingsAndTheSignBobsUntilThePlayerIsNear()
    {
        Player p = Play.Level();
        Transform ghost = Find("TutorialGhost_DoubleJump").transform;
        // The ghost's sprite is drawn at half alpha.
        Assert.Equal(0.5f, ghost.Find("cardinal").GetComponent<SpriteRenderer>().color.a, 1);
        Play.Seconds(1f);
        Assert.True(ghost.position.y > 6f);
        Play.Seconds(1.2f);
        // The ghost loops a double jump: above 6 at one second, at 12 with its flame twirl at 2.2
        // seconds, and back at 5 at 2.9 seconds.
        Assert.Equal(12f, ghost.position.y, 1);
        Assert.True(ghost.Find("flameTwirlAnim").gameObject.activeSelf);
        Play.Seconds(0.7f);
        Assert.Equal(5f, ghost.position.y, 1);

        Text jump = Find("JumpBoard").GetComponent<Text>(), stab = Find("TutorialGhost_PistachioStabBoard").GetComponent<Text>();
        Assert.Equal("Space", jump.text);
        Assert.Equal("LShift", stab.text);
        // Changing the saved jump binding and the stab direction updates both boards within two
        // frames.
        PlayerPrefs.SetString("Jump Keyboard", "J");
        InputControl.instance.vineStabDown = true;
        Play.Seconds(2 * Frame);
        Assert.Equal("J", jump.text);
        Assert.Equal("S", stab.text);

        Transform sign = Find("TutorialSignPost/Sign").transform;
        // The demos that end at a fixed point of their level loop where they stand, over their boards.
        Transform[] placed = new[] { "PistachioStab", "Combine1", "Combine3", "Combine4" }.Select(n => Find("TutorialGhost_" + n).transform).ToArray();
        // 180 frames are sampled, three seconds, tracking the sign's lowest and highest local
        // height and the farthest any placed ghost gets from its board.
        float low = 1f, high = -1f, away = 0f;
        for (int i = 0; i < 180; i++)
        {
            Play.Seconds(Frame);
            low = System.Math.Min(low, sign.localPosition.y);
            high = System.Math.Max(high, sign.localPosition.y);
            away = System.Math.Max(away, placed.Max(g => Vector3.Distance(g.position, Find(g.name + "Board").transform.position)));
        }
        Assert.True(high - low > 0.4f);
        Assert.InRange(away, 0f, 30f);
        // Once the player stands at the sign, its bob stops at local height 0 and stays there.
        Place(p, Course.TutorialSign, 1f);
        Play.Seconds(3f);
        Assert.Equal(0f, sign.localPosition.y, 2);
        Play.Seconds(1f);
        Assert.Equal(0f, sign.localPosition.y, 2);
    }

    [Fact]
    public void TutorialBoardsShowTheirKeysOnTheKeyboardAndTheirButtonEachTimeTheGamepadComesBack()
    {
        Play.Level();
        // A joystick name and gamepadEnabled make the boards respond to gamepad input.
        Input.SetJoystickNames("Pad");
        InputControl.instance.gamepadEnabled = true;
        Transform board = Find("MoveBoard").transform;
        GameObject keys = board.Find("Keys/WASD").gameObject, button = board.Find("GamepadButton").gameObject;
        Text jump = Find("JumpBoard").GetComponent<Text>();
        // The loop runs twice so the switch has to work again after the keyboard has taken over
        // once.
        for (int i = 0; i < 2; i++)
        {
            Play.Press(KeyCode.JoystickButton1);
            Assert.True(button.activeSelf);
            Assert.False(keys.activeInHierarchy);
            Assert.True(jump.transform.Find("GamepadButton").gameObject.activeInHierarchy);
            Assert.False(jump.enabled);
            // Any keyboard key, here F9, brings the keyboard labels back.
            Play.Press(KeyCode.F9);
            Assert.True(keys.activeInHierarchy);
            Assert.False(button.activeSelf);
            Assert.True(jump.isActiveAndEnabled);
        }
    }
}
