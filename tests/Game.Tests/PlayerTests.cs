/*
 * Tests of the player's movement on level 1-1, each starting from a fresh game and a fresh data
 * folder through Play.Level. A test moves the player to a feature of the course, either by using a
 * Course offset or by walking there. It then holds keys for a set time, with each step being 1/60
 * s, and asserts on position, velocity, state flags and the animator's state name. Positions rely
 * on the level's layout, and tolerances are given as decimal places in Assert.Equal. Play.Level
 * already resets the game statics that a test could leave behind, so the tests can run in any
 * order.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Course = Scenes.Course;

public class PlayerTests
{
    /// <summary>
    /// Starts at the default scene, "1-1", so every test shares one course layout.
    /// </summary>
    static Player Level() => Play.Level();

    static void Hold(float seconds, params KeyCode[] keys) => Play.Hold(seconds, keys);

    /// <summary>Puts the player at a point of the course and lets it settle (a test may place what is shorter to reach).</summary>
    static void Place(Player p, float x, float y)
    {
        // Setting the rigidbody position and clearing velocity together stops speed from an
        // earlier run carrying into the new spot; 0.3 s (about 18 frames) then lets the player
        // land.
        p.rb.position = new Vector2(x, y);
        p.velocity = Vector2.zero;
        Play.Seconds(0.3f);
    }

    /// <summary>
    /// Reads a non-public animator field through Get, because the current state name is not
    /// exposed.
    /// </summary>
    static string State(Player p) => p.anim.Get<string>("stateName");

    [Fact]
    public void InALevelWithNoCheckpointManagerThePlayerStillStartsOnTheGround()
    {
        // The first player is kept so the loop below can tell when the reloaded level has made a
        // new one.
        Player old = Level();
        // The level loaded again as a scene that has no checkpoint manager.
        System.Action build = SceneManager.builders["1-1"];
        // Wraps the registered builder so that a reload of "1-1" builds the normal scene and then
        // deactivates every CheckpointManager in it.
        SceneManager.builders["1-1"] = () =>
        {
            build();
            foreach (CheckpointManager manager in Object.FindObjectsOfType<CheckpointManager>()) manager.gameObject.SetActive(false);
        };
        // Cleared too, because deactivating objects in the rebuilt scene leaves this static
        // untouched.
        CheckpointManager.instance = null;
        SceneManager.LoadScene("1-1");
        while (Player.instance == old) Host.Step(1f / 60f);
        Player p = Player.instance;
        // 0.7 is the resting height on flat ground that the other tests also check after landing.
        Assert.Equal(0.7f, p.rb.position.y, 2);
        Assert.True(p.controller.collisions.below);
    }

    [Fact]
    public void HoldingRightAcceleratesToTheSprintSpeedAndWalksUpAndDownTheSlope()
    {
        Player p = Level();
        // After 0.1 s (about 6 frames) the player is still accelerating, faster than 1 but not
        // above defaultSpeed.
        Hold(0.1f, KeyCode.D);
        Assert.InRange(p.velocity.x, 1f, p.defaultSpeed);
        // 0.6 s more reaches sprintSpeed with autoSprint on, and the sprinting flag must be set.
        Hold(0.6f, KeyCode.D);
        Assert.Equal(p.sprintSpeed, p.velocity.x, 2);
        Assert.True(p.sprinting);

        // Two units before the slope, 1 unit up, so 1.2 s of running lands at the slope's top, y
        // 3.7.
        Place(p, Course.Slope - 2f, 1f);
        Hold(1.2f, KeyCode.D);
        Assert.Equal(3.7f, p.rb.position.y, 1);
        Assert.True(p.controller.collisions.below);
        // Another 1.2 s carries the player down the far side, back to ground height and more than
        // 14 units past the slope mark.
        Hold(1.2f, KeyCode.D);
        Assert.Equal(0.7f, p.rb.position.y, 2);
        Assert.True(p.rb.position.x > Course.Slope + 14f);
    }

    [Fact]
    public void WithoutAutoSprintTheSprintKeyOrADoubleTapRaisesTheSpeed()
    {
        Player p = Level();
        // With autoSprint off, holding D alone must stay at defaultSpeed.
        PlayerInput.instance.autoSprint = false;
        Hold(1f, KeyCode.D);
        Assert.Equal(p.defaultSpeed, p.velocity.x, 2);
        Hold(1f, KeyCode.D, KeyCode.LeftControl);
        Assert.Equal(p.sprintSpeed, p.velocity.x, 2);
        // One second with no keys lets the player stop, so the double tap below starts from rest.
        Play.Seconds(1f);

        PlayerInput.instance.doubleTapToSprint = true;
        // A 0.05 s tap, a 0.05 s gap and then a hold make the double tap; each piece is about
        // three frames.
        Hold(0.05f, KeyCode.D);
        Play.Seconds(0.05f);
        Hold(1f, KeyCode.D);
        Assert.Equal(p.sprintSpeed, p.velocity.x, 2);
    }

    [Fact]
    public void SprintingIntoAWallStopsTheRunAndTheSprint()
    {
        Player p = Level();
        // Running left for 2 s ends against the wall 0.4 to the right of its mark, with the sprint
        // dropped and moveSpeed back at default.
        Hold(2f, KeyCode.A);
        Assert.Equal(Course.Wall + 0.4f, p.rb.position.x, 1);
        Assert.True(p.controller.collisions.left);
        Assert.False(p.sprinting);
        Assert.Equal(p.defaultSpeed, p.moveSpeed);
    }

    [Fact]
    public void ATapJumpsLowerThanAHoldAndLandingEndsTheJump()
    {
        Player p = Level();
        float top = 0f;
        // Seconds(0.02f) runs two frames (t = 0 and t ≈ 0.0167), so Space is down for exactly two
        // frames.
        Input.SetKeys(new[] { KeyCode.Space });
        Play.Seconds(0.02f);
        Input.SetKeys(new KeyCode[0]);
        // Sixty single-frame steps, with the peak height recorded after each one; one second is
        // enough to land, which the next asserts check.
        for (int i = 0; i < 60; i++) { Play.Seconds(1f / 60f); top = System.Math.Max(top, p.rb.position.y); }
        Assert.True(p.controller.collisions.below);
        Assert.False(p.jumped);
        Assert.Equal("Land", State(p));

        float held = 0f;
        Input.SetKeys(new[] { KeyCode.Space });
        // Space is held for all sixty frames here, so the peak must come out clearly above the
        // tap's 1.5 to 3 range.
        for (int i = 0; i < 60; i++) { Play.Seconds(1f / 60f); held = System.Math.Max(held, p.rb.position.y); }
        Input.SetKeys(new KeyCode[0]);
        Assert.InRange(top, 1.5f, 3f);
        Assert.InRange(held, 5.5f, 6.5f);
    }

    [Fact]
    public void ALateJumpOffALedgeStillJumpsButWithNoGroundItIsTheDoubleJumpOnce()
    {
        Player p = Level();
        // Put on the one-way platform 3 units past its mark, then walked right until the ground is
        // gone.
        Place(p, Course.OneWay + 3f, 3f);
        Input.SetKeys(new[] { KeyCode.D });
        while (p.controller.collisions.below) Play.Seconds(1f / 60f);
        // A jump pressed 0.05 s after leaving the ledge still counts as the normal jump, not the
        // double jump.
        Play.Seconds(0.05f);
        Input.SetKeys(new[] { KeyCode.D, KeyCode.Space });
        Play.Seconds(0.02f);
        Assert.True(p.jumped);
        Assert.False(p.doubleJumped);
        Assert.Equal("Jump", State(p));

        Place(p, Course.OneWay + 3f, 3f);
        Input.SetKeys(new[] { KeyCode.D });
        while (p.controller.collisions.below) Play.Seconds(1f / 60f);
        // After 0.15 s off the ledge the same press counts as the double jump instead.
        Play.Seconds(0.15f);
        Hold(0.02f, KeyCode.D, KeyCode.Space);
        Assert.True(p.doubleJumped);
        // A third press 0.1 s later must not give a boost; vertical speed keeps falling below what
        // it was just after the double jump.
        float velocity = p.velocity.y;
        Play.Seconds(0.1f);
        Hold(0.02f, KeyCode.D, KeyCode.Space);
        Assert.True(p.velocity.y < velocity);
    }

    [Fact]
    public void JumpingWhileCrawlingOnAOneWayPlatformDropsThroughIt()
    {
        Player p = Level();
        // Starting under the one-way platform, the jump rises through it and lands on top at 2.7.
        Place(p, Course.OneWay - 1f, 1f);
        Hold(0.02f, KeyCode.D, KeyCode.Space);
        Hold(0.6f, KeyCode.D, KeyCode.Space);
        Hold(0.5f);
        Assert.Equal(2.7f, p.rb.position.y, 1);
        Assert.True(p.controller.collisions.below);

        Hold(0.2f, KeyCode.S);
        Assert.True(p.crawling);
        // Space while crawling drops back through to ground height instead of jumping.
        Hold(0.5f, KeyCode.S, KeyCode.Space);
        Assert.Equal(0.7f, p.rb.position.y, 1);
    }

    [Fact]
    public void KickSlidesAndAJumpOutOfTheSlideIsALongJump()
    {
        Player p = Level();
        Hold(0.5f, KeyCode.D);
        // Shift after half a second of running starts a slide that must be faster than
        // sprintSpeed.
        Hold(0.1f, KeyCode.LeftShift);
        Assert.True(p.sliding);
        Assert.Equal("Slide", State(p));
        Assert.True(p.velocity.x > p.sprintSpeed);
        // Jumping out of the slide turns into a long jump that ends within 1.5 s.
        Hold(0.05f, KeyCode.Space);
        Assert.True(p.longJumping);
        Assert.False(p.sliding);
        Assert.Equal("LongJump", State(p));
        Assert.True(p.velocity.x >= p.longJumpSpeed);
        Play.Seconds(1.5f);
        Assert.False(p.longJumping);

        // Holding Shift from a standstill for 1.5 s must leave the player not sliding and with the
        // regular collider size.
        Hold(1.5f, KeyCode.LeftShift);
        Assert.False(p.sliding);
        Assert.Equal(p.colliderSize, p.regularCollision.size);
    }

    [Fact]
    public void DownCrawlsWithTheSmallerColliderAndTheLowCeilingKeepsThePlayerCrawling()
    {
        Player p = Level();
        // Three units before the low ceiling: walking right stops 0.4 short of it until S is held
        // to crawl.
        Place(p, Course.LowCeiling - 3f, 1f);
        Hold(1f, KeyCode.D);
        Assert.Equal(Course.LowCeiling - 0.4f, p.rb.position.x, 1);
        Hold(1f, KeyCode.D, KeyCode.S);
        Assert.True(p.crawling);
        Assert.Equal("Crawl", State(p));
        // The crawl moves at 2.5 and uses the slide collider's size.
        Assert.Equal(2.5f, p.velocity.x, 2);
        Assert.Equal(p.slideCollisionCollider.size, p.regularCollision.size);
        // With S released, the ceiling still above keeps the player crawling; 3 s further on,
        // clear of it, the player stands again.
        Hold(1f, KeyCode.D);
        Assert.True(p.crawling);
        Assert.InRange(p.rb.position.x, Course.LowCeiling + 2f, Course.LowCeiling + 6f);
        Hold(3f, KeyCode.D);
        Assert.False(p.crawling);
        Assert.Equal(p.colliderSize, p.regularCollision.size);
    }

    [Fact]
    public void UpOnALadderClimbsInFourDirectionsAndJumpLeavesIt()
    {
        Player p = Level();
        // Half a unit right of the ladder; W grabs it and climbs to 3.2, A snaps to the ladder's
        // x, and S climbs down to 2.2.
        Place(p, Course.Ladder + 0.5f, 1f);
        Hold(0.5f, KeyCode.W);
        Assert.True(p.climbing);
        Assert.Equal("Climb", State(p));
        Assert.Equal(3.2f, p.rb.position.y, 1);
        Hold(0.1f, KeyCode.A);
        Assert.Equal(Course.Ladder, p.rb.position.x, 1);
        Hold(0.2f, KeyCode.S);
        Assert.Equal(2.2f, p.rb.position.y, 1);
        // Jumping off the ladder must give upward speed.
        Hold(0.05f, KeyCode.Space);
        Assert.False(p.climbing);
        Assert.True(p.velocity.y > 0f);
    }

    [Fact]
    public void TouchingAHookSwingsOnItJumpReleasesHigherAndDownDrops()
    {
        Player p = Level();
        // Jumping just left of the hook catches it; a further jump lets go with 1 to 2 more upward
        // speed than maxJumpVelocity.
        Place(p, Course.Hook - 0.3f, 1f);
        Hold(0.5f, KeyCode.Space);
        Assert.True(p.onHook);
        Assert.Equal("Hook", State(p));
        Vector2 swing = p.rb.position;
        Hold(0.01f, KeyCode.Space);
        Assert.False(p.onHook);
        Assert.InRange(p.velocity.y, p.maxJumpVelocity + 1f, p.maxJumpVelocity + 2f);

        Play.Seconds(1.5f);
        Place(p, Course.Hook - 0.3f, 1f);
        Hold(0.5f, KeyCode.Space);
        // Catching the hook again from the same spot must hold the player at exactly the same
        // swing position.
        Assert.Equal(swing, p.rb.position);
        // Down lets go, and the player falls below the swing position.
        Hold(0.3f, KeyCode.S);
        Assert.False(p.onHook);
        Assert.True(p.rb.position.y < swing.y);
    }

    [Fact]
    public void ASpringLaunchesThePlayerAlongItsUpVectorHigherWhileSlamming()
    {
        Player p = Level();
        Place(p, Course.Spring - 2f, 1f);
        Input.SetKeys(new[] { KeyCode.D });
        while (p.controller.collisions.below) Play.Seconds(1f / 60f);
        Input.SetKeys(new KeyCode[0]);
        Assert.InRange(p.velocity.y, 19f, 20f);
        Assert.True(p.forceBounceVelocity);

        Place(p, Course.Spring - 2f, 1f);
        // Dropped from just above the spring while slamming, the bounce must be stronger, between
        // 26 and 28.
        p.rb.position = new Vector2(Course.Spring, 2f);
        p.slamming = true;
        while (p.velocity.y <= 0f) Play.Seconds(1f / 60f);
        Assert.InRange(p.velocity.y, 26f, 28f);
    }

    [Fact]
    public void AMovingPlatformEasesThroughItsWaypointsAndCarriesThePlayer()
    {
        Player p = Level();
        Transform platform = GameObject.Find("MovingPlatform").transform;
        float start = Course.MovingPlatform + 1.5f;
        // Placed on the platform's deck; the offset from the platform is kept so the test can
        // check that the player rides without sliding.
        Place(p, platform.position.x, 3f);
        Assert.True(p.controller.collisions.below);
        float onDeck = p.rb.position.x - platform.position.x;
        // At most 300 frames (5 s) to reach the far waypoint 10 units on.
        for (int i = 0; i < 300 && platform.position.x < start + 10f; i++) Play.Seconds(1f / 60f);
        Assert.Equal(start + 10f, platform.position.x, 2);
        Assert.Equal(onDeck, p.rb.position.x - platform.position.x, 2);
        // The platform waits half a second at the waypoint, then is back at the start 4 s later
        // with the rider's offset unchanged.
        Play.Seconds(0.5f);
        Assert.Equal(start + 10f, platform.position.x, 2);
        Play.Seconds(4f);
        Assert.Equal(start, platform.position.x, 2);
        Assert.Equal(onDeck, p.rb.position.x - platform.position.x, 2);
    }

    [Fact]
    public void InWaterThePlayerSwimsToTheSurfaceJumpsOutAndLeavingRestoresIt()
    {
        Player p = Level();
        Place(p, Course.Water - 2f, 1f);
        // Walking into the water moves the sprite behind the ground; after 1 s the player floats
        // at the surface with zero vertical speed.
        Hold(0.5f, KeyCode.D);
        Assert.True(p.swimming);
        Assert.Equal("BehindGround", p.sprite.sortingLayerName);
        Play.Seconds(1f);
        Assert.True(p.swimSurfaced);
        Assert.Equal("SwimIdle", State(p));
        Assert.Equal(0f, p.velocity.y);
        Hold(0.3f, KeyCode.D);
        Assert.Equal("SwimForwardEntrance", State(p));

        // A jump from the surface counts as the double jump, and 0.2 s later the player is out of
        // the water with the sorting layer restored and the exit timer running.
        Hold(0.05f, KeyCode.Space);
        Assert.True(p.doubleJumped);
        Assert.True(p.velocity.y > 0f);
        Play.Seconds(0.2f);
        Assert.False(p.swimming);
        Assert.Equal("Player", p.sprite.sortingLayerName);
        Assert.True(p.exitWaterTimer > 0f);
    }

    [Fact]
    public void IronOysterAntiGravityAndMoveToChangeThePlayerAsCalled()
    {
        Player p = Level();
        // Gravity doubles for a limited time; after 9.2 s both the flag and the multiplier are
        // back to normal.
        p.IronOysterTest(2f);
        Assert.True(p.ironOyster);
        Assert.Equal(2f, p.gravityMultiplier);
        Assert.True(p.anim.GetBool("IronOyster"));
        Play.Seconds(9.2f);
        Assert.False(p.ironOyster);
        Assert.Equal(1f, p.gravityMultiplier);

        // With anti-gravity on, half a second lifts the player above 3 and still moving up;
        // turning it off drops the player back to ground height.
        p.EnableAntiGravity();
        Play.Seconds(0.5f);
        Assert.True(p.rb.position.y > 3f);
        Assert.True(p.velocity.y > 0f);
        p.DisableAntiGravity();
        Play.Seconds(2f);
        Assert.Equal(0.7f, p.rb.position.y, 2);

        // MoveTo walks to x = 10 on its own and ends in Idle within 3 s.
        p.MoveTo(10f);
        Play.Seconds(3f);
        Assert.Equal(10f, p.rb.position.x, 2);
        Assert.Equal("Idle", State(p));

        // Heavy and reversed, the player falls upwards up to the terminal velocity.
        p.IronOysterTest(2f);
        // The terminal velocity is reached upwards, so vertical speed is the negated
        // terminalVelocity.
        p.EnableAntiGravity();
        Play.Seconds(0.5f);
        Assert.Equal(-p.terminalVelocity, p.velocity.y, 1);
    }
}
