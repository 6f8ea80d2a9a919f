/*
 * Plays debug levels of the course to check collectibles, checkpoints and respawns, the HUD and
 * timer, the intro, the pause menu and end card, the camera, doors and chunks, dialogue, prompts
 * and scene transitions. Each test moves the player with Place, steps time through Play and finds
 * scene objects by hierarchy path, so a renamed UI object makes the finds return null.
 * FairyBottleTests also uses Respawned, which waits for a death's reload to hand over a new player
 * with input on and no transition playing. Click invokes a button's onClick directly, and At and
 * Slot turn HUD state into values the asserts compare.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Course = Scenes.Course;

public class LevelTests
{
    /// <summary>Puts the player at a point of the course and lets it settle.</summary>
    static void Place(Player p, float x, float y = 1f)
    {
        p.rb.position = new Vector2(x, y);
        p.velocity = Vector2.zero;
        Play.Seconds(0.3f);
    }

    /// <summary>
    /// Reads a Text component under LevelUI/Main by its relative path.
    /// </summary>
    static string HUDText(string name) => GameObject.Find("LevelUI/Main/" + name).GetComponent<UnityEngine.UI.Text>().text;

    [Fact]
    public void GemsAreCollectedOnceCountedAndComeBackAfterADeathUnlessSaved()
    {
        Player p = Play.Level(debug: true);
        Place(p, Course.Gems - 2f);
        Play.Hold(0.5f, KeyCode.D);
        // Walking right for 0.5 s from 2 left of the gems picks up all three.
        Assert.Equal("x3", HUDText("HUD/gemCounterText"));
        Assert.Equal(3, CollectibleManager.instance.gemsCollected.Count);
        Assert.Contains(AudioManager.instance.soundEffects.collectibles, s => s.name == "Gem" && s.source.isPlaying);
        Play.Hold(0.5f, KeyCode.A);
        // Walking back over the spot adds nothing, because each gem counts once.
        Assert.Equal(3, CollectibleManager.instance.GetTotalGemsCollectedInLevel());

        // A death before a checkpoint gives the gems back; after one they stay collected.
        Place(p, Course.Hazard - 1f);
        Play.Hold(0.3f, KeyCode.D);
        Assert.True(p.dead);
        // A death before any checkpoint gives the gems back, so the counter reads x0.
        p = Respawned();
        Assert.Equal("x0", HUDText("HUD/gemCounterText"));
        Place(p, Course.Gems - 2f);
        Play.Hold(0.5f, KeyCode.D);
        Place(p, Course.Checkpoint1 - 1f);
        Play.Hold(0.2f, KeyCode.D);
        Place(p, Course.Hazard - 1f);
        Play.Hold(0.3f, KeyCode.D);
        p = Respawned();
        Assert.Equal("x3", HUDText("HUD/gemCounterText"));
        // The respawn point is 1.6 left of Checkpoint1.
        Assert.Equal(Course.Checkpoint1 - 1.6f, p.rb.position.x, 1);
    }

    [Fact]
    public void ChallengeCoinsFillTheirSlotsTheCrescentsMergeAndSavedCoinsShowAsGhosts()
    {
        Player p = Play.Level(debug: true);
        Place(p, Course.Coins - 2f);
        Play.Hold(0.4f, KeyCode.D);
        Play.Seconds(0.5f);
        // One coin is saved, and its slot 0 has turned from outlined to filled.
        Assert.Single(CollectibleManager.instance.savedCoins);
        Assert.True(Slot("CoinFilled0").activeSelf);
        Assert.False(Slot("CoinOutlined0").activeSelf);
        Play.Hold(1.2f, KeyCode.D);
        Play.Seconds(0.5f);
        // After the rest of the walk the test expects three saved coins with only slots 2 and 3
        // filled. Slot 0 is filled no longer.
        Assert.Equal(new[] { false, false, true, true }, new[] { 0, 1, 2, 3 }.Select(i => Slot("CoinFilled" + i).activeSelf));
        Assert.Equal(3, CollectibleManager.instance.savedCoins.Count);

        // A saved stats entry naming ChallengeCoin makes that coin a ghost after the restart. Slot
        // 2 then starts filled and slot 3 empty.
        PlayerData.playerValues.playerLevelStats.Add(new PlayerLevelStats("1-1", 0, 60f, 0) { challengeCoins = { "ChallengeCoin" } });
        PauseMenu.instance.RestartLevel();
        Respawned();
        ChallengeCoin coin = CollectibleManager.instance.transform.Find("ChallengeCoins/ChallengeCoin").GetComponent<ChallengeCoin>();
        Assert.Equal("Ghost_Coin", coin.GetComponent<Animator>().Get<string>("stateName"));
        Assert.True(Slot("CoinFilled2").activeSelf);
        Assert.False(Slot("CoinFilled3").activeSelf);
    }

    [Fact]
    public void AHazardHurtsWithTheFairyKillsWithoutItAndTheLevelRestartsAtTheLastCheckpoint()
    {
        Player p = Play.Level(debug: true);
        // Builds a fairy by hand. Scenes.Set fills the Fairy's named fields with a light object
        // and three particle systems.
        GameObject fairy = Scenes.Make("Fairy", null);
        fairy.AddComponent<SpriteRenderer>();
        fairy.AddComponent<Animator>();
        Fairy f = fairy.AddComponent<Fairy>();
        Scenes.Set(f, "fairyLight", Scenes.Make("Light", fairy.transform));
        foreach (string part in new[] { "sparklesParticle", "poofParticle", "poofParticleLarge" }) Scenes.Set(f, part, Scenes.Make(part, fairy.transform).AddComponent<ParticleSystem>());
        Place(p, Course.Hazard - 1.5f);
        Play.Hold(0.25f, KeyCode.D);
        Assert.True(p.takingDamage);
        Assert.Null(p.fairy);
        // The hit costs the fairy and knocks the player back to the left.
        Assert.True(p.velocity.x < 0f);
        Play.Seconds(0.3f);
        Assert.True(p.invincible);
        bool shown = p.sprite.enabled;
        Play.Seconds(1f / 60f);
        // One step later the sprite has switched visibility: the invincibility blink.
        Assert.NotEqual(shown, p.sprite.enabled);
        Assert.False(p.dead);

        Place(p, Course.Checkpoint2 - 2f);
        Play.Hold(0.3f, KeyCode.D);
        Place(p, Course.Hazard - 1.5f);
        Play.Hold(0.3f, KeyCode.D);
        // Without the fairy, the same hazard kills.
        Assert.True(p.dead);
        p = Respawned();
        // The respawn is 1.6 left of Checkpoint2, facing left, with that checkpoint's cave music
        // playing and one death recorded.
        Assert.Equal(Course.Checkpoint2 - 1.6f, p.rb.position.x, 1);
        Assert.Equal(-1, p.faceDirection);
        Assert.Equal("1-Cave", CheckpointManager.instance.musicToSet);
        // Either the loop source or the start source counts as playing.
        Assert.Contains(AudioManager.instance.music, m => m.name == "1-Cave" && (m.loopMusicSource.isPlaying || m.startMusicSource != null && m.startMusicSource.isPlaying));
        Assert.Equal(1, PlayerData.playerValues.deaths);
    }

    [Fact]
    public void TheHUDSlidesInWhenStillOutWhenMovingAndAGemShowsItsCountForTwoSecondsTheTimerRunsFromTheFirstMove()
    {
        Player p = Play.Level(debug: true);
        RectTransform gems = LevelHUD.instance.transform.Find("gemHUD").GetComponent<RectTransform>();
        // The timer is read with true first. With no movement it still reads 0 half a second
        // later.
        LevelTimer.GetLevelTime(true);
        Play.Seconds(0.5f);
        Assert.Equal(0f, LevelTimer.GetLevelTime(false));
        Place(p, Course.Gems - 2f);
        Play.Seconds(1.5f);
        // While the player stands still, the gem HUD sits slid in at 0,0.
        Assert.Equal("0,0", At(gems));

        Play.Hold(0.9f, KeyCode.D);
        // Collecting the gems keeps the HUD in while the player moves. The timer still reads under
        // ten seconds.
        Assert.Equal("0,0", At(gems));
        Assert.Matches(@"^0:0\d\.\d\d$", HUDText("Timer"));
        Play.Hold(2f, KeyCode.D);
        // After two more seconds of walking it has slid out to 16,40, and two seconds standing
        // still bring it back.
        Assert.Equal("16,40", At(gems));
        Play.Seconds(2f);
        Assert.Equal("0,0", At(gems));
        // The pattern accepts six or seven seconds, written as m:ss.ff.
        Assert.Matches(@"^0:0[67]\.\d\d$", HUDText("Timer"));

        Time.timeScale = 0f;
        float stopped = LevelTimer.GetLevelTime(false);
        Play.Seconds(0.5f);
        // With timeScale at 0 the timer does not advance.
        Assert.Equal(stopped, LevelTimer.GetLevelTime(false));
    }

    [Fact]
    public void ALevelEnteredAgainPlaysItsIntroThenGivesControl()
    {
        Player p = Play.Level(debug: true);
        Vector3 start = p.transform.position;
        PauseMenu.instance.RestartLevel();
        // Waits up to 600 steps for the restart to replace Player.instance.
        for (int i = 0; i < 600 && Player.instance == p; i++) Play.Seconds(1f / 60f);
        p = Player.instance;
        Play.Seconds(0.6f);
        Text title = GameObject.Find("LevelUI/LevelIntroduction/LevelText").GetComponent<Text>();
        Assert.Equal("1-1", title.text);
        Assert.NotNull(GameObject.Find("LevelUI/LevelIntroduction/Top"));
        Assert.True(p.physicsDisabled);
        Assert.True(PlayerInput.instance.inputDisabled);
        // During the intro the player is held more than 5 units below its start, with physics and
        // input off.
        Assert.True(p.transform.position.y < start.y - 5f);

        Play.Seconds(3f);
        // After 3 s the player stands at the start x and control is back.
        Assert.Equal(start.x, p.transform.position.x, 1);
        Assert.False(p.physicsDisabled);
        Assert.False(PlayerInput.instance.inputDisabled);
        Assert.Null(GameObject.Find("LevelUI/LevelIntroduction/Top"));
        Play.Hold(0.5f, KeyCode.D);
        Assert.True(p.transform.position.x > start.x + 1f);
    }

    [Fact]
    public void ThePauseKeyStopsTheGameAndItsButtonsDoWhatTheySay()
    {
        Player p = Play.Level(debug: true);
        // The pointer as the example sends it, in the frame after the one that opened the menu: the button hears it after its Start.
        Play.Hold(1f / 60f, KeyCode.Escape);
        // Hovering over Help plays the MouseOver sound.
        UnityEngine.EventSystems.EventSystem.MovePointer(GameObject.Find("LevelUI/Main/PauseMenu/Buttons/Help"));
        Play.Seconds(1f / 60f);
        Assert.Contains(AudioManager.instance.soundEffects.UI, s => s.name == "MouseOver" && s.source.isPlaying);
        // The menu sets timeScale to 0, so holding D leaves the player in place.
        Assert.Equal(0f, Time.timeScale);
        Assert.True(PauseMenu.instance.isOpen);
        Assert.Contains(AudioManager.instance.soundEffects.UI, s => s.name == "Pause" && s.source.isPlaying);
        Assert.NotNull(GameObject.Find("LevelUI/Main/PauseMenu/Characters/Cardinal"));
        Vector3 at = p.transform.position;
        Play.Hold(0.5f, KeyCode.D);
        Assert.Equal(at, p.transform.position);

        // Help replaces the pause menu. Its Exit brings the pause menu back for the next click.
        Click("PauseMenu/Buttons/Help");
        Assert.NotNull(GameObject.Find("LevelUI/Main/HelpUI/Book/Pages/Basics"));
        Assert.Null(GameObject.Find("LevelUI/Main/PauseMenu"));
        Click("HelpUI/Book/Bookmarks/Exit");
        Click("PauseMenu/Buttons/Options");
        Assert.NotNull(GameObject.Find("LevelUI/Main/Options/Frame"));
        // Leaving the options also returns to the pause menu, and Resume restores timeScale 1.
        Click("Options/Frame/Tabs/ExitAndSaveTab");
        Click("PauseMenu/Buttons/Resume");
        Assert.Equal(1f, Time.timeScale);
        Play.Hold(0.5f, KeyCode.D);
        Assert.True(p.transform.position.x > at.x + 1f);

        Play.Hold(0.05f, KeyCode.Escape);
        // Return to map loads WorldMap within 5 s.
        Click("PauseMenu/Buttons/ReturnToMap");
        Play.Until("WorldMap", 5f);
    }

    [Fact]
    public void TheGoalBalloonEndsTheLevelTheEndCardGradesAndSavesItAndAnyKeyReturnsToTheMap()
    {
        Player p = Play.Level(debug: true);
        LevelTimer.GetLevelTime(true);
        Place(p, Course.Gems - 2f);
        Play.Hold(0.6f, KeyCode.D);
        Place(p, Course.Goal - 3f);
        Play.Hold(0.6f, KeyCode.D);
        // Popping the balloon slows time to 0.01 before the end card loads.
        Assert.Equal(0.01f, Time.timeScale);
        Play.Until("EndCard", 10f);

        PlayerLevelStats stats = PlayerData.GetLevelStats("1-1");
        Assert.Equal(3, stats.bestGemScore);
        // The saved stats hold the three gems and a best time of 1 to 3 s. The save file on disk
        // carries the same highScore.
        Assert.InRange(stats.bestTime, 1f, 3f);
        string save = System.IO.File.ReadAllText(System.IO.Path.Combine(Play.DataFolder, "DEMO3DATA1.txt"));
        Assert.Contains("\"highScore\": " + stats.highScore, save);
        Assert.Equal(3, PlayerData.playerValues.gems);

        // The flippers count up unless a key skips them; then the grade is stamped and any key leaves.
        SpriteRenderer grade = GameObject.Find("EndCard/Board/Score/Grade").GetComponent<SpriteRenderer>();
        // Each round taps Return for 0.05 s and waits 0.25 s, for up to 60 rounds, until the grade
        // is opaque.
        for (int i = 0; i < 60 && grade.color.a < 1f; i++) { Play.Hold(0.05f, KeyCode.Return); Play.Seconds(0.25f); }
        Play.Seconds(1f);
        // The grade sprite is named after the int value of GetLevelGrade. Digit3 shows the score's
        // last digit, so 2700 gives Number0.
        Assert.Equal("Grade" + (int)EndCard.EndCardMain.GetLevelGrade(stats.highScore), grade.sprite.name);
        Assert.Equal("Number" + stats.highScore % 10, GameObject.Find("EndCard/Board/Score/Score/Digit3/NewNumber").GetComponent<SpriteRenderer>().sprite.name);
        // Space leaves for WorldMap.
        Play.Hold(0.1f, KeyCode.Space);
        Play.Until("WorldMap", 5f);
    }

    [Fact]
    public void AnEndCardForALevelWithoutGemsCountsThemAllCollected()
    {
        Play.Level(debug: true);
        // Records a finished run directly and loads EndCard without playing the level.
        EndCard.EndCardMain.LevelCompleted(0, 0, 0, 110f, "1-1", 0, new string[0]);
        UnityEngine.SceneManagement.SceneManager.LoadScene("EndCard");
        Play.Until("EndCard", 2f);
        Play.Seconds(0.1f);
        // All of no gems with their bonus (1500 + 200) and 1-1's average time of 110 s (1000).
        Assert.Equal(2700, PlayerData.GetLevelStats("1-1").highScore);
    }

    [Fact]
    public void AnEndCardForALevelWithoutScoreDataLogsAnErrorAndSavesNothing()
    {
        // Records a run for 2-5 before any scene starts. The end card then finds no score data for
        // that level.
        EndCard.EndCardMain.LevelCompleted(1, 3, 0, 50f, "2-5", 0, new string[0]);
        // Console output is captured and restored in finally, so a failure inside does not leave
        // later tests writing to the buffer.
        System.IO.TextWriter console = System.Console.Out;
        var log = new System.IO.StringWriter();
        System.Console.SetOut(log);
        try
        {
            Play.Start("EndCard", debug: true);
            Play.Until("EndCard", 2f);
            Play.Seconds(0.5f);
        }
        finally
        {
            System.Console.SetOut(console);
        }
        Assert.Contains("No level data found for level: 2-5!", log.ToString());
        // The error is logged without any output naming EndCardMain.Start, and no stats are saved
        // for 2-5.
        Assert.DoesNotContain("EndCardMain.Start", log.ToString());
        Assert.Null(PlayerData.GetLevelStats("2-5"));
    }

    [Fact]
    public void TheCameraLooksAheadStaysInsideItsBoundsShakesAndAZoomTriggerZooms()
    {
        Player p = Play.Level(debug: true);
        CameraController cam = CameraController.instance;
        Play.Hold(1f, KeyCode.A);
        Play.Seconds(1f);
        // Held against the wall, the camera stops one horizontalExtent right of Course.Wall.
        Assert.Equal(Course.Wall + cam.horizontalExtent, cam.transform.position.x, 1);
        Place(p, Course.Hook - 8f);
        cam.ResetCameraToPlayerPosition();
        Play.Hold(1.5f, KeyCode.D);
        Play.Seconds(1f);
        // Takes the camera offset after moving right. It is compared below with the offset after
        // moving left.
        float ahead = cam.transform.position.x - p.rb.position.x;
        Play.Hold(1.5f, KeyCode.A);
        Play.Seconds(1f);
        // The look-ahead shifts the camera by 1 to 2.5 units between the two directions.
        Assert.InRange(ahead - (cam.transform.position.x - p.rb.position.x), 1f, 2.5f);

        cam.ShakeCamera(0.3f, 0.2f);
        Vector3 at = cam.transform.position;
        Play.Seconds(1f / 60f);
        // One step after ShakeCamera, the camera has moved.
        Assert.NotEqual(at, cam.transform.position);

        float size = cam.cam.orthographicSize;
        Place(p, Course.CameraZoom - 2f);
        cam.ResetCameraToPlayerPosition();
        Play.Hold(0.6f, KeyCode.D);
        Play.Seconds(1.2f);
        Assert.Equal(1.75f, cam.extraZoom);
        // The trigger sets extraZoom to 1.75, and the size scales by 1.75/1.25, so a size of 5
        // becomes 7.
        Assert.Equal(size * 1.75f / 1.25f, cam.cam.orthographicSize, 2);

        // Passing the bounds trigger rightwards gives the camera its bounds.
        Place(p, Course.CameraBoundsTrigger - 2f);
        Play.Hold(0.6f, KeyCode.D);
        Play.Seconds(0.2f);
        Assert.Equal(new Vector2(Course.CameraBoundsTrigger, 20f), cam.topLeft);
        Assert.Equal(new Vector2(Course.End, -3f), cam.bottomRight);

        // A camera that starts disabled and is enabled by a zoom, as a door's is, shakes as well.
        GameObject second = Scenes.Make("SecondCamera", null);
        second.AddComponent<Camera>();
        second.AddComponent<CameraShake>();
        CameraController off = second.AddComponent<CameraController>();
        off.camEnabled = false;
        // One step lets the added components start before SetZoom and ShakeCamera are called.
        Play.Seconds(1f / 60f);
        off.SetZoom(1.25f);
        off.ShakeCamera(0.3f, 0.2f);
        // ShakeCamera on the camera that started disabled still switches on its CameraShake.
        Assert.True(second.GetComponent<CameraShake>().Get<bool>("shakeEnabled"));
    }

    [Fact]
    public void TheUpKeyAtADoorLeadsOutOfTheConnectedDoorIntoItsChunkAndSetsACheckpoint()
    {
        Player p = Play.Level(debug: true);
        Place(p, Course.DoorIn - 0.5f);
        // Standing at the door shows the keyboard Up prompt.
        Assert.NotNull(GameObject.Find("LevelUI/WorldCanvas/InteractPrompt/Keyboard/Up"));
        Play.Hold(0.05f, KeyCode.W);
        Assert.True(PlayerInput.instance.inputDisabled);
        Play.Seconds(5f);
        Assert.False(PlayerInput.instance.inputDisabled);
        // After 5 s the player is out of the connected door, with the checkpoint 2.2 right of it,
        // Chunk2 current and Chunk1 unloaded.
        Assert.Equal(Course.DoorOut, p.rb.position.x, 0);
        Assert.Equal(Course.DoorOut + 2.2f, CheckpointManager.instance.checkpointPosition.x, 1);
        Assert.Equal("Chunk2", LevelTileChunkManager.instance.currentChunk.name);
        Assert.Null(GameObject.Find("LevelTileChunks/Chunk1"));

        GameObject section = GameObject.Find("ChunkTrigger").transform.Find("ChunkSection").gameObject;
        // The trigger's section stays inactive until the player stands past the trigger.
        Assert.False(section.activeSelf);
        Place(p, Course.ChunkTrigger + 3f);
        Assert.True(section.activeSelf);

        // A passage to another area moves the player into its chunk and section, jumping up from below.
        Place(p, Course.AreaTransition - 2f);
        Play.Hold(0.4f, KeyCode.D);
        Assert.True(PlayerInput.instance.inputDisabled);
        Play.Seconds(4f);
        Assert.False(PlayerInput.instance.inputDisabled);
        Assert.Equal(Course.AreaTransition + 10f, p.rb.position.x, 1);
        // The player ends 10 units past the passage at y 14.2, on the ground, in Chunk1 and
        // section 2.
        Assert.Equal(14.2f, p.rb.position.y, 1);
        Assert.True(p.controller.collisions.below);
        Assert.Equal("Chunk1", LevelTileChunkManager.instance.currentChunk.name);
        Assert.Equal(2, SectionUnload.section);
        // After a short R press and 3 s, only the Section2 enemies are loaded.
        Play.Hold(0.05f, KeyCode.R);
        Play.Seconds(3f);
        Assert.True(GameObject.Find("Sections/Enemies").transform.Find("Section2").gameObject.activeSelf);
        Assert.Null(GameObject.Find("Sections/Enemies/Section1"));
        Assert.Null(GameObject.Find("Sections/Enemies/Section3"));

        // A door that opens on touch: the player walks in with no key and comes out beside the other.
        p = Player.instance;
        // Standing past door B starts the walk-in without any key.
        Place(p, Course.TouchDoorB + 0.5f);
        Assert.True(PlayerInput.instance.inputDisabled);
        Play.Seconds(4f);
        Assert.False(PlayerInput.instance.inputDisabled);
        // The player comes out 3 left of door A, the checkpoint is 2.2 left of it, and the
        // checkpoint faces left.
        Assert.Equal(Course.TouchDoorA - 3f, p.rb.position.x, 0);
        Assert.Equal(Course.TouchDoorA - 2.2f, CheckpointManager.instance.checkpointPosition.x, 1);
        Assert.Equal(-1, CheckpointManager.instance.dir);
    }

    [Fact]
    public void TheInteractKeyAtAnNpcTypesItsDialogueOffersRepliesAndAReplyJumpsToAnotherDialogue()
    {
        Player p = Play.Level(debug: true);
        Place(p, Course.Npc - 1f);
        Play.Hold(0.05f, KeyCode.E);
        // Talking locks input and pauses the enemies.
        Assert.True(PlayerInput.instance.inputDisabled);
        Assert.True(EnemyManager.instance.pauseEnemies);
        Text text = DialogueManager.instance.Get<Text>("textField");
        Play.Seconds(0.35f);
        // After 0.35 s the line is only partly typed. Space completes it, and a second Space moves
        // on.
        Assert.InRange(text.text.Length, 1, "Hello, traveller.".Length - 1);
        Play.Hold(0.05f, KeyCode.Space);
        Assert.Equal("Hello, traveller.", text.text);
        Play.Hold(0.05f, KeyCode.Space);
        Play.Seconds(2f);
        Assert.Equal("Shall I tell you about the goal?", text.text);
        // The reply text carries a leading space.
        Assert.Equal(" Yes", GameObject.Find("LevelUI/Main/Dialogue/Responses/Response").GetComponent<Text>().text);
        Click("Dialogue/Responses/Response");
        Play.Seconds(2f);
        Assert.Equal("Pop the balloon at the end!", text.text);
        Play.Hold(0.05f, KeyCode.Space);
        Play.Seconds(0.5f);
        // Space at the last line closes the dialogue and gives input and enemies back.
        Assert.False(PlayerInput.instance.inputDisabled);
        Assert.False(EnemyManager.instance.pauseEnemies);
        Assert.Null(GameObject.Find("LevelUI/Main/Dialogue/Frame"));

        // The reply that closes the dialogue takes its replies away, and the next dialogue types again.
        Play.Hold(0.05f, KeyCode.E);
        Play.Seconds(2f);
        Play.Hold(0.05f, KeyCode.Space);
        Play.Seconds(2f);
        // The second reply is a clone of the first, as Unity names instantiated copies.
        Click("Dialogue/Responses/Response(Clone)");
        Play.Seconds(0.5f);
        Assert.Null(GameObject.Find("LevelUI/Main/Dialogue/Responses"));
        Play.Hold(0.05f, KeyCode.E);
        Play.Seconds(2f);
        // Talking again starts typing from the first line.
        Assert.Equal("Hello, traveller.", text.text);
    }

    [Fact]
    public void WithAGamepadTheNpcShowsTheGamepadPromptAtItsOwnHeight()
    {
        Player p = Play.Level(debug: true);
        InputControl.instance.gamepadEnabled = true;
        Input.SetJoystickNames("Gamepad");
        // Pressing a gamepad button after enabling the gamepad switches the prompts to the gamepad
        // set.
        Play.Press(KeyCode.JoystickButton1);
        Place(p, Course.Npc - 1f);
        Assert.NotNull(GameObject.Find("LevelUI/WorldCanvas/GamepadPrompt/Gamepad"));
        // The prompt sits at the NPC's x, at y 2.
        Assert.Equal(new Vector3(Course.Npc, 2f), GameObject.Find("LevelUI/WorldCanvas/GamepadPrompt").transform.position);
    }

    [Fact]
    public void ATransitionCoversTheScreenCleansUpTheLevelShowsTheLoadScreenLoadsTheSceneAndUncovers()
    {
        Player p = Play.Level(debug: true);
        CollectibleManager collectibles = CollectibleManager.instance;
        // Sets two styles, a duration of 0.5 s, the scene 2-1 and a load screen.
        Transitions.DoTransition().SetStyle(TransitionStyle.Fade, TransitionStyle.Circle).SetDuration(0.5f).SetScene("2-1").ShowLoadScreen();
        Play.Seconds(0.6f);
        Assert.True(Transitions.ScreenCovered);
        // Once the screen is covered the level is cleaned up. CollectibleManager is destroyed,
        // which Unity's bool conversion shows, and the player is inactive.
        Assert.False(collectibles);
        Assert.False(p.gameObject.activeSelf);
        Assert.NotNull(GameObject.Find("GameManager/Transitions/LoadScreen"));
        Play.Until("2-1", 2f);
        Play.Seconds(2f);
        // After the scene loads and 2 s pass, the transition and load screen are gone and an
        // active player exists.
        Assert.False(Transitions.TransitionPlaying);
        Assert.Null(GameObject.Find("GameManager/Transitions/LoadScreen"));
        Assert.Equal("2-1", Transitions.lastLoadedScene);
        Assert.True(Player.instance.gameObject.activeSelf);
    }

    /// <summary>
    /// Invokes onClick directly instead of through pointer events, then waits 0.1 s for the UI to
    /// change.
    /// </summary>
    static void Click(string button)
    {
        GameObject.Find("LevelUI/Main/" + button).GetComponent<Button>().onClick.Invoke();
        Play.Seconds(0.1f);
    }

    /// <summary>
    /// Formats anchoredPosition with at most one decimal, so 15.97 and 40 give "16,40".
    /// </summary>
    static string At(RectTransform r) => $"{r.anchoredPosition.x:0.#},{r.anchoredPosition.y:0.#}";

    /// <summary>
    /// Drops the last character to get the parent's name, so CoinFilled2 becomes
    /// CoinFilled/CoinFilled2. Only single-digit suffixes map this way.
    /// </summary>
    static GameObject Slot(string name) => LevelHUD.instance.transform.Find(name.Substring(0, name.Length - 1) + "/" + name).gameObject;

    /// <summary>Waits for the level to reload after a death and gives the new player.</summary>
    internal static Player Respawned()
    {
        Player dead = Player.instance;
        // Waits up to 600 steps of 1/60 s until Player.instance is a different live player, input
        // is on and no transition is playing.
        for (int i = 0; i < 600 && (Player.instance == dead || !Player.instance || PlayerInput.instance.inputDisabled || Transitions.TransitionPlaying); i++) Play.Seconds(1f / 60f);
        Play.Seconds(0.3f);
        // Returns Player.instance even if the wait ran out.
        return Player.instance;
    }
}
