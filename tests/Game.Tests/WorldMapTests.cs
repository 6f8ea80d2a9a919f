/*
 * World-map tests: each one writes save file 1, loads it as the title's slot does and starts at
 * "WorldMap". They then check the level book's cards, turning pages, the reveal after a level's
 * first clear, and loading a level from a card. StartWithSave resets the map's reveal and
 * transition statics before the scene loads, because a previous test may have left them set.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WorldMap;
using Xunit;

public class WorldMapTests
{
    /// <summary>
    /// Path prefix of the first page of world 1, where the cards for 1-1 and 1-2 sit.
    /// </summary>
    const string Page1 = "Canvas/BookMain/Worlds/World1/1A/";

    [Fact]
    public void TheBookShowsTheSavedLevelAndTheNextTurnsPagesAndAClickedCardLoadsItsLevel()
    {
        StartWithSave("1-1");
        // 83.25 s is shown as "1:23.25", and the one saved crescent fills only the first coin
        // slot.
        Assert.Equal("1:23.25", Text(Page1 + "1-1/TimeScoreCard/TimeText"));
        Assert.Equal("x 42", Text(Page1 + "1-1/GemScoreCard/ScoreText"));
        Assert.NotNull(GameObject.Find(Page1 + "1-1/Badges/LevelCompletion/Flag"));
        Assert.NotNull(GameObject.Find(Page1 + "1-1/Badges/ChallengeCoinSlot/Crescent1"));
        Assert.Null(GameObject.Find(Page1 + "1-1/Badges/ChallengeCoinSlot/Crescent2"));
        Assert.NotNull(GameObject.Find(Page1 + "1-1/Badges/Rank/B(Clone)"));
        // 1-2 has its card but no time yet, and 1-3 has no card.
        Assert.Equal("", Text(Page1 + "1-2/TimeScoreCard/TimeText"));
        Assert.Null(GameObject.Find(Page1 + "1-3"));

        // D starts a page flip, so 1A is gone while the flip is shown; JoystickButton4 flips back.
        Press(KeyCode.D);
        Assert.NotNull(GameObject.Find("Canvas/BookMain/PageFlipNext"));
        Assert.Null(GameObject.Find("Canvas/BookMain/Worlds/World1/1A"));
        Play.Seconds(0.5f);
        Assert.NotNull(GameObject.Find("Canvas/BookMain/Worlds/World1/1B"));
        Press(KeyCode.JoystickButton4);
        Play.Seconds(0.5f);
        Assert.NotNull(GameObject.Find("Canvas/BookMain/Worlds/World1/1A"));

        Transform card = GameObject.Find(Page1 + "1-2").transform;
        // The card is moved and the pointer is put on it, so after 0.1 s the hand must be on the
        // card.
        card.position = new Vector3(4f, 2f, 0f);
        Input.mousePosition = Camera.main.WorldToScreenPoint(card.position);
        Play.Seconds(0.1f);
        Assert.True((card.position - GameObject.Find("Canvas/AzuraHand").transform.position).magnitude < 0.01f);
        Click(Page1 + "1-2");
        Assert.True(AudioManager.instance.soundEffects.UI.Single(s => s.name == "EnterLevel").source.isPlaying);
        Play.Until("1-2", 3f);
    }

    [Fact]
    public void ACardClickedWhileALevelLoadsIsIgnored()
    {
        StartWithSave("1-1");
        // Clicking 1-1 while 1-2 is loading must add no load: only the boot loads and 1-2 are
        // recorded.
        Click(Page1 + "1-2");
        Click(Page1 + "1-1");
        Play.Until("1-2", 3f);
        Play.Seconds(1f);
        Assert.Equal(new[] { "WorldMap", "Preload", "WorldMap", "1-2" }, Play.Loads);
    }

    [Fact]
    public void AfterAFirstClearTheMapStampsTheFlagShowsTheGradeDrawsTheNextCardAndPlaysMapMusic()
    {
        StartWithSave("1-1", firstClear: true);
        Image flag = GameObject.Find(Page1 + "1-1/Badges/LevelCompletion/Flag").GetComponent<Image>();
        Image grade = GameObject.Find(Page1 + "1-1/Badges/Rank/B(Clone)").GetComponent<Image>();
        // On a first clear, the next card is not on the page at first; it is drawn under Mask and
        // then moved onto the page once the flag and grade have turned white.
        Assert.Null(GameObject.Find(Page1 + "1-2"));
        Play.Seconds(3f);
        Assert.Equal(Color.white, flag.color);
        Assert.Equal(Color.white, grade.color);
        Assert.NotNull(GameObject.Find("Canvas/Mask/1-2(Clone)"));
        Play.Seconds(2f);
        Assert.NotNull(GameObject.Find(Page1 + "1-2"));
        Assert.Null(GameObject.Find("Canvas/Mask"));
        Assert.Equal("Map", AudioManager.instance.music.Single(m => m.loopMusicSource.isPlaying).name);
        Play.Seconds(1f);
        Assert.True(Object.FindObjectOfType<UIHandler>().inputEnabled);
        // Once the reveal is done, input comes back and the draw-last-card flag is cleared.
        Assert.False(PageGenerator.drawLastCard);
    }

    [Fact]
    public void AfterTheFirstClearOf12TheRevealGoesToTheCredits()
    {
        // The first clear of 1-2 reveals 1-3 and then goes to Credits within 2 s.
        StartWithSave("1-2", firstClear: true);
        Play.Seconds(5f);
        Assert.NotNull(GameObject.Find(Page1 + "1-3"));
        Play.Until("Credits", 2f);
    }

    /// <summary>
    /// Starts at the map with save file 1 holding the given levels done, loaded as the title's slot
    /// does; on a first clear the last level was just beaten, as the goal balloon and end card leave it.
    /// </summary>
    static void StartWithSave(string level, bool firstClear = false)
    {
        Play.Start("WorldMap");
        var values = new PlayerValues();
        // Saves each level up to the given one by ordinal compare: "1-1" saves only 1-1, while
        // "1-2" saves 1-1 and 1-2.
        foreach (string done in new[] { "1-1", "1-2" }.TakeWhile(l => string.CompareOrdinal(l, level) <= 0))
        {
            var stats = new PlayerLevelStats(done, 42, 83.25f, 1500);
            stats.challengeCoins.Add("ChallengeCrescent1");
            values.playerLevelStats.Add(stats);
        }
        Directory.CreateDirectory(Play.DataFolder);
        File.WriteAllText(Path.Combine(Play.DataFolder, "DEMO3DATA1.txt"), JsonUtility.ToJson(values, true));
        // The file is loaded before the scene reaches WorldMap, so the book is built from this
        // save.
        PlayerData.LoadSaveFile(1);
        // A new game: no reveal or transition left from an earlier test's game.
        PageGenerator.LevelDataReset();
        Transitions.TransitionPlaying = false;
        if (firstClear)
        {
            // Marks the given level as just completed, as the end of a level does, so the map
            // plays its reveal.
            PageGenerator.LevelCompleted(level);
            GoalBalloon.lastLevelCompleted = level;
        }
        Play.Until("Preload", 1f);
        Play.Until("WorldMap", 1f);
        // One tenth of a second after WorldMap becomes active, the book's cards exist to be found.
        Play.Seconds(0.1f);
    }

    static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<Text>().text;
    }

    static void Press(KeyCode key) => Play.Press(key);

    static void Click(string path) => Play.Click(path);
}
