/*
 * Checks the legacy title scene and the credits scene by starting a scene, waiting for the loads
 * Play records and clicking or invoking buttons by path. Both scenes load Preload first and then
 * come back, which StartLegacyTitle waits through before each title test, and the recorded load
 * list is compared as a whole.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CreditsTests
{
    static void Press(KeyCode key) => Play.Press(key);

    static void Click(string path) => Play.Click(path);

    /// <summary>
    /// Each Until has one second to reach its scene: Title loads Preload, which returns to Title.
    /// </summary>
    static TitleScreen StartLegacyTitle()
    {
        Play.Start("Title");
        Play.Until("Preload", 1f);
        Play.Until("Title", 1f);
        return Object.FindObjectOfType<TitleScreen>();
    }

    [Fact]
    public void LegacyTitleFadesItsButtonsInAndLoadsTheClickedLevelByBuildIndex()
    {
        TitleScreen title = StartLegacyTitle();
        // Get reads the title's buttons array; index 2 is the Play text.
        Text play = title.Get<GameObject[]>("buttons")[2].GetComponent<Text>();
        Play.Seconds(1f);
        Assert.False(play.gameObject.activeSelf);
        Assert.True(title.Get<Animator>("titleAnim").GetBool("Appear"));
        Play.Seconds(3f);
        // After four seconds in all the button has faded in fully and moved to y = -40.
        Assert.Equal(1f, play.color.a, 3);
        Assert.Equal(-40f, play.transform.localPosition.y, 3);
        Assert.Contains(Object.FindObjectsOfType<SpriteRenderer>(), s => s.name == "Wind(Clone)");

        Click("Canvas/ButtonFrame/Play");
        // Three level clicks and an exit follow in a row, but only the first level's load and no
        // quit may happen once a transition has started.
        Click("Canvas/LevelSelectFrame/1-2");
        Click("Canvas/LevelSelectFrame/2-1");
        title.ExitGame();
        Play.Until("1-2", 3f);
        Assert.Equal(new[] { "Title", "Preload", "Title", "1-2" }, Play.Loads);
        Assert.False(Application.quitRequested);
    }

    [Fact]
    public void LegacyTitleCreditsOpenAndCloseAndExitQuits()
    {
        TitleScreen title = StartLegacyTitle();
        Play.Seconds(4f);
        Click("Canvas/ButtonFrame/Credits");
        Assert.True(title.Get<GameObject>("creditsFrame").activeSelf);
        Assert.False(title.Get<GameObject>("buttonFrame").activeSelf);
        Click("Canvas/CreditsFrame/Close");
        Assert.False(title.Get<GameObject>("creditsFrame").activeSelf);
        Click("Canvas/ButtonFrame/Exit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void LegacyControlSchemeButtonLoadsItsBuildIndex()
    {
        TitleScreen title = StartLegacyTitle();
        Play.Seconds(0.1f);
        Button wasd = title.Get<GameObject>("controlSchemeFrame").transform.Find("WASD").GetComponent<Button>();
        wasd.onClick.Invoke();
        // A second click, as a quick double click gives, starts no second transition.
        wasd.onClick.Invoke();
        // The WASD button leads to the Credits scene, and the load list shows it loaded only once.
        Play.Until("Credits", 3f);
        Play.Seconds(1f);
        Assert.Equal(new[] { "Title", "Preload", "Title", "Credits" }, Play.Loads);
    }

    [Fact]
    public void CreditsLinksOpenTheirAddressesButtonsGrowUnderThePointerAndExitGoesToTheTitle()
    {
        Play.Start("Credits");
        Play.Until("Preload", 1f);
        Play.Until("Credits", 1f);
        Play.Seconds(0.5f);
        foreach (string link in new[] { "YouTube", "Twitter", "Discord", "Kickstarter" })
        {
            Click("Canvas/" + link);
        }
        // Each of the four link buttons must open a different address, all over https.
        Assert.Equal(4, Application.openedURLs.Distinct().Count());
        Assert.All(Application.openedURLs, url => Assert.StartsWith("https://", url));

        Transform twitter = GameObject.Find("Canvas/Twitter").transform;
        // Pointing at a button scales it to 1.2 within 0.2 seconds, and pointing away returns it
        // to 1.
        EventSystem.PointAt(twitter.gameObject);
        Play.Seconds(0.2f);
        Assert.Equal(1.2f, twitter.localScale.x, 3);
        EventSystem.PointAt(GameObject.Find("Canvas/Exit"));
        Play.Seconds(0.2f);
        Assert.Equal(1f, twitter.localScale.x, 3);
        Assert.Equal(1.2f, GameObject.Find("Canvas/Exit").transform.localScale.x, 3);

        // The mouse press, with the pointer on Exit, must load NewTitle within three seconds.
        Press(KeyCode.Mouse0);
        Play.Until("NewTitle", 3f);
    }
}
