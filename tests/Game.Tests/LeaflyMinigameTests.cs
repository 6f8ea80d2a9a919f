/*
 * Loads level 2-1 and checks the Leafly minigame's starting state through its private lists, read
 * with Get. It then presses the minigame's button and stomps one of its Leaflies by setting the
 * player's position directly. The asserts expect nothing to start: the timer frame stays hidden
 * and the counter stays empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Course = Scenes.Course;

public class LeaflyMinigameTests
{
    [Fact]
    public void TheLeaflyMinigameSetsUpItsLeafliesAndHidesItsCoinButNothingStartsItSoTheButtonOnlyPressesAndAKillCountsNothing()
    {
        Player p = Play.Level("2-1", debug: true);
        LeaflyMinigame minigame = GameObject.Find("LeaflyMinigameButton/LeaflyMinigame").GetComponent<LeaflyMinigame>();
        Transform canvas = minigame.transform.Find("Canvas");
        List<GameObject> leaflies = minigame.Get<List<GameObject>>("leafliesToKill");
        Assert.False(canvas.Find("TimerFrame").gameObject.activeSelf || canvas.Find("arrow").gameObject.activeSelf);
        Assert.All(leaflies, l => Assert.False(l.transform.Find("KillArrow").gameObject.activeSelf));
        Assert.All(minigame.Get<List<GameObject>>("leaflyClones"), c => Assert.False(c.activeSelf));
        Assert.Equal("ChallengeCrescent2", CollectibleManager.instance.crescent2.name);
        // The crescent stays fully transparent until it is won.
        Assert.Equal(0f, CollectibleManager.instance.crescent2.GetComponent<SpriteRenderer>().color.a);

        // Sets the position directly, with no velocity reset and no camera reset.
        p.rb.position = new Vector2(Course.LeaflyMinigameButton, 2f);
        Play.Seconds(0.6f);
        Assert.True(GameObject.Find("LeaflyMinigameButton/PressedCollision").activeSelf);
        p.rb.position = new Vector2(Course.LeaflyMinigameLeafly1, 3f);
        Play.Seconds(0.5f);
        // The stomped Leafly dies and its KillArrow is gone, yet no count appears.
        Assert.True(leaflies[0].GetComponent<LeaflyAINew>().dead);
        Assert.Null(leaflies[0].transform.Find("KillArrow"));
        Assert.False(canvas.Find("TimerFrame").gameObject.activeSelf);
        Assert.Equal("", canvas.Find("counter").GetComponent<Text>().text);
    }
}
