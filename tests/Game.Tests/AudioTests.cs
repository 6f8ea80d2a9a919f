using System;
using System.IO;
using System.Linq;
using MEC;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Course = Scenes.Course;

public class AudioTests
{
    /// <summary>A new game: no level, track or background left from an earlier test's game.</summary>
    static void NewGame()
    {
        CleanUpLevel.ResetLevel();
        MusicFunctions.StopMusic(null);
        ParallaxBackgroundContainer.currentBG = null;
    }

    /// <summary>
    /// Starts a level directly after clearing the earlier game and returns its player; use
    /// LevelFromMap where the map's entry path matters.
    /// </summary>
    static Player Level()
    {
        NewGame();
        return Play.Level();
    }

    /// <summary>Enters level 1-1 from the map, as the game does (started at a level, the editor's way, its MusicPlayer has already run before the boot).</summary>
    internal static Player LevelFromMap()
    {
        ClickLevelOnTheMap();
        Play.Until("1-1", 3f);
        // Read only after Play.Until has run, so the instance is the one present in the scene
        // reached by then.
        return Player.instance;
    }

    /// <summary>Starts at the map with every card unlocked (debug) and clicks level 1-1's card.</summary>
    static void ClickLevelOnTheMap()
    {
        NewGame();
        Play.Start("WorldMap", debug: true);
        // The page generator's data and the static transition flag outlive a scene, so both are
        // reset before the card is clicked.
        WorldMap.PageGenerator.LevelDataReset();
        Transitions.TransitionPlaying = false;
        Play.Until("Preload", 1f);
        Play.Until("WorldMap", 1f);
        Play.Seconds(0.1f);
        // PointAt sends enter events at once; Press then holds Mouse0 for one step, in which the
        // event system marks the pointed card as pressed and selects it, and releases it in the
        // next step, in which the matching button-up sends the click up the card's parent chain.
        EventSystem.PointAt(GameObject.Find("Canvas/BookMain/Worlds/World1/1A/1-1"));
        Press(KeyCode.Mouse0);
    }

    /// <summary>
    /// Two 1/60 s steps, the first with only this key held and the second with none, so the press
    /// and the release land in separate frames.
    /// </summary>
    static void Press(KeyCode key)
    {
        Input.SetKeys(new[] { key });
        Host.Step(1f / 60f);
        Input.SetKeys(new KeyCode[0]);
        Host.Step(1f / 60f);
    }

    /// <summary>
    /// Moves the body to (x, y), with y 1 unless given, clears its velocity and lets 0.3 s pass so
    /// the game reacts to the new place before the caller asserts.
    /// </summary>
    static void Place(Player p, float x, float y = 1f)
    {
        p.rb.position = new Vector2(x, y);
        p.velocity = Vector2.zero;
        Play.Seconds(0.3f);
    }

    /// <summary>
    /// Single throws unless exactly one track has the name, so a missing or duplicated track fails
    /// here rather than in a later assertion.
    /// </summary>
    static Music Track(string name) => AudioManager.instance.music.Single(m => m.name == name);

    static Sound Sound(Sound[] category, string name) => category.Single(s => s.name == name);

    /// <summary>
    /// An expression-bodied property, so each use reads the lighting settings as they are at that
    /// moment.
    /// </summary>
    static Color Darkness => Lighting2D.commonSettings.darknessColor;

    // J54
    [Fact]
    public void TheLevelsTrackPlaysItsIntroThenItsLoopEachPausedInTurnAndAMusicTriggerSwitchesIt()
    {
        Player p = LevelFromMap();
        Music level = Track("1-1");
        Assert.True(level.startMusicSource.isPlaying);
        Assert.False(level.loopMusicSource.isPlaying);
        // Compared to three decimal places: the intro plays at 0.25, the full volume that later
        // checks also expect.
        Assert.Equal(0.25f, level.startMusicSource.volume, 3);
        AudioManager.instance.PauseMusic();
        // While paused for 1.5 s the intro must not hand over to the loop.
        Play.Seconds(1.5f);
        Assert.False(level.loopMusicSource.isPlaying);
        AudioManager.instance.UnpauseMusic();
        Assert.True(level.startMusicSource.isPlaying);
        // After 2 s more of play, the intro has ended and the loop has taken over.
        Play.Seconds(2f);
        Assert.False(level.startMusicSource.isPlaying);
        Assert.True(level.loopMusicSource.isPlaying);

        AudioManager.instance.PauseMusic();
        Play.Seconds(0.5f);
        Assert.False(level.loopMusicSource.isPlaying);
        AudioManager.instance.UnpauseMusic();
        Assert.True(level.loopMusicSource.isPlaying);

        Place(p, Course.MusicTrigger + 1f);
        Play.Seconds(1f);
        Assert.False(level.loopMusicSource.isPlaying);
        // Played again each frame in the trigger, the track goes on: 1.3 s into its looping 1 s clip.
        Assert.True(Track("2-1").loopMusicSource.isPlaying);
        Assert.InRange(Track("2-1").loopMusicSource.time, 0.2f, 0.4f);
        // The switch to 2-1 is also recorded on the checkpoint manager.
        Assert.Equal("2-1", CheckpointManager.instance.musicToSet);
    }

    [Fact]
    public void AMissingTrackOrSoundNameOnlyWarns()
    {
        Level();
        var log = new StringWriter();
        TextWriter console = Console.Out;
        // The warnings are checked as console text; the finally restores the real writer even if a
        // call throws, so later tests still print.
        Console.SetOut(log);
        try
        {
            AudioManager.instance.StopMusic();
            AudioManager.instance.PlayMusic("Nope");
            AudioManager.instance.PlaySound(SoundEffects.UI, "Nope");
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("Music: Nope not found!", log.ToString());
        Assert.Contains("Sound: Nope not found!", log.ToString());
        // StopMusic ran first, so any loop playing now would have been started by the unknown
        // name.
        Assert.DoesNotContain(AudioManager.instance.music, m => m.loopMusicSource.isPlaying);
    }

    [Fact]
    public void ThePlayAndStopBuildersFadeATrackInAndOut()
    {
        Level();
        Music track = Track("1-2");
        Timing.RunCoroutine(new PlayMusic().FadeIn(1f).Run(track));
        Play.Seconds(0.5f);
        Assert.True(track.loopMusicSource.isPlaying);
        // Halfway through a 1 s fade-in the volume must be near half of 0.25 (0.125), within 0.1
        // to 0.15.
        Assert.InRange(track.loopMusicSource.volume, 0.1f, 0.15f);
        Play.Seconds(0.6f);
        Assert.Equal(0.25f, track.loopMusicSource.volume, 3);

        // 0.3 s into this 0.5 s fade-out the volume is below 0.25; at 0.6 s the track has stopped
        // and its volume is back at 0.25 for the next time it plays.
        Timing.RunCoroutine(new StopMusic().FadeOut(0.5f).Run(null));
        Play.Seconds(0.3f);
        Assert.True(track.loopMusicSource.volume < 0.25f);
        Play.Seconds(0.3f);
        Assert.False(track.loopMusicSource.isPlaying);
        Assert.Equal(0.25f, track.loopMusicSource.volume, 3);
    }

    [Fact]
    public void APauseButtonSoundsOnceWhenHoveredAndLetsGoOfItsSelectionWhenThePointerLeaves()
    {
        Level();
        GameObject help = GameObject.Find("LevelUI").transform.Find("Main/PauseMenu/Buttons/Help").gameObject;
        // Turns on the pause menu, the grandparent of the buttons, and lets 0.05 s pass before the
        // pointer moves.
        help.transform.parent.parent.gameObject.SetActive(true);
        Play.Seconds(0.05f);
        AudioSource over = Sound(AudioManager.instance.soundEffects.UI, "MouseOver").source;
        EventSystem.PointAt(help);
        Assert.True(over.isPlaying);
        over.Stop();
        // Selecting the button that is already hovered must not play the sound a second time.
        EventSystem.current.SetSelectedGameObject(help);
        Assert.False(over.isPlaying);
        // Pointer exit alone must clear the selection; selecting again afterwards plays the sound
        // once more.
        EventSystem.PointAt(null);
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        EventSystem.current.SetSelectedGameObject(help);
        Assert.True(over.isPlaying);
    }

    [Fact]
    public void ASoundWithOnlyAFadeOutPlaysAndAnInstantiatedSoundTakesThePitchAskedFor()
    {
        Level();
        // Called with a fade-in of 0 and a fade-out of 0.2, the sound still starts playing at
        // once.
        AudioManager.instance.PlaySoundFade(SoundEffects.UI, "WorldMapDrawCard", 0f, 0.2f);
        Assert.True(Sound(AudioManager.instance.soundEffects.UI, "WorldMapDrawCard").source.isPlaying);
        Assert.Equal(1.5f, AudioManager.instance.PlaySoundInstantiate(SoundEffects.UI, "MouseOver", 1.5f).pitch);
    }

    // J55
    [Fact]
    public void ASoundAtAPointIsQuieterFartherFromTheCameraSilentPast30UnitsAndGoesAfterItsClip()
    {
        Player p = Level();
        Vector2 camera = CameraController.instance.transform.position;
        AudioSource near = AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, "Stomp", camera + new Vector2(4f, 0f));
        AudioSource far = AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, "Stomp", camera + new Vector2(16f, 0f));
        AudioSource gone = AudioManager.instance.PlaySoundAtPoint(SoundEffects.Enemies, "Stomp", camera + new Vector2(31f, 0f));
        // Volumes of 0.5, 0.25 and 0 at 4, 16 and 31 units from the camera; 31 is past the 30-unit
        // cutoff in the test's name.
        Assert.Equal(new[] { 0.5f, 0.25f, 0f }, new[] { near.volume, far.volume, gone.volume });
        Assert.True(near.isPlaying);

        GameObject bush = GameObject.Find("Bush");
        bush.GetComponent<PlaySound>().PlayEnemySFXFromEnemy("LeafPoof");
        AudioSource rustle = bush.transform.Find("AudioSource: LeafPoof").GetComponent<AudioSource>();
        Play.Seconds(0.1f);
        Assert.Equal(0f, rustle.volume);
        // After the volumes are set to 1, the near sound, still 4 units away, plays at 1.
        AudioManager.instance.SetSoundVolumes(1f);
        Play.Seconds(0.1f);
        Assert.Equal(1f, near.volume);
        Play.Seconds(1.4f);
        // Assert.False on a Unity object passes once it is destroyed, here 1.6 s after it started
        // (0.1 + 0.1 + 1.4).
        Assert.False(near);
        // The destroyed sources must also have left the manager's list of instantiated sounds.
        Assert.DoesNotContain(AudioManager.instance.instantiatedSounds, s => s == near || s == far || s == gone);
    }

    // J56
    [Fact]
    public void InTheCaveTheDarknessDeepensTheLightComesOnAndTheMusicCrossFadesAndACheckpointKeepsTheDarkness()
    {
        Player p = Level();
        AudioManager.instance.PlayMusic("1-1");
        Play.Seconds(1.5f);
        GameObject light = p.transform.Find("PlayerLight").gameObject;
        Place(p, Course.Cave + 2f);
        // Two units into the cave the darkness's red is 0.5; eight units in it reaches 0, and past
        // the exit it returns to 1.
        Assert.Equal(0.5f, Darkness.r, 2);
        Assert.True(light.activeSelf);
        Assert.False(Track("1-Cave").loopMusicSource.isPlaying);

        Place(p, Course.Cave + 8f);
        Assert.Equal(0f, Darkness.r, 2);
        Assert.True(Track("1-Cave").loopMusicSource.isPlaying);
        Play.Seconds(1.2f);
        Assert.False(Track("1-1").loopMusicSource.isPlaying);
        Assert.Equal(0.25f, Track("1-Cave").loopMusicSource.volume, 3);
        // The checkpoint is taken while it is dark, so the respawn at the end brings back 0 even
        // though the player has left the cave.
        CheckpointManager.instance.NewCheckpoint();

        // Back from the cave's track, which has no intro, to the level's.
        Place(p, Course.CaveExit + 2f);
        Assert.Equal(1f, Darkness.r, 2);
        Assert.False(light.activeSelf);
        Assert.True(Track("1-1").loopMusicSource.isPlaying);
        // 1.2 s of cross-fade leaves only the incoming track playing.
        Play.Seconds(1.2f);
        Assert.False(Track("1-Cave").loopMusicSource.isPlaying);
        CheckpointManager.instance.OnRespawn();
        Assert.Equal(0f, Darkness.r, 2);
    }

    // J57
    [Fact]
    public void BackgroundsFollowTheCameraAtTheirSpeedAndWrapTheParallaxOnesSwitchAndCloudsDriftAndWrap()
    {
        Level();
        Transform cam = CameraController.instance.transform;
        // The camera's following is turned off so that only the test moves it, by 100 units.
        CameraController.instance.camEnabled = false;
        Transform hills = BackgroundMain.instance.transform.Find("Hills");
        Transform trees = GameObject.Find("ParallaxBackgrounds/Forest/Trees").transform;
        Transform[] clouds = cam.Find("Clouds").Cast<Transform>().ToArray();
        float[] cloudX = clouds.Select(c => c.localPosition.x).ToArray();
        float treesX = trees.localPosition.x, hillsX = hills.localPosition.x, camMoved = 100f;
        cam.position += Vector3.right * camMoved;
        Play.Seconds(1f);
        // The hills move half as far as the camera: 100 × 0.5 = 50 units of local x.
        Assert.Equal(hillsX + camMoved * 0.5f, hills.localPosition.x, 3);
        float[] layers = hills.Cast<Transform>().Select(h => h.position.x).OrderBy(x => x).ToArray();
        // The three hill copies sit 20 units apart around the camera, so the layer wraps rather
        // than being left behind.
        Assert.InRange(cam.position.x, layers[0], layers[2]);
        Assert.Equal(new[] { 20f, 20f }, new[] { layers[1] - layers[0], layers[2] - layers[1] });
        // With no height set, the background keeps the height it stands at.
        Assert.Equal(4f, BackgroundMain.instance.transform.position.y);
        Assert.Equal(treesX + camMoved * 0.5f, trees.localPosition.x, 3);
        // The sky must sit exactly at the camera's x.
        Assert.Equal(cam.position.x, GameObject.Find("ParallaxBackgrounds/Forest/Sky").transform.position.x);
        Assert.True(clouds.Length > 5);
        for (int i = 0; i < clouds.Length; i++)
        {
            float moved = clouds[i].localPosition.x - cloudX[i];
            // In one second each cloud either drifted 0.5 to 1.55 units, or wrapped back to a
            // place left of -18.
            Assert.True(moved >= 0.5f && moved <= 1.55f || clouds[i].localPosition.x < cloudX[i] && clouds[i].localPosition.x < -18f);
        }

        ParallaxBackgroundContainer.instance.ChangeBackground("Night");
        Assert.Null(GameObject.Find("ParallaxBackgrounds/Forest"));
        Assert.NotNull(GameObject.Find("ParallaxBackgrounds/Night/Trees"));
        // ResetLevel removes the background; 0.1 s later its instance compares equal to null.
        CleanUpLevel.ResetLevel();
        Play.Seconds(0.1f);
        Assert.True(BackgroundMain.instance == null);
    }

    // J58
    [Fact]
    public void RunningPastTheBushShakesItTheBirdsFlyAwayLeavesFollowThePlayerAndTheCaveFrontHides()
    {
        Player p = Level();
        GameObject front = GameObject.Find("CaveFront");
        // Starting eight units before the bush, 1.5 s of holding D alerts the birds, and 2 s more
        // bring the player past the bush.
        Place(p, Course.Bush - 8f);
        Play.Hold(1.5f, KeyCode.D);
        Assert.True(GameObject.Find("Birds").GetComponent<BirdDecorationMaster>().alerted);
        Play.Hold(2f, KeyCode.D);
        Assert.Equal("BushShake", GameObject.Find("Bush").GetComponent<Animator>().Get<string>("stateName"));
        Assert.Same(p.transform, GameObject.Find("Player/LeafParticles").transform.parent);
        Assert.False(front.activeSelf);
        Play.Seconds(3f);
        Assert.Empty(GameObject.Find("Birds").GetComponentsInChildren<BirdDecorations>());
        // The cave front's animation end is called by hand; one frame later it compares equal to
        // null.
        front.GetComponent<DestroyAfterAnimation>().DestroyObject();
        Play.Seconds(1f / 60f);
        Assert.True(front == null);
    }

    [Fact]
    public void TreesSwayGrassWavesByItsPositionAndAJumpAndItsLandingSquashThePlayer()
    {
        Player p = Level();
        Transform tree = GameObject.Find("Tree2").transform, palm = GameObject.Find("PalmTree").transform;
        float treeX = tree.localPosition.x;
        Quaternion palmTurn = palm.localRotation;
        Play.Seconds(0.3f);
        // The tree sways within 0.075 of its place but is no longer where it started.
        Assert.InRange(tree.localPosition.x, Course.Trees - 0.075f, Course.Trees + 0.075f);
        Assert.NotEqual(treeX, tree.localPosition.x);
        Assert.NotEqual(palmTurn, palm.localRotation);
        float Grass(int i) => GameObject.Find("Grass/Grass" + i).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime;
        // The grass animations are offset by position: the second blade runs 0.25 of a cycle after
        // the first and the fourth 0.75.
        Assert.Equal(0.25f, Grass(1) - Grass(0), 3);
        Assert.Equal(0.75f, Grass(3) - Grass(0), 3);

        // A 0.05 s tap of Space jumps and stretches the sprite at once; 90 frames (1.5 s) then
        // cover the landing, whose widest squash must be between 1.2 and 1.4 before the scale
        // settles back at one.
        Play.Hold(0.05f, KeyCode.Space);
        Assert.True(p.spriteContainer.localScale.y > 1.2f);
        float widest = 0f;
        for (int i = 0; i < 90; i++)
        {
            Play.Seconds(1f / 60f);
            widest = Math.Max(widest, p.spriteContainer.localScale.x);
        }
        Assert.InRange(widest, 1.2f, 1.4f);
        Assert.Equal(Vector3.one, p.spriteContainer.localScale);
    }

    // J59
    [Fact]
    public void TheDistortionFollowsTheCameraAndThePhysicsStepsOncePerFrame()
    {
        Level();
        Transform cam = CameraController.instance.transform;
        CameraController.instance.camEnabled = false;
        cam.position = new Vector3(10f, cam.position.y, cam.position.z);
        Play.Seconds(1f / 60f);
        Material distortion = cam.GetComponent<DistortionShader>().distortionMaterial;
        // With the camera at x 10, the distortion's _Position is sin(10 / orthographic size) / 2,
        // to five places.
        Assert.Equal(Mathf.Sin(10f / Camera.main.orthographicSize) / 2f, distortion.GetFloat("_Position"), 5);

        Rigidbody2D body = new GameObject("Falling").AddComponent<Rigidbody2D>();
        for (int i = 0; i < 3; i++) Host.Step(1f / 60f);
        // Three 1/60 s steps under -9.81 gravity give -9.81 × 3 / 60 = -0.4905, which holds only
        // if the physics steps once per frame.
        Assert.Equal(-9.81f * 3f / 60f, body.velocity.y, 4);
    }

    [Fact]
    public void TheMapsPixelateEffectDrawsWithTheMaterialTheTransitionAnimates()
    {
        ClickLevelOnTheMap();
        PixelateImageEffect pixelate = Camera.main.GetComponent<PixelateImageEffect>();
        Play.Seconds(0.2f);
        // 0.2 s after the click the pixelate effect is on, with a column count between 10.5 and
        // 399 while it animates.
        Assert.True(pixelate.enabled);
        Assert.InRange(pixelate.effectMaterial.GetFloat("_Columns"), 10.5f, 399f);
    }
}
