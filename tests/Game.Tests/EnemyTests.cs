/*
 * Plays a debug level of the test course and checks enemies and hazards. Each test puts the player
 * at named Course positions, holds keys, steps time and reads component state. Place resets
 * position, velocity and camera before each setup, so motion from the previous step does not carry
 * over. StabDown and WaitWalkingRight step frame by frame with a cap, so a missed event ends the
 * wait instead of hanging. Destroyed objects are checked with == null, which Unity's overloaded
 * equality makes true for destroyed components. The last test enters the level from the map
 * through AudioTests.LevelFromMap.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Course = Scenes.Course;

public class EnemyTests
{
    static Player Level() => Play.Level(debug: true);

    static void Hold(float seconds, params KeyCode[] keys) => Play.Hold(seconds, keys);

    /// <summary>Puts the player at a point of the course, brings the camera along and lets it settle.</summary>
    static void Place(Player p, float x, float y, float settle = 0.3f)
    {
        p.rb.position = new Vector2(x, y);
        // Velocity is zeroed as well, so a fall or slide from the previous step does not carry
        // into the new spot.
        p.velocity = Vector2.zero;
        CameraController.instance.ResetCameraToPlayerPosition();
        Play.Seconds(settle);
    }

    /// <summary>Waits until the walking Leafly on its block has turned at the ledge and is halfway to the wall.</summary>
    static void WaitWalkingRight(Enemy walker)
    {
        // Runs at most 600 steps of 1/60 s, about 10 s. It keeps going while the walker moves left
        // or is still short of Course.LeaflyWalk.
        for (int i = 0; i < 600 && (walker.GetComponent<LeaflyAINew>().moveDirection < 0 || walker.rb.position.x < Course.LeaflyWalk); i++) Play.Seconds(1f / 60f);
    }

    /// <summary>
    /// The null-conditional yields null when no object has that name, instead of throwing.
    /// </summary>
    static T Find<T>(string name) where T : Component => GameObject.Find(name)?.GetComponent<T>();

    [Fact]
    public void ALandingStompsAnEnemyASlideKicksItFlyingAndThePauseFreezesThem()
    {
        Player p = Level();
        LeaflyAINew sleeper = Find<LeaflyAINew>("Leafly"), walker = Find<LeaflyAINew>("LeaflyWalking");
        // Drops the player from y 3 onto the sleeping Leafly with a 0.1 s settle, then allows 0.2
        // s more for the landing.
        Place(p, Course.Leafly, 3f, 0.1f);
        Play.Seconds(0.2f);
        Assert.True(sleeper.dead);
        Assert.Equal("Stomped", sleeper.anim.Get<string>("stateName"));
        // The positive y velocity is the bounce from the stomp.
        Assert.True(p.velocity.y > 0f);
        Play.Seconds(1.6f);
        // After 1.6 s more the stomped Leafly is destroyed, and Unity's equality makes the
        // destroyed reference equal null.
        Assert.True(sleeper == null);

        // While pauseEnemies is set the walker neither moves nor animates. The flag is cleared
        // again before the walker is needed.
        EnemyManager.instance.pauseEnemies = true;
        float x = walker.rb.position.x;
        Play.Seconds(0.5f);
        Assert.Equal(x, walker.rb.position.x);
        Assert.Equal(0f, walker.anim.speed);
        EnemyManager.instance.pauseEnemies = false;

        WaitWalkingRight(walker);
        // The player starts 2.5 units left of LeaflyWalk while the walker heads right, so the
        // slide with D and LeftShift catches it moving the same way.
        Place(p, Course.LeaflyWalk - 2.5f, 2.7f, 0.1f);
        Hold(0.5f, KeyCode.D, KeyCode.LeftShift);
        Assert.True(walker.kicked);
        // A kicked enemy flies off faster than 10 units/s along x.
        Assert.True(walker.velocity.x > 10f);
        Play.Seconds(1f);
        // Within a second it is either destroyed or has poofed.
        Assert.True(walker == null || walker.poofed);
    }

    [Fact]
    public void ALandingStompsAnEnemyWhoseStompColliderSitsBelowItsCentre()
    {
        Player p = Level();
        LeaflyAINew sleeper = Find<LeaflyAINew>("Leafly");
        // Lowers the stomp box 0.4 below the centre. The landing must still kill the Leafly and
        // must not hurt the player.
        sleeper.Get<BoxCollider2D>("leafCollision").offset = new Vector2(0f, -0.4f);
        Place(p, Course.Leafly, 3f, 0.1f);
        Play.Seconds(0.2f);
        Assert.True(sleeper.dead);
        Assert.False(p.takingDamage || p.dead);
    }

    [Fact]
    public void AGlidingStompBouncesThePlayerOnceAndGivesBackOneBouncesGlideTime()
    {
        Player p = Level();
        Hold(2f / 60f, KeyCode.LeftArrow);
        LeaflyAINew sleeper = Find<LeaflyAINew>("Leafly");
        Place(p, Course.Leafly, 4f, 0.1f);
        // Space stays held across the steps below instead of going through a single Hold, so the
        // glide continues until the stomp.
        Input.SetKeys(new[] { KeyCode.Space });
        float glide = 0f;
        // glide keeps the timer value from the step before the stomp. The loop runs at most 120
        // steps, 2 s.
        for (int i = 0; i < 120 && !sleeper.dead; i++) { glide = p.glideTimer; Play.Seconds(1f / 60f); }
        Input.SetKeys(new KeyCode[0]);
        Assert.True(sleeper.dead);
        // The stomp adds a fifth of timeGlide to that value. With glide 0.5 and timeGlide 1 the
        // timer becomes 0.7, checked to one decimal.
        Assert.Equal(glide + p.timeGlide * 0.2f, p.glideTimer, 1);
    }

    [Fact]
    public void ADeadEnemyIgnoresTheLandingPlayerAndASideTouchHurts()
    {
        Player p = Level();
        LeaflyAINew sleeper = Find<LeaflyAINew>("Leafly"), walker = Find<LeaflyAINew>("LeaflyWalking");
        Place(p, Course.Leafly, 3f, 0f);
        // A settle of 0 and a per-step loop catch the stomp. The next loop then waits for ground
        // contact.
        for (int i = 0; i < 30 && !sleeper.dead; i++) Play.Seconds(1f / 60f);
        Play.Seconds(0.1f);
        for (int i = 0; i < 60 && !p.controller.collisions.below; i++) Play.Seconds(1f / 60f);
        Play.Seconds(0.2f);
        // Standing at y 0.7 means the player fell past the dead Leafly instead of bouncing on it
        // again.
        Assert.Equal(0.7f, p.rb.position.y, 2);
        Assert.False(p.takingDamage || p.dead);

        WaitWalkingRight(walker);
        Place(p, Course.LeaflyWalk - 2.5f, 2.7f, 0f);
        // Walking into the walker from behind without sliding kills the player, who has no fairy,
        // and leaves the walker unhurt.
        Hold(1f, KeyCode.D);
        Assert.True(p.dead);
        Assert.False(walker.dead || walker.kicked);
    }

    [Fact]
    public void LeafliesFloatDownOnLeavesFromTheSpawnersAndLoseTheLeafToTheFirstStomp()
    {
        Player p = Level();
        Assert.True(Find<LeaflyAINew>("LeaflyWalking").transform.Find("Arrow").GetComponent<SpriteRenderer>().enabled);
        // Walking right, then left, then right near LeaflyOnEntry lets the spawner drop exactly
        // one Leafly between that x and Course.Seedle.
        Place(p, Course.LeaflyOnEntry - 2f, 0.7f);
        Hold(0.3f, KeyCode.D);
        Hold(0.3f, KeyCode.A);
        Hold(0.3f, KeyCode.D);
        LeaflyAINew[] dropped = System.Array.FindAll(Object.FindObjectsOfType<LeaflyAINew>(), l => l.transform.position.x > Course.LeaflyOnEntry && l.transform.position.x < Course.Seedle);
        Assert.Single(dropped);
        LeaflyAINew leafly = dropped[0];
        // Above y 3 and in the Fly state, it is still floating on its leaf.
        Assert.True(leafly.rb.position.y > 3f);
        Assert.Equal("Fly", leafly.anim.Get<string>("stateName"));

        int deaths = 0;
        // Counts deaths through the private OnLeaflyDeath event, so a second death would show up.
        leafly.Get<UnityEngine.Events.UnityEvent>("OnLeaflyDeath").AddListener(() => deaths++);
        Place(p, leafly.rb.position.x, leafly.rb.position.y + 1.5f, 0f);
        // The player is dropped 1.5 above it with no settle, and the loop allows at most 30 steps
        // for hasLeaf to clear.
        for (int i = 0; i < 30 && leafly.Get<bool>("hasLeaf"); i++) Play.Seconds(1f / 60f);
        // The first stomp only takes the leaf: the Leafly lives on and walks.
        Assert.False(leafly.Get<bool>("hasLeaf") || leafly.dead);
        Assert.Equal("Walk", leafly.anim.Get<string>("stateName"));
        Play.Seconds(1f);
        Assert.True(leafly == null || leafly.dead);
        // It dies within the next second, and the event fires exactly once.
        Assert.Equal(1, deaths);

        Play.Seconds(4f);
        // Exact x equality picks out the Leaflies still on the stream spawner's column.
        LeaflyAINew[] stream = System.Array.FindAll(Object.FindObjectsOfType<LeaflyAINew>(), l => l.transform.position.x == Course.LeaflyStream);
        // After 4 s there are one or two of them in the air, between y 6 and 12.
        Assert.InRange(stream.Length, 1, 2);
        Assert.All(stream, l => Assert.InRange(l.rb.position.y, 6f, 12f));
    }

    [Fact]
    public void EnteringTheLeafPileShakesItAndTheSeedleJumpsOutAndChasesThePlayer()
    {
        Player p = Level();
        SeedleSpawner pile = Find<SeedleSpawner>("SeedleSpawner");
        Assert.Equal(0.5f, pile.transform.position.y, 2);
        // Standing 1.1 left of the pile with a 0.05 s settle is enough to start the shaking. The
        // Seedle is taken as the pile's child before it leaves.
        Place(p, Course.Seedle - 1.1f, 0.7f, 0.05f);
        SeedleAI seedle = pile.GetComponentInChildren<SeedleAI>();
        Assert.True(pile.GetComponentInChildren<Animator>().GetBool("Shaking"));
        Hold(0.2f, KeyCode.A);
        // 0.2 s later it has jumped above y 1.5.
        Assert.True(seedle.rb.position.y > 1.5f);
        Hold(0.3f, KeyCode.A);
        Play.Seconds(1f);
        // After the chase starts, the pile still holds a single Seedle.
        Assert.Single(pile.GetComponentsInChildren<SeedleAI>());
        Assert.True(seedle.velocity.x < -1f);
        Assert.True(seedle.rb.position.x < Course.Seedle - 1f);
        // It chases left on the ground at y 0.4, left of the pile.
        Assert.Equal(0.4f, seedle.rb.position.y, 2);
    }

    [Fact]
    public void TheBrachinMovesAlongItsWaypointsAndHurtsAndTheGooKillsAnEnemy()
    {
        Player p = Level();
        Brachin brachin = Find<Brachin>("Brachin");
        LeaflyAINew leafly = Find<LeaflyAINew>("LeaflyByTheGoo");
        // By the end of the 1.4 s settle the Brachin is above y 3. The Leafly by the goo has
        // poofed within 3.5 units right of Course.Goo.
        Place(p, Course.Goo - 2f, 0.7f, 1.4f);
        Assert.True(brachin.transform.position.y > 3f);
        Assert.True(leafly.poofed);
        Assert.InRange(leafly.rb.position.x, Course.Goo, Course.Goo + 3.5f);
        // The goo is on the Enemies layer.
        Assert.Equal(LayerMask.NameToLayer("Enemies"), Find<BrachinGoo>("BrachinGoo").gameObject.layer);
        Play.Seconds(2f);
        // Two seconds later the Brachin is back down near y 1.
        Assert.Equal(1f, brachin.transform.position.y, 1);

        Hold(1f, KeyCode.A);
        // From there, walking left for a second kills the player.
        Assert.True(p.dead);
    }

    /// <summary>Stabs Pistachio's parasol down from above the point until the player bounces up or lands.</summary>
    static void StabDown(Player p, float x, float y)
    {
        // Settles for one step, then a single LeftShift step must start the stab while airborne.
        Place(p, x, y, 1f / 60f);
        Hold(1f / 60f, KeyCode.LeftShift);
        Assert.True(p.parasolStabbing);
        Input.SetKeys(new[] { KeyCode.LeftShift });
        // LeftShift stays held. The loop ends on an upward bounce, on landing, or after 120 steps,
        // so callers check velocity to tell a bounce from a landing.
        for (int i = 0; i < 120 && p.velocity.y <= 0f && !p.controller.collisions.below; i++) Play.Seconds(1f / 60f);
        Input.SetKeys(new KeyCode[0]);
    }

    [Fact]
    public void AParasolStabBouncesOffTheBrachinAndPassesTheGooThatHurtsAWalk()
    {
        Player p = Level();
        Hold(2f / 60f, KeyCode.LeftArrow);
        Brachin brachin = Find<Brachin>("Brachin");
        StabDown(p, Course.Brachin, brachin.transform.position.y + 4f);
        // An upward velocity above 5 is a bounce off the Brachin's top, taken without damage.
        Assert.True(p.velocity.y > 5f);
        Assert.False(p.takingDamage || p.dead);

        StabDown(p, Course.Goo + 1.5f, 5f);
        Assert.True(p.velocity.y > 5f);
        // Above the goo the bounce comes near the ground, between y 0.5 and 1.5, and the player is
        // still unhurt.
        Assert.InRange(p.rb.position.y, 0.5f, 1.5f);
        Assert.False(p.takingDamage || p.dead);

        Place(p, Course.Goo - 1.5f, 0.7f);
        Hold(0.5f, KeyCode.D);
        // Walking into the goo instead kills the player.
        Assert.True(p.dead);
    }

    [Fact]
    public void TheFlatheadEasesOnItsStalkCarriesThePlayerAndSinksUnderIt()
    {
        Player p = Level();
        Transform head = Find<FlatheadBopperAI>("FlatheadBopper").transform.Find("Head");
        // The start values lie outside the head's range, so the first sample replaces both. 240
        // steps is 4 s.
        float top = 0f, bottom = 9f;
        for (int i = 0; i < 240; i++) { Play.Seconds(1f / 60f); top = System.Math.Max(top, head.position.y); bottom = System.Math.Min(bottom, head.position.y); }
        // The head travels between 0.75 and 3.75, checked to one decimal.
        Assert.Equal(3.75f, top, 1);
        Assert.Equal(0.75f, bottom, 1);

        // Waits for the head to be near the top before placing the player on it.
        for (int i = 0; i < 240 && head.position.y < 3.7f; i++) Play.Seconds(1f / 60f);
        Place(p, Course.Flathead, head.position.y + 1.5f, 0.3f);
        Assert.True(p.controller.collisions.below);
        // Standing on the head puts the player 0.95 above it.
        Assert.Equal(head.position.y + 0.95f, p.rb.position.y, 1);
        Play.Seconds(1f);
        // After a second under the player the head has sunk to between 2.3 and 2.6, and the player
        // rides it at the same offset.
        Assert.InRange(head.position.y, 2.3f, 2.6f);
        Assert.Equal(head.position.y + 0.95f, p.rb.position.y, 1);
        Assert.False(p.dead);

        // With A held the player walks off, and the head rises back to 3.75 within 60 steps.
        Input.SetKeys(new[] { KeyCode.A });
        top = 0f;
        for (int i = 0; i < 60; i++) { Play.Seconds(1f / 60f); top = System.Math.Max(top, head.position.y); }
        Assert.Equal(3.75f, top, 1);
    }

    [Fact]
    public void ASlamDrivesTheFlatheadDownAndItsStalkHurtsAnAirbornePlayer()
    {
        Player p = Level();
        Hold(2f / 60f, KeyCode.DownArrow);
        Transform head = Find<FlatheadBopperAI>("FlatheadBopper").transform.Find("Head");
        for (int i = 0; i < 240 && head.position.y < 3.7f; i++) Play.Seconds(1f / 60f);
        // Drops the player from y 8 over the raised head. One LeftShift step in the air starts a
        // slam.
        Place(p, Course.Flathead, 8f, 0.3f);
        Hold(1f / 60f, KeyCode.LeftShift);
        Assert.True(p.slamming);
        for (int i = 0; i < 60 && !p.controller.collisions.below; i++) Play.Seconds(1f / 60f);
        Play.Seconds(0.2f);
        // The slam leaves the head at its low point of 0.75 without hurting the player.
        Assert.Equal(0.75f, head.position.y, 1);
        Assert.False(p.dead);

        // The player is moved clear so the head can rise again. The player is then set in the air
        // beside the stalk at y 2.
        Place(p, Course.Flathead - 3f, 0.7f);
        for (int i = 0; i < 240 && head.position.y < 3.7f; i++) Play.Seconds(1f / 60f);
        Place(p, Course.Flathead - 0.5f, 2f, 0.1f);
        Assert.True(p.takingDamage || p.dead);
    }

    [Fact]
    public void ARockBlocksAWalkAndBreaksOnASlideAndSpikesHurt()
    {
        Player p = Level();
        BreakableRock rock = Find<BreakableRock>("BreakableRock");
        Place(p, Course.Rock - 3f, 0.7f);
        Hold(0.6f, KeyCode.D);
        // Walking stops 0.4 left of the rock, and the rock's collision stays on.
        Assert.Equal(Course.Rock - 0.4f, p.rb.position.x, 1);
        Assert.True(rock.collision.activeSelf);

        Place(p, Course.Rock - 3f, 0.7f);
        Hold(0.4f, KeyCode.D, KeyCode.LeftShift);
        // A slide turns the collision off, sets Break and carries the player past the rock. The
        // rock is destroyed within 2 s.
        Assert.False(rock.collision.activeSelf);
        Assert.True(rock.GetComponent<Animator>().GetBool("Break"));
        Assert.True(p.rb.position.x > Course.Rock);
        Play.Seconds(2f);
        Assert.True(rock == null);

        Place(p, Course.Spikes - 2f, 0.7f);
        Hold(0.5f, KeyCode.D);
        // Walking into the spikes without a fairy kills the player.
        Assert.True(p.dead);
    }

    [Fact]
    public void AStabBouncesOffTheSpikesAndASlamBreaksTheRockFromAbove()
    {
        Player p = Level();
        Hold(2f / 60f, KeyCode.LeftArrow);
        // Stabbing down onto the spikes bounces the player, as on the Brachin.
        StabDown(p, Course.Spikes + 1f, 5f);
        Assert.True(p.velocity.y > 5f);
        Assert.False(p.takingDamage || p.dead);

        Hold(2f / 60f, KeyCode.DownArrow);
        BreakableRock rock = Find<BreakableRock>("BreakableRock");
        // A slam from y 6 over the rock breaks it and lands the player on the ground at y 0.7
        // within 0.5 s.
        Place(p, Course.Rock + 0.75f, 6f, 0.3f);
        Hold(1f / 60f, KeyCode.LeftShift);
        Assert.True(p.slamming);
        Play.Seconds(0.5f);
        Assert.True(rock.GetComponent<Animator>().GetBool("Break"));
        Assert.Equal(0.7f, p.rb.position.y, 1);
    }

    [Fact]
    public void ASlideBreaksABottleIntoAFairyThatFollowsAndTakesOneHit()
    {
        Player p = Level(); 
        Place(p, Course.Bottles - 3f, 0.7f);
        // A short slide breaks a bottle and gives the player the fairy.
        Hold(0.3f, KeyCode.D, KeyCode.LeftShift);
        Assert.NotNull(p.fairy);
        Hold(0.5f, KeyCode.A);
        Play.Seconds(1f);
        // After walking left and a second standing still, the fairy hangs 1.5 right of the player,
        // checked to whole units.
        Assert.Equal(p.rb.position.x + 1.5f, p.fairy.transform.position.x, 0);

        Place(p, Course.Spikes - 2f, 0.7f);
        Hold(0.4f, KeyCode.D);
        // The spikes hurt, but they take the fairy instead of the life.
        Assert.True(p.takingDamage);
        Assert.Null(p.fairy);
        Assert.False(p.dead);
    }
    [Fact]
    public void TheButtonStartsTheTimedMinigameOnceRunningOutOfTimeResetsItAndKillingEveryLeaflyWins()
    {
        // Entered from the map: the level's first frames run while the map's scene is still the active one.
        AudioTests.LevelFromMap();
        // Waits 3 s so the level started from the map is running before Player.instance is read.
        Play.Seconds(3f);
        Player p = Player.instance;
        MinigameMain main = Find<MinigameMain>("MinigameMain");
        Transform timer = main.transform.Find("Canvas/TimerFrame"), pressed = GameObject.Find("MinigameButton").transform.Find("PressedCollision");
        // Dropping onto the button from y 2 starts the minigame, presses the button and shows the
        // timer.
        Place(p, Course.MinigameButton, 2f, 0.6f);
        Assert.True(main.minigameActivated && pressed.gameObject.activeSelf && timer.gameObject.activeSelf);
        Play.Seconds(2f);
        // Landing on the button again after 2 s leaves the timer below 11, so a second press does
        // not restart it.
        Place(p, Course.MinigameButton, 2f, 0.6f);
        Assert.True(int.Parse(timer.Find("TimerText").GetComponent<Text>().text) < 11);
        // Ten seconds off the button run the timer out, which resets the minigame and releases the
        // button.
        Place(p, Course.MinigameButton - 1.5f, 0.7f, 10f);
        Assert.False(main.minigameActivated || pressed.gameObject.activeSelf);

        Place(p, Course.MinigameButton, 2f, 0.6f);
        // Each landing on a minigame Leafly counts. The first gives 1/2, and the second wins.
        Place(p, Course.MinigameLeafly1, 3f, 1f);
        Assert.Equal("1/2", timer.Find("IconFrame/Counter").GetComponent<Text>().text);
        Place(p, Course.MinigameLeafly2, 3f, 1.5f);
        Assert.True(MinigameMain.wonMinigame);
        Assert.True(GameObject.Find("MinigameDoor/OpenDoor").activeSelf);
        // Winning opens the door and makes the coin visible.
        Assert.True(CollectibleManager.instance.coin.GetComponent<SpriteRenderer>().color.a > 0f);
    }
}
