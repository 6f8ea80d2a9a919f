// The Leafly minigame of Pistachio's town, in scene 2-1 only (x 604 to 618): a button with
// LeaflyMinigame under it, its timer UI, two Leaflies to kill, and the door its win opens. Its
// reward coin is the level's ChallengeCrescent2, which it hides.
using UnityEngine;
using UnityEngine.Events;

public static partial class Scenes
{
    public static partial class Course
    {
        public const float LeaflyMinigameButton = 606f, LeaflyMinigameLeafly1 = 610f, LeaflyMinigameLeafly2 = 613f,
            LeaflyMinigameDoor = 616f;
    }

    static partial void SceneStations(string scene)
    {
        if (scene == "2-1") LeaflyMinigameStation();
    }

    static void LeaflyMinigameStation()
    {
        Transform collectibles = System.Array.Find(Object.FindObjectsOfType<CollectibleManager>(), c => c != CollectibleManager.instance).transform;
        collectibles.GetComponent<CollectibleManager>().crescent2 = collectibles.Find("ChallengeCoins/ChallengeCrescent2").gameObject;

        // The button starts no MinigameMain; LeaflyMinigame under it finds it.
        MinigameButton button = MinigameButtonStation("LeaflyMinigameButton", Course.LeaflyMinigameButton);
        GameObject root = Make("LeaflyMinigame", button.transform);
        LeaflyMinigame minigame = root.AddComponent<LeaflyMinigame>();

        // The timer UI: the frame with the seconds and the clock's icon, and the frame with the Leaflies' count.
        Transform canvas = Make("Canvas", root.transform).AddComponent<Canvas>().transform;
        Set(minigame, "timerFrame", TitleRect("TimerFrame", canvas, 0f, 200f).gameObject);
        RectTransform leaflies = TitleRect("LeaflyFrame", canvas, 60f, 200f);
        TitleLabel("Text", leaflies, "", 0f, 0f);
        Set(minigame, "leaflyFrame", leaflies.gameObject);

        // The door the win opens, on its Door.
        GameObject returnDoor = Make("LeaflyMinigameDoor", null);
        returnDoor.transform.position = new Vector3(Course.LeaflyMinigameDoor, 1f);
        returnDoor.AddComponent<CircleCollider2D>().isTrigger = true;
        returnDoor.AddComponent<Door>();
        GameObject open = Make("OpenDoor", returnDoor.transform);
        open.SetActive(false);
        Set(minigame, "door", open);

        // Two Leaflies asleep, whose deaths add to the counter.
        var toKill = new System.Collections.Generic.List<GameObject>();
        foreach (float x in new[] { Course.LeaflyMinigameLeafly1, Course.LeaflyMinigameLeafly2 })
        {
            LeaflyAINew leafly = Leafly("MinigameLeafly", new Vector2(x, 0.5f), 0f);
            UnityEvent death = new UnityEvent();
            death.AddPersistentListener(() => minigame.AddToCounter());
            Set(leafly, "OnLeaflyDeath", death);
            toKill.Add(leafly.gameObject);
        }
        Set(minigame, "leafliesToKill", toKill);

        // The timer's text and icon, the clock's sprites, the counter, the good job text and the arrow.
        Parts(minigame, canvas, 5);
    }
}
