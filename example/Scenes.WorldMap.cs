// The scene builder of "WorldMap": the map book with its worlds, pages and level cards, the hand,
// the page flips and the reveal of a newly unlocked card.
using System.Linq;
using EndCard;
using UnityEngine;
using UnityEngine.UI;
using WorldMap;
using static PlayerProgress;

public static partial class Scenes
{
    /// <summary>
    /// Builds the map scene: the shared level setup and the pause UI first, then a camera and a
    /// world-space canvas carrying the six map components. It adds the book with its page template
    /// and flips, the world and page data, the grade stamps and the reveal objects. As in the title
    /// scene, components get their objects through Set under field-name strings.
    /// </summary>
    static void WorldMap()
    {
        Level();
        PauseAndOptions();

        // The canvas renders through the camera: 320 canvas units high are 20 world units.
        GameObject mainCamera = Make("Main Camera", null);
        mainCamera.tag = "MainCamera";
        mainCamera.transform.position = new Vector3(0f, 0f, -10f);
        Camera cam = mainCamera.AddComponent<Camera>();
        // An orthographic size of 10 is half the view height, so the camera sees 20 world units
        // top to bottom, the height of the 320-unit canvas at a scale of 1/16.
        cam.orthographicSize = 10f;
        PixelateImageEffect pixelate = mainCamera.AddComponent<PixelateImageEffect>();
        // With no CustomTransitions in the scene, FindObjectOfType gives null and the effect gets
        // a new material from the "Pixelate" shader instead; either way the effect starts
        // disabled.
        CustomTransitions transitions = Object.FindObjectOfType<CustomTransitions>();
        pixelate.effectMaterial = transitions != null ? transitions.Get<Material>("pixelateMaterial") : new Material(Shader.Find("Pixelate"));
        pixelate.enabled = false;

        RectTransform canvas = TitleRect("Canvas", null, 0f, 0f);
        // 569 by 320 is close to 16:9; at 1/16 scale the canvas spans about 35.6 by 20 world
        // units.
        canvas.localScale = Vector3.one / 16f;
        canvas.sizeDelta = new Vector2(569f, 320f);
        // The canvas renders through cam, and UIHandler is given the same camera below.
        canvas.gameObject.AddComponent<Canvas>().worldCamera = cam;
        canvas.gameObject.AddComponent<CanvasScaler>().referenceResolution = new Vector2(569f, 320f);
        UIHandler ui = canvas.gameObject.AddComponent<UIHandler>();
        LevelCardManager cards = canvas.gameObject.AddComponent<LevelCardManager>();
        WorldMapNavigator navigator = canvas.gameObject.AddComponent<WorldMapNavigator>();
        PageFlipCardAnimator flip = canvas.gameObject.AddComponent<PageFlipCardAnimator>();
        PageGenerator generator = canvas.gameObject.AddComponent<PageGenerator>();
        DrawObject draw = canvas.gameObject.AddComponent<DrawObject>();
        ui.cam = cam;

        // The book: the worlds' pages, a sample page that is the template, and the page flips.
        RectTransform book = TitleRect("BookMain", canvas, 0f, 0f);
        book.sizeDelta = new Vector2(520f, 300f);
        RectTransform worlds = TitleRect("Worlds", book, 0f, 0f);
        RectTransform page = TitleRect("PageTemplate", book, 0f, 0f);
        page.sizeDelta = book.sizeDelta;
        // The template page carries a GridLayoutGroup that starts disabled, and it holds the
        // single level card template.
        page.gameObject.AddComponent<GridLayoutGroup>().enabled = false;
        GameObject card = LevelCardTemplate(page);
        RectTransform below = TitleRect("TempCardsBelow", book, 0f, 0f);
        RectTransform above = TitleRect("TempCardsAbove", book, 0f, 0f);
        // Both flips sit at the book's origin; the animator gets each Image and a list copied from
        // each clip's frames.
        Image next = PageFlip("PageFlipNext", book);
        Image previous = PageFlip("PageFlipPrevious", book);
        Set(flip, "tempCardLocationBelow", below.transform);
        Set(flip, "tempCardLocationAbove", above.transform);
        Set(flip, "nextPageSprite", next);
        Set(flip, "previousPageSprite", previous);
        Set(flip, "nextPageAnimReferences", next.GetComponent<SpriteClip>().frames.ToList());
        Set(flip, "previousPageAnimReferences", previous.GetComponent<SpriteClip>().frames.ToList());
        Set(navigator, "UIHandler", ui);
        Set(navigator, "pageFlipNext", next.gameObject);
        Set(navigator, "pageFlipPrevious", previous.gameObject);

        Set(generator, "levelCardManager", cards);
        Set(generator, "worldMapNavigator", navigator);
        Set(generator, "levelCardTemplate", card);
        Set(generator, "pageTemplate", page);
        Set(generator, "worldParent", worlds);
        // Two worlds: World1 has page 1A with levels 1-1 to 1-4 and page 1B with 1-D alone, and
        // World2 has page 2A with 2-1 to 2-4.
        generator.worlds = new[]
        {
            World("World1", Page("1A", "1-1", "1-2", "1-3", "1-4"), Page("1B", "1-D")),
            World("World2", Page("2A", "2-1", "2-2", "2-3", "2-4"))
        };

        // The grade stamps the cards copy, one per LevelGrade.
        RectTransform ranks = TitleRect("Ranks", canvas, 0f, 0f);
        // One child per LevelGrade value, named by the value and showing the sprite "Grade" plus
        // that name; the container is hidden afterwards.
        foreach (LevelGrade grade in System.Enum.GetValues<LevelGrade>())
        {
            TitleRect(grade.ToString(), ranks, 0f, 0f).gameObject.AddComponent<Image>().sprite = Placeholder("Grade" + grade);
        }
        ranks.gameObject.SetActive(false);
        cards.rankContainer = ranks;
        Set(cards, "bookMain", book.gameObject);

        // The reveal's mask, the pencil dust it leaves, and Azura's hand.
        RectTransform gui = TitleRect("GUIMain", canvas, 0f, 0f);
        // The mask is built hidden. The pencil dust sits under GUIMain and plays two frames, 0.1 s
        // at the default frame time, before sending "DestroyObject".
        RectTransform mask = TitleRect("Mask", canvas, 0f, 0f);
        mask.gameObject.SetActive(false);
        GameObject dust = TitleRect("PencilDust", gui, 0f, 0f).gameObject;
        dust.SetActive(false);
        SpriteClip dustClip = dust.AddComponent<SpriteClip>();
        dustClip.image = dust.AddComponent<Image>();
        dustClip.frames = new[] { Placeholder("PencilDust1"), Placeholder("PencilDust2") };
        dustClip.endEvent = "DestroyObject";
        dust.AddComponent<DestroyAfterAnimation>();
        // The hand's sprite is on the child "HandContainer"; UIHandler and DrawObject both get the
        // hand rect.
        RectTransform hand = TitleRect("AzuraHand", canvas, 0f, 0f);
        Image handImage = TitleRect("HandContainer", hand, 0f, 0f).gameObject.AddComponent<Image>();
        handImage.sprite = Placeholder("AzuraHand");
        Set(ui, "azuraHand", hand);
        Set(ui, "handSpriteImage", handImage);
        Set(ui, "mapNavigator", navigator);
        Set(draw, "pencilDust", dust);
        Set(draw, "azuraHand", hand);
        Set(draw, "mask", mask);
        Set(draw, "guiMain", gui);
    }

    /// <summary>The level card as the sample page holds it, with the children the card fills.</summary>
    static GameObject LevelCardTemplate(Transform page)
    {
        RectTransform card = TitleRect("LevelCard", page, 0f, 0f);
        // The card is 120 by 64 canvas units.
        card.sizeDelta = new Vector2(120f, 64f);
        card.gameObject.AddComponent<Button>();
        // The name label sits 24 above centre with an outline component. The time and gem labels
        // each sit in their own holder, at x = -30 and x = 30, 20 units below centre.
        TitleLabel("LevelName", card, "", 0f, 24f).gameObject.AddComponent<WorldMapTextOutline>();
        TitleLabel("TimeText", TitleRect("TimeScoreCard", card, -30f, -20f), "", 0f, 0f);
        TitleLabel("ScoreText", TitleRect("GemScoreCard", card, 30f, -20f), "", 0f, 0f);
        RectTransform art = TitleRect("LevelImage", card, 0f, 0f);
        art.gameObject.AddComponent<Image>();
        // The art image starts inactive.
        art.gameObject.SetActive(false);
        Transform badges = TitleRect("Badges", card, 0f, 0f);
        // The completion flag is at (50, 20) within Badges, the coin slot at (50, -20), and the
        // empty Rank rect at (-50, 20).
        Badge("Flag", TitleRect("LevelCompletion", badges, 50f, 20f));
        Transform coins = TitleRect("ChallengeCoinSlot", badges, 50f, -20f);
        // The four coin stamps all sit at the coin slot's origin, and Badge hides each one.
        foreach (string coin in new[] { "CrescentBoth", "Crescent1", "Crescent2", "Coin" })
        {
            Badge(coin, coins);
        }
        TitleRect("Rank", badges, -50f, 20f);
        return card.gameObject;
    }

    /// <summary>A hidden stamp image on a card.</summary>
    static void Badge(string name, Transform parent)
    {
        RectTransform badge = TitleRect(name, parent, 0f, 0f);
        // Each stamp is 16 by 16 and shows the sprite named after the object.
        badge.sizeDelta = new Vector2(16f, 16f);
        badge.gameObject.AddComponent<Image>().sprite = Placeholder(name);
        badge.gameObject.SetActive(false);
    }

    /// <summary>A page flip, hidden: its clip shows five frames and its end event hides it again.</summary>
    static Image PageFlip(string name, Transform book)
    {
        GameObject flip = TitleRect(name, book, 0f, 0f).gameObject;
        flip.SetActive(false);
        SpriteClip clip = flip.AddComponent<SpriteClip>();
        clip.image = flip.AddComponent<Image>();
        // Range(1, 5) yields 1 to 5, so "PageFlipNext" gets frames "PageFlipNext1" to
        // "PageFlipNext5"; at the default 0.05 s per frame the flip lasts 0.25 s.
        clip.frames = Enumerable.Range(1, 5).Select(i => Placeholder(name + i)).ToArray();
        clip.endEvent = "DeactiveObject";
        flip.AddComponent<DestroyAfterAnimation>();
        // The caller reaches the SpriteClip from this Image with GetComponent.
        return clip.image;
    }

    static WorldMapWorld World(string name, params WorldMapPage[] pages)
    {
        // params lets the pages be listed inline; their order is kept as given.
        return new WorldMapWorld { worldName = name, pages = pages };
    }

    static WorldMapPage Page(string name, params string[] levels)
    {
        // Each level name becomes a LevelCard whose art is "Art" plus the name, so "1-1" gives
        // "Art1-1"; the cards keep the order the names were given in.
        return new WorldMapPage { pageName = name, levelCards = levels.Select(l => new LevelCard { levelName = l, levelArt = Placeholder("Art" + l) }).ToArray() };
    }
}

/// <summary>
/// Stand-in for an Animator playing a sprite clip (Unity plays clips from the scene's assets): from
/// OnEnable it shows each frame on the image for frameTime seconds, then sends the clip's end event.
/// </summary>
public class SpriteClip : MonoBehaviour
{
    public Image image;
    public Sprite[] frames;
    /// <summary>
    /// Seconds each frame stays on screen.
    /// </summary>
    public float frameTime = 0.05f;
    /// <summary>
    /// Name of the method that SendMessage calls on this object's components once the frames run
    /// out.
    /// </summary>
    public string endEvent;

    /// <summary>
    /// Seconds elapsed since the last OnEnable.
    /// </summary>
    float time;

    void OnEnable()
    {
        // Re-enabling restarts the clip: time is reset and the first frame is shown at once, so
        // frames must hold at least one sprite.
        time = 0f;
        image.sprite = frames[0];
    }

    void Update()
    {
        time += Time.deltaTime;
        // Counts whole frames elapsed: at 0.05 s per frame, a time of 0.12 gives frame 2.
        int frame = (int)(time / frameTime);
        if (frame < frames.Length)
        {
            image.sprite = frames[frame];
        }
        else
        {
            // Reached once time hits frames.Length * frameTime; with 5 frames at 0.05 s that is
            // 0.25 s.
            SendMessage(endEvent);
        }
    }
}
