/*
 * Checks the two bramble boppers through scripted play: EnterTrigger starts a level and moves the
 * player into a bopper's trigger so the stalk grows, then each test checks the grown shape, the
 * slide that kills the bopper and what falls or fades afterwards. Place moves a player who is
 * already playing and waits before the next input.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Course = Scenes.Course;

public class BrambleTests
{
    /// <summary>Starts a level, puts the player in a bopper's spawn trigger and lets the stalk grow for a second and a half.</summary>
    static Player EnterTrigger(float bopper)
    {
        Player p = Play.Level(debug: true);
        // The spot is 1.7 units left of whichever bopper position is passed in, at height 0.7, so
        // both boppers' triggers are reached with the same offset.
        p.rb.position = new Vector2(bopper - 1.7f, 0.7f);
        CameraController.instance.ResetCameraToPlayerPosition();
        Play.Seconds(1.5f);
        return p;
    }

    static void Place(Player p, float x)
    {
        p.rb.position = new Vector2(x, 0.7f);
        // Zeroing velocity keeps the moved player from carrying earlier motion into the next held
        // keys.
        p.velocity = Vector2.zero;
        Play.Seconds(0.2f);
    }

    [Fact]
    public void EnteringTheTriggerGrowsTheStalkThatHurtsAndASlideIntoThePoppedRootKillsIt()
    {
        Player p = EnterTrigger(Course.BrambleBopper);
        BrambleBopperNEW bopper = GameObject.Find("BrambleBopperNEW").GetComponent<BrambleBopperNEW>();
        Transform root = bopper.transform.Find("Root"), head = bopper.transform.Find("Head");
        Assert.True(root.gameObject.activeSelf && bopper.canDamage);
        Assert.Equal(Vector3.one, root.localScale);
        // The third argument is the decimal precision, so the head must be 3 units right of the
        // bopper to two decimals.
        Assert.Equal(Course.BrambleBopper + 3f, head.position.x, 2);
        Assert.True(head.position.y > 1f);
        BrambleBopperDamage[] stalks = bopper.GetComponentsInChildren<BrambleBopperDamage>();
        // Heights are taken before the kill so each stalk's drop of more than 2 units can be
        // checked against where it stood.
        float[] heights = stalks.Select(s => s.transform.position.y).ToArray();
        // Right and left shift held together for 0.4 seconds is the slide into the root.
        Play.Hold(0.4f, KeyCode.D, KeyCode.LeftShift);
        Assert.True(bopper.dead);
        Play.Seconds(1f);
        Assert.False(root.gameObject.activeSelf || head.GetComponent<SpriteRenderer>().enabled);
        Assert.Equal(Course.BrambleBopper + 3f, root.position.x, 2);
        for (int i = 0; i < stalks.Length; i++) Assert.True(stalks[i].transform.position.y < heights[i] - 2f);
        Assert.False(p.dead);

        // A fresh level and a spot 5 units past the bopper, so walking left for 0.5 seconds runs
        // back into the grown stalk.
        p = EnterTrigger(Course.BrambleBopper);
        Place(p, Course.BrambleBopper + 5f);
        Play.Hold(0.5f, KeyCode.A);
        Assert.True(p.dead);
    }

    [Fact]
    public void TheOlderBopperGrowsFromItsTriggerLetsAWalkPassItsRootAndDiesToASlide()
    {
        Player p = EnterTrigger(Course.OldBrambleBopper);
        BrambleBopper bopper = GameObject.Find("BrambleBopper").GetComponent<BrambleBopper>();
        Transform root = bopper.transform.Find("Root"), head = bopper.transform.Find("Head");
        Assert.True(bopper.canDamage);
        Assert.Equal(0.5f, root.position.y, 1);
        Assert.Equal(3.5f, head.position.y, 2);
        Assert.True(head.position.x > Course.OldBrambleBopper + 2f);
        Play.Hold(0.5f, KeyCode.D);
        Assert.False(bopper.dead || p.dead);

        // Back to the trigger offset, so the slide starts from the same place as in the newer
        // bopper's test.
        Place(p, Course.OldBrambleBopper - 1.7f);
        Play.Hold(0.4f, KeyCode.D, KeyCode.LeftShift);
        Assert.True(bopper.dead);
        Play.Seconds(1.5f);
        // Unity's overloaded == treats a destroyed object as null, so this passes only if the root
        // was destroyed, not merely hidden.
        Assert.True(root == null);
        Assert.Equal(0f, head.GetComponent<SpriteRenderer>().color.a);
        // Only children named Stalk(Clone) are counted, and there must be exactly five of them.
        Rigidbody2D[] stalks = bopper.GetComponentsInChildren<Rigidbody2D>().Where(s => s.name == "Stalk(Clone)").ToArray();
        Assert.Equal(5, stalks.Length);
        Assert.All(stalks, s => Assert.Equal("StalkFade", s.GetComponent<Animator>().Get<string>("stateName")));
    }
}
