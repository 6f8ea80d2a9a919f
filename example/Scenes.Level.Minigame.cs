// The minigame's stations of the level course (x 523 to 540): a door back, the reset trigger, the
// button, MinigameMain with its Minigame_KillEnemies child, timer UI and two Leaflies to kill, the
// reward coin and the door the win opens.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    public static partial class Course
    {
        public const float MinigameDoorBack = 523.5f, MinigameReset = 524.5f, MinigameButton = 526.5f,
            MinigameLeafly1 = 529f, MinigameLeafly2 = 531f, MinigameCoin = 536.5f, MinigameDoor = 539f;
    }

    static void Minigame()
    {
        GameObject root = Make("MinigameMain", null);
        root.transform.position = new Vector3(Course.MinigameButton + 2f, 3f);
        MinigameMain main = root.AddComponent<MinigameMain>();
        Minigame_KillEnemies kill = root.AddComponent<Minigame_KillEnemies>();
        main.coinName = "ChallengeCoin";
        Set(main, "childMinigame", kill);

        // The timer UI: a frame with the seconds and the clock's icon, and a frame with the kill counter.
        Transform canvas = Make("Canvas", root.transform).AddComponent<Canvas>().transform;
        RectTransform timer = TitleRect("TimerFrame", canvas, 0f, 200f);
        Set(main, "timerFrame", timer.gameObject);
        Set(main, "timerText", Make("TimerText", timer).AddComponent<Text>());
        Set(main, "timerIcon", Make("TimerIcon", timer).AddComponent<Image>());
        RectTransform icons = TitleRect("IconFrame", timer, 60f, 0f);
        Make("Counter", icons).AddComponent<Text>();
        Set(main, "iconFrame", icons.gameObject);
        Set(main, "objectiveIcon", Make("ObjectiveIcon", icons).AddComponent<Image>());
        Sprite[] clock = new Sprite[5];
        for (int i = 0; i < clock.Length; i++) clock[i] = Placeholder("Timer" + i);
        Set(main, "timerSprites", clock);
        Set(main, "spriteIcon", Placeholder("LeaflyIcon"));

        // Two Leaflies asleep under the minigame (their copies go beside them, into the level's scene
        // whichever scene is active), the kill arrow shown over each, and their deaths counted by the minigame.
        GameObject arrow = Make("Arrow", root.transform);
        arrow.AddComponent<SpriteRenderer>();
        Set(kill, "arrow", arrow);
        var enemies = new System.Collections.Generic.List<GameObject>();
        Transform leaflies = Make("Enemies", root.transform).transform;
        foreach (float x in new[] { Course.MinigameLeafly1, Course.MinigameLeafly2 })
        {
            LeaflyAINew leafly = Leafly("MinigameLeafly", new Vector2(x, 0.5f), 0f);
            leafly.transform.SetParent(leaflies);
            leafly.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
            UnityEvent death = new UnityEvent();
            death.AddPersistentListener(() => main.AddToCounter());
            Set(leafly, "OnLeaflyDeath", death);
            enemies.Add(leafly.gameObject);
        }
        Set(kill, "enemiesToKill", enemies);

        // The reward coin, and the door the win opens, whose entry resets a running minigame.
        Transform collectibles = System.Array.Find(Object.FindObjectsOfType<CollectibleManager>(), c => c != CollectibleManager.instance).transform;
        Transform coins = collectibles.Find("ChallengeCoins");
        CoinStation(coins, "ChallengeCoin", ChallengeCoinType.Coin, Course.MinigameCoin);
        collectibles.GetComponent<CollectibleManager>().coin = coins.GetChild(coins.childCount - 1).gameObject;
        Door door = DoorStation("MinigameDoor", Course.MinigameDoor);
        Door back = DoorStation("MinigameDoorBack", Course.MinigameDoorBack);
        door.connectedDoor = back.gameObject;
        back.connectedDoor = door.gameObject;
        Set(door, "minigameToReset", main);
        GameObject open = Make("OpenDoor", door.transform);
        open.AddComponent<SpriteRenderer>().sprite = Placeholder("OpenDoor");
        open.SetActive(false);
        Set(main, "door", open);

        GameObject reset = Make("MinigameResetTrigger", null);
        reset.transform.position = new Vector3(Course.MinigameReset, 1f);
        reset.AddComponent<BoxCollider2D>().size = new Vector2(1f, 4f);
        reset.GetComponent<BoxCollider2D>().isTrigger = true;
        Set(reset.AddComponent<Minigame_KillEnemies_ResetTrigger>(), "minigame", kill);

        // The button: landing on it starts the minigame.
        Set(MinigameButtonStation("MinigameButton", Course.MinigameButton), "minigame", main);
    }

    /// <summary>A minigame button on the ground, that a landing presses; pressed, its collision is the lower one.</summary>
    static MinigameButton MinigameButtonStation(string name, float x)
    {
        GameObject button = Make(name, null);
        button.transform.position = new Vector3(x, 0.25f);
        BoxCollider2D box = button.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1.5f, 0.5f);
        box.isTrigger = true;
        button.AddComponent<Animator>();
        Make("Press", button.transform).AddComponent<ParticleSystem>();
        GameObject pressed = Make("PressedCollision", button.transform);
        pressed.SetActive(false);
        MinigameButton pad = button.AddComponent<MinigameButton>();
        Set(pad, "disabledCollision", pressed);
        return pad;
    }
}
