/*
 * Breaks the course's fairy bottles with slides and follows the gems they drop: whether the gems
 * are grounded, when they are collected, and what a checkpoint and a death keep. BreakBothBottles
 * uses the local Place, which zeroes velocity and resets the camera between the two slides. The
 * second test relies on LevelTests.Respawned to get the player after the reload.
 */
using UnityEngine;
using Xunit;
using Course = Scenes.Course;

public class FairyBottleTests
{
    static void Place(Player p, float x, float y = 0.7f, float settle = 0.3f)
    {
        p.rb.position = new Vector2(x, y);
        p.velocity = Vector2.zero;
        CameraController.instance.ResetCameraToPlayerPosition();
        Play.Seconds(settle);
    }

    /// <summary>Breaks the two bottles with two slides: the first from x 517, the second from 520.</summary>
    static void BreakBothBottles(Player p)
    {
        Place(p, Course.Bottles - 3f);
        Play.Hold(0.2f, KeyCode.D, KeyCode.LeftShift);
        Play.Seconds(0.3f);
        Place(p, Course.Bottles);
        Play.Hold(0.3f, KeyCode.D, KeyCode.LeftShift);
    }

    [Fact]
    public void TheGemsOfABottleBrokenWithTheFairyAreNotCollectedInTheAir()
    {
        Player p = Play.Level(debug: true);
        Place(p, Course.Bottles - 3f);
        Play.Hold(0.2f, KeyCode.D, KeyCode.LeftShift);
        // Waits up to 60 steps for the first gem to appear, then 0.3 s more, so the gems are
        // checked mid-air.
        for (int i = 0; i < 60 && Object.FindObjectsOfType<FairyBottleGem>().Length == 0; i++) Play.Seconds(1f / 60f);
        Play.Seconds(0.3f);
        Assert.NotNull(p.fairy);
        FairyBottleGem[] gems = Object.FindObjectsOfType<FairyBottleGem>();
        Assert.Equal(5, gems.Length);
        // None has landed or been collected yet, though the player stands beside them.
        Assert.All(gems, g => Assert.False(g.Get<bool>("grounded")));
        Assert.Empty(CollectibleManager.instance.gemsCollected);
    }

    [Fact]
    public void WithTheFairyTheSecondBottleDropsFiveGemsThatLandAndAreCollectedAndACheckpointKeepsItFromDroppingThemAgain()
    {
        Player p = Play.Level(debug: true);
        BreakBothBottles(p);
        Assert.NotNull(p.fairy);
        FairyBottleGem[] gems = Object.FindObjectsOfType<FairyBottleGem>();
        Assert.Equal(5, gems.Length);
        Play.Seconds(1f);
        // After a second every gem has landed. Walking left from 5 units past the bottles then
        // collects all five.
        Assert.All(gems, g => Assert.True(g.Get<bool>("grounded")));
        Place(p, Course.Bottles + 5f);
        Play.Hold(1f, KeyCode.A);
        Assert.Equal(5, CollectibleManager.instance.gemsCollected.Count);
        // The bottle's name is kept in the temporary list until a checkpoint saves it.
        Assert.Equal(new[] { "FairyBottle1" }, FairyBottleManager.tempFairyBottlesDroppedGems);

        // The checkpoint keeps the bottle's gems and the bottle; after a death it gives the fairy but no gems.
        Place(p, Course.Checkpoint2 - 2f, 1f);
        Play.Hold(0.3f, KeyCode.D);
        Assert.Equal(new[] { "FairyBottle1" }, FairyBottleManager.savedFairyBottlesDroppedGems);
        for (int i = 0; i < 2; i++)
        {
            // The first run into the hazard takes the fairy and the second kills, each after a 2 s
            // settle.
            Place(p, Course.Hazard - 1.5f, 1f, 2f);
            Play.Hold(0.3f, KeyCode.D);
        }
        Assert.True(p.dead);
        p = LevelTests.Respawned();
        BreakBothBottles(p);
        Assert.NotNull(p.fairy);
        // After the respawn the saved bottle gives the fairy but drops no gems, and the level
        // total stays at 5.
        Assert.Empty(Object.FindObjectsOfType<FairyBottleGem>());
        Assert.Equal(5, CollectibleManager.instance.GetTotalGemsCollectedInLevel());
    }
}
