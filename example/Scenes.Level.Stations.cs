// The level's own stations on the course (x 160 to 300, and the goal balloon near its end):
// gems, the challenge coins, checkpoints and a hazard, doors, chunk triggers, an NPC, camera
// triggers and the goal balloon.
using UnityEngine;

public static partial class Scenes
{
    public static partial class Course
    {
        public const float Gems = 165f, Coins = 175f, Checkpoint1 = 190f, Hazard = 200f, Checkpoint2 = 210f, Goal = 620f;
    }

    static partial void LevelStations()
    {
        // The scene's own manager, not the one a level loaded before keeps.
        Transform collectibles = System.Array.Find(Object.FindObjectsOfType<CollectibleManager>(), c => c != CollectibleManager.instance).transform;
        for (int i = 0; i < 3; i++) GemStation(collectibles.Find("Gems"), Course.Gems + i, 0.5f);

        string[] coins = { "ChallengeCrescent1", "ChallengeCrescent2", "ChallengeCoin" };
        for (int i = 0; i < coins.Length; i++) CoinStation(collectibles.Find("ChallengeCoins"), coins[i], (ChallengeCoinType)i, Course.Coins + 3f * i);

        CheckpointStation("Checkpoint1", Course.Checkpoint1, 1);
        Set(CheckpointStation("Checkpoint2", Course.Checkpoint2, -1), "musicToSet", "1-Cave");

        GameObject hazard = Make("Hazard", null);
        hazard.transform.position = new Vector3(Course.Hazard, 0.25f);
        hazard.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.5f);
        hazard.GetComponent<BoxCollider2D>().isTrigger = true;
        hazard.AddComponent<DamageTrigger>();

        GoalStation();
    }

    /// <summary>The goal balloon with the parts its code finds by name; its beam is copied six times.</summary>
    static void GoalStation()
    {
        GameObject balloon = Make("GoalBalloon", null);
        balloon.transform.position = new Vector3(Course.Goal, 2f);
        balloon.AddComponent<BoxCollider2D>().size = new Vector2(2f, 4f);
        balloon.GetComponent<BoxCollider2D>().isTrigger = true;
        Sprite("Sprite", balloon.transform, Vector3.zero).material = new Material(Shader.Find("GoalBalloon"));
        Make("ConfettiParticle", balloon.transform).AddComponent<ParticleSystem>();
        Sprite("Ray", Make("Beam", balloon.transform).transform, Vector3.zero);
        Transform bursts = Make("BurstParticles", balloon.transform).transform;
        for (int i = 0; i < 2; i++) Make("Burst" + i, bursts).AddComponent<ParticleSystem>();
        Make("Flash", balloon.transform).SetActive(false);
        balloon.AddComponent<GoalBalloon>();
    }

    /// <summary>A gem as its prefab holds it: a container with the gem and its collect effect.</summary>
    static void GemStation(Transform gems, float x, float y)
    {
        GameObject container = Make("Gem", gems);
        container.transform.position = new Vector3(x, y);
        GameObject gem = Make("Gem", container.transform);
        gem.AddComponent<SpriteRenderer>().sprite = Placeholder("Gem");
        gem.AddComponent<BoxCollider2D>().isTrigger = true;
        gem.AddComponent<Gem>();
        GameObject collect = Make("Collect", container.transform);
        collect.AddComponent<Animator>();
        collect.SetActive(false);
    }

    static void CoinStation(Transform coins, string name, ChallengeCoinType type, float x)
    {
        GameObject coin = Make(name, coins);
        coin.transform.position = new Vector3(x, 1f);
        coin.AddComponent<SpriteRenderer>().sprite = Placeholder(name);
        coin.AddComponent<BoxCollider2D>().isTrigger = true;
        coin.AddComponent<Animator>();
        Make("Light", coin.transform).AddComponent<LightingSpriteRenderer2D>();
        ChallengeCoin challenge = coin.AddComponent<ChallengeCoin>();
        challenge.coinType = type;
        Parts(challenge, coin.transform);
    }

    /// <summary>A checkpoint's campfire; dir is the way the player faces when it respawns there.</summary>
    static Checkpoint CheckpointStation(string name, float x, int dir)
    {
        GameObject root = Make(name, null);
        root.transform.position = new Vector3(x, 1f);
        Checkpoint checkpoint = root.AddComponent<Checkpoint>();
        Animator campfire = Make("Campfire", root.transform).AddComponent<Animator>();
        campfire.gameObject.AddComponent<LightingSpriteRenderer2D>();
        Set(checkpoint, "campfire", campfire);
        Set(checkpoint, "dir", dir);
        BoxCollider2D body = root.AddComponent<BoxCollider2D>();
        body.size = new Vector2(1f, 2f);
        body.isTrigger = true;
        Set(checkpoint, "raycastCollider", body);
        Set(checkpoint, "trigger", body);
        Parts(checkpoint, root.transform);
        root.transform.Find("smoke").gameObject.SetActive(false);
        return checkpoint;
    }
}
