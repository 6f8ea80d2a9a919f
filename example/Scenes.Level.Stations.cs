// The level's own stations on the course (x 160 to 300, and the goal balloon near its end):
// gems, the challenge coins, checkpoints and a hazard, doors, chunk triggers, an NPC, camera
// triggers and the goal balloon.
using UnityEngine;

public static partial class Scenes
{
    public static partial class Course
    {
        public const float Gems = 165f, Coins = 175f, Checkpoint1 = 190f, Hazard = 200f, Checkpoint2 = 210f,
            DoorIn = 220f, DoorOut = 240f, ChunkTrigger = 250f, Npc = 262f,
            CameraZoom = 270f, CameraBoundsTrigger = 280f, AreaTransition = 286f, TouchDoorA = 290f, Sections = 294f, TouchDoorB = 298f,
            Goal = 620f;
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

        DoorStations();
        NpcStation();
        CameraStations();
        GoalStation();
    }

    /// <summary>
    /// A pair of doors (the up key at the first leads out of the second and into its chunk), the
    /// level's tile chunks, and a section that a ChunkTrigger shows while the player is inside it.
    /// </summary>
    static void DoorStations()
    {
        Door doorIn = DoorStation("DoorIn", Course.DoorIn);
        Door doorOut = DoorStation("DoorOut", Course.DoorOut);
        doorIn.connectedDoor = doorOut.gameObject;
        doorOut.connectedDoor = doorIn.gameObject;
        doorOut.chunkName = "Chunk2";

        LevelTileChunkManager chunks = Make("LevelTileChunks", null).AddComponent<LevelTileChunkManager>();
        chunks.chunks = new[] { Make("Chunk1", chunks.transform), Make("Chunk2", chunks.transform) };
        chunks.currentChunk = chunks.chunks[0];

        // A passage to another area: the player jumps up from below onto a ledge at x 296, into chunk 1, in section 2.
        GameObject passage = Make("AreaTransition", null);
        passage.transform.position = new Vector3(Course.AreaTransition, 1f);
        passage.AddComponent<BoxCollider2D>().isTrigger = true;
        Level2Transitions area = passage.AddComponent<Level2Transitions>();
        Set(area, "sectionNum", 2);
        Set(area, "moveTo", new Vector2(Course.AreaTransition + 10f, 15.7f));
        BoxCollider2D ledge = Solid("AreaLedge", new Vector2(Course.AreaTransition + 6f, 13.2f), new Vector2(Course.AreaTransition + 14f, 13.5f));
        ledge.tag = "One-sided";
        ledge.gameObject.layer = LayerMask.NameToLayer("Platforms");
        Set(area, "loadSection", "Chunk1");

        // Two doors that open on touch, leading to each other; each lets the player out on its own side.
        Door touchA = DoorStation("TouchDoorA", Course.TouchDoorA);
        Door touchB = DoorStation("TouchDoorB", Course.TouchDoorB);
        touchA.connectedDoor = touchB.gameObject;
        touchB.connectedDoor = touchA.gameObject;
        touchA.exitDirection = -1;
        touchA.GetComponent<Interact>().activateOnTriggerEnter = true;
        touchB.GetComponent<Interact>().activateOnTriggerEnter = true;

        // The level's enemies in three sections: a load keeps only the section the player last reached.
        GameObject sections = Make("Sections", null);
        sections.transform.position = new Vector3(Course.Sections, 1f);
        GameObject enemies = Make("Enemies", sections.transform);
        for (int s = 1; s < 4; s++) Make("Section" + s, enemies.transform);
        Set(sections.AddComponent<SectionUnload>(), "enemies", enemies);

        GameObject trigger = Make("ChunkTrigger", null);
        trigger.transform.position = new Vector3(Course.ChunkTrigger + 5f, 5f);
        BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
        box.size = new Vector2(10f, 10f);
        box.isTrigger = true;
        Set(trigger.AddComponent<ChunkTrigger>(), "chunk", Make("ChunkSection", trigger.transform));
    }

    /// <summary>An NPC whose first dialogue ends with two replies: the first jumps to its second dialogue.</summary>
    static void NpcStation()
    {
        GameObject npc = Sprite("NPC", null, new Vector3(Course.Npc, 1f)).gameObject;
        npc.AddComponent<CircleCollider2D>().radius = 1.5f;
        npc.GetComponent<CircleCollider2D>().isTrigger = true;
        DialogueData data = npc.AddComponent<DialogueData>();
        data.bubbleArrow = true;
        data.dialogueTree = new[]
        {
            new DialogueData.dialogueData { dialogue = new[] { "Hello, traveller.", "Shall I tell you about the goal?" } },
            new DialogueData.dialogueData { dialogue = new[] { "Pop the balloon at the end!" } },
        };
        data.responseTree = new[] { new DialogueData.responseData { responses = new[] { "Yes [1]", "No" } } };
        npc.AddComponent<Interact>();
    }

    static Door DoorStation(string name, float x)
    {
        GameObject root = Make(name, null);
        root.transform.position = new Vector3(x, 1f);
        root.AddComponent<CircleCollider2D>().radius = 1f;
        root.GetComponent<CircleCollider2D>().isTrigger = true;
        Door door = root.AddComponent<Door>();
        Animator animator = Make("DoorSprite", root.transform).AddComponent<Animator>();
        Set(door, "doorOnEnter", animator);
        Set(door, "doorOnExit", animator);
        root.AddComponent<Interact>();
        return door;
    }

    /// <summary>
    /// The camera's bounds (blocks on the CameraBounds layer around the course, hidden as a tilemap)
    /// and the triggers that change its zoom and bounds.
    /// </summary>
    static void CameraStations()
    {
        GameObject bounds = Make("CameraBounds", null);
        bounds.AddComponent<CreativeSpore.SuperTilemapEditor.STETilemap>();
        bounds.AddComponent<HideCameraBounds>();
        int layer = LayerMask.NameToLayer("CameraBounds");
        foreach (BoxCollider2D side in new[] { Solid("Left", new Vector2(Course.Wall - 10f, -20f), new Vector2(Course.Wall, 60f)),
            Solid("Right", new Vector2(Course.End, -20f), new Vector2(Course.End + 10f, 60f)),
            Solid("Bottom", new Vector2(Course.Wall, -20f), new Vector2(Course.End, -3f)),
            Solid("Top", new Vector2(Course.Wall, 50f), new Vector2(Course.End, 60f)) })
        {
            side.transform.SetParent(bounds.transform, true);
            side.gameObject.layer = layer;
            side.tag = "Untagged";
        }

        GameObject zoom = Make("CameraZoom", null);
        zoom.transform.position = new Vector3(Course.CameraZoom, 5f);
        zoom.AddComponent<BoxCollider2D>().size = new Vector2(1f, 10f);
        zoom.GetComponent<BoxCollider2D>().isTrigger = true;
        UpdateCameraZoom zoomTrigger = zoom.AddComponent<UpdateCameraZoom>();
        Set(zoomTrigger, "zoomRight", 1.75f);
        Set(zoomTrigger, "zoomLeft", 1.25f);

        GameObject section = Make("CameraSection", null);
        section.transform.position = new Vector3(Course.CameraBoundsTrigger, 5f);
        section.AddComponent<BoxCollider2D>().size = new Vector2(1f, 10f);
        section.GetComponent<BoxCollider2D>().isTrigger = true;
        UpdateCameraBounds boundsTrigger = section.AddComponent<UpdateCameraBounds>();
        boundsTrigger.topLeft = new Vector2(Course.CameraBoundsTrigger, 20f);
        boundsTrigger.bottomRight = new Vector2(Course.End, -3f);
        Set(Make("CameraBoundsData", null).AddComponent<CameraBoundsData>(), "cameraBounds", new[] { boundsTrigger });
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
