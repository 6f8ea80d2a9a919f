// The scene builder of "EndCard": the level complete title, then the board whose flippers count up
// the coins, gems, time and score, and the grade stamped from the score.
using EndCard;
using UnityEngine;

public static partial class Scenes
{
    static void EndCardScene()
    {
        Level();
        GameObject camera = Make("Main Camera", null);
        // Camera.main looks for the MainCamera tag. With orthographic size 10 the view is 20 units
        // tall, centred on the origin from z -10.
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -10f);
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographicSize = 10f;

        GameObject root = Make("EndCard", null);
        FlipperComponents components = root.AddComponent<FlipperComponents>();
        // Sprites names its placeholders by index, so the ten number sprites run from Number0 to
        // Number9 and each three-frame set runs from 0 to 2.
        components.numbers = Sprites("Number", 10);
        components.flipperSprites = Sprites("Flipper", 3);
        components.oldNumberMaskSprites = Sprites("OldNumberMask", 3);
        components.newNumberMaskSprites = Sprites("NewNumberMask", 3);
        root.AddComponent<LevelScoreDatabase>();
        EndCardMain main = root.AddComponent<EndCardMain>();
        main.cam = cam;

        // The title that drops in, and the board that the camera visits (coins and gems, time, score).
        Transform title = Make("LevelComplete", root.transform).transform;
        title.position = new Vector3(0f, 2f);
        Transform board = Make("Board", root.transform).transform;
        // The board sits 18 units above the title, outside the first view. Its rows are what
        // cameraMoveTo receives.
        board.position = new Vector3(0f, 20f);
        Transform[] points = new Transform[3];
        string[] rows = { "Collectibles", "Time", "Score" };
        for (int i = 0; i < 3; i++)
        {
            points[i] = Make(rows[i], board).transform;
            // Rows step 6 units down from local y 6. With the board at y 20, they land at world y
            // 26, 20 and 14.
            points[i].localPosition = new Vector3(0f, 6f - 6f * i);
        }
        Set(main, "cameraMoveTo", points);
        // Coins (one digit) and gems (three digits) share the first row. The timer has five digits
        // and the score four.
        Set(main, "coinController", Flippers("Coins", points[0], 1));
        Set(main, "gemController", Flippers("Gems", points[0], 3));
        Set(main, "timerController", Flippers("Timer", points[1], 5));
        Set(main, "scoreController", Flippers("Score", points[2], 4));
        Transform grade = Sprite("Grade", points[2], new Vector3(6f, 0f)).transform;
        Set(main, "grade", grade);
        GameObject dust = Make("GradeDust", board);
        dust.AddComponent<ParticleSystem>();
        // The grade dust starts hidden and is handed over as its transform.
        dust.SetActive(false);
        Set(main, "gradeDust", dust.transform);
        // Seven grade sprites, Grade0 to Grade6.
        Set(main, "gradeSprites", Sprites("Grade", 7));
        Set(main, "doodleSprite", Sprite("Doodle", board, new Vector3(-6f, -6f)));
        Set(main, "doodleSprites", Sprites("Doodle", 3));
        // The icons hang on the board and the background tiles on the root. Each holds the same
        // four hidden characters.
        Set(main, "characterIcons", Characters("CharacterIcons", board));
        Set(main, "backgroundTiles", Characters("BackgroundTiles", root.transform));

        LevelCompleteAnimation animation = root.AddComponent<LevelCompleteAnimation>();
        Set(animation, "levelCompleteContainer", title.gameObject);
        // Within the title, CompleteText sits 2 units below LevelText and Shine 34 units to its
        // left.
        Set(animation, "levelText", Sprite("LevelText", title, Vector3.zero).gameObject);
        Set(animation, "completeText", Sprite("CompleteText", title, new Vector3(0f, -2f)).gameObject);
        Set(animation, "shine", Sprite("Shine", title, new Vector3(-34f, 0f)).gameObject);
        Set(animation, "board", board.gameObject);
    }

    /// <summary>A row of digit flippers, each with its flip animation (hidden until it flips) and masks.</summary>
    static FlipperController Flippers(string name, Transform parent, int digits)
    {
        FlipperController controller = Make(name, parent).AddComponent<FlipperController>();
        // The array keeps the digits in child order, with Digit0 first.
        NumberFlipper[] flippers = new NumberFlipper[digits];
        for (int i = 0; i < digits; i++)
        {
            GameObject digit = Make("Digit" + i, controller.transform);
            // Digits step one unit right from the row's origin, so a five-digit timer spans local
            // x 0 to 4.
            digit.transform.localPosition = new Vector3(i, 0f);
            flippers[i] = digit.AddComponent<NumberFlipper>();
            GameObject flip = Sprite("Flipper", digit.transform, Vector3.zero).gameObject;
            flip.AddComponent<Animator>();
            // Only the flip object is deactivated. The old and new number sprites and both masks
            // start active at the digit's origin.
            flip.SetActive(false);
            Set(flippers[i], "animatedFlipper", flip);
            Set(flippers[i], "oldNumber", Sprite("OldNumber", digit.transform, Vector3.zero));
            Set(flippers[i], "newNumber", Sprite("NewNumber", digit.transform, Vector3.zero));
            Set(flippers[i], "oldNumberMask", Make("OldNumberMask", digit.transform).AddComponent<SpriteMask>());
            Set(flippers[i], "newNumberMask", Make("NewNumberMask", digit.transform).AddComponent<SpriteMask>());
        }
        Set(controller, "flippers", flippers);
        return controller;
    }

    /// <summary>One hidden child per character, in the characters' order.</summary>
    static Transform Characters(string name, Transform parent)
    {
        Transform container = Make(name, parent).transform;
        // Child order follows this list, so index 0 is Cardinal and index 3 is Banana.
        foreach (string character in new[] { "Cardinal", "Azura", "Pistachio", "Banana" })
        {
            Sprite(character, container, Vector3.zero).gameObject.SetActive(false);
        }
        return container;
    }

    static Sprite[] Sprites(string name, int count)
    {
        Sprite[] sprites = new Sprite[count];
        // A count of 0 yields an empty array. Otherwise entry i is the placeholder for the name
        // with i appended.
        for (int i = 0; i < count; i++) sprites[i] = Placeholder(name + i);
        return sprites;
    }
}
