// The enemies' stations of the level course (x 400 to 540): each enemy as its prefab holds it, the
// Leafly spawners and a despawner, hazards, a breakable rock, fairy bottles and the minigame.
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

public static partial class Scenes
{
    public static partial class Course
    {
        public const float Leafly = 405f, LeaflyWalk = 412f, LeaflyStream = 422f, LeaflyOnEntry = 430f,
            Seedle = 445f, Brachin = 455f, Goo = 462f,
            Flathead = 490f, Spikes = 500f, Rock = 510f, Bottles = 520f;
    }

    // The prefabs, assets: kept under an inactive holder so that only their copies are live.
    static Transform enemyPrefabs;

    static partial void EnemyStations()
    {
        enemyPrefabs = Make("EnemyPrefabs", null).transform;
        enemyPrefabs.gameObject.SetActive(false);

        // A Leafly asleep on the ground; one with its arrow walking on a block two units high, eight
        // long, that turns at the block's left edge and at a wall on its right.
        Leafly("Leafly", new Vector2(Course.Leafly, 0.5f), 0f);
        Solid("LeaflyBlock", new Vector2(Course.LeaflyWalk - 3f, 0f), new Vector2(Course.LeaflyWalk + 5f, 2f));
        Solid("LeaflyWall", new Vector2(Course.LeaflyWalk + 5f, 0f), new Vector2(Course.LeaflyWalk + 5.5f, 3.5f));
        LeaflyAINew walker = Leafly("LeaflyWalking", new Vector2(Course.LeaflyWalk, 2.5f), 2f);
        GameObject arrow = Make("Arrow", walker.transform);
        arrow.transform.localPosition = new Vector3(0f, 1.25f);
        arrow.AddComponent<SpriteRenderer>();
        arrow.AddComponent<LeaflyArrow>();

        // A stream of Leaflies floating down on their leaves from y 12, removed by a despawner at y 6,
        // and a spawner that drops one Leafly when the player enters it.
        GameObject prefab = Leafly("Leafly", Vector2.zero, 0f).gameObject;
        prefab.transform.SetParent(enemyPrefabs);
        LeaflySpawner stream = Make("LeaflySpawnerStream", null).AddComponent<LeaflySpawner>();
        stream.transform.position = new Vector3(Course.LeaflyStream, 12f);
        Set(stream, "enemyToSpawn", prefab);
        GameObject despawner = Make("LeaflyDespawner", null);
        despawner.transform.position = new Vector3(Course.LeaflyStream, 6f);
        despawner.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.5f);
        despawner.GetComponent<BoxCollider2D>().isTrigger = true;
        despawner.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        despawner.AddComponent<LeaflyDespawner>();
        LeaflySpawner once = Make("LeaflySpawnerOnEntry", null).AddComponent<LeaflySpawner>();
        once.transform.position = new Vector3(Course.LeaflyOnEntry + 2f, 6f);
        Set(once, "enemyToSpawn", prefab);
        Set(once, "continuousSpawn", false);
        BoxCollider2D entry = once.gameObject.AddComponent<BoxCollider2D>();
        entry.isTrigger = true;
        entry.size = new Vector2(1f, 12f);
        entry.offset = new Vector2(-2f, 0f);

        // A leaf pile: entering it shakes the pile and a Seedle jumps out and chases the player.
        SeedleAI seedle = Enemy<SeedleAI>("Seedle", Vector2.zero, new Vector2(0.8f, 0.8f));
        seedle.moveSpeed = 5f;
        seedle.range = 12f;
        seedle.updateGravityFromEnemyScript = false;
        Parts(seedle, seedle.transform);
        seedle.transform.SetParent(enemyPrefabs);
        SeedleSpawner pile = Make("SeedleSpawner", null).AddComponent<SeedleSpawner>();
        pile.transform.position = new Vector3(Course.Seedle, 1f);
        BoxCollider2D pileBox = pile.gameObject.AddComponent<BoxCollider2D>();
        pileBox.size = new Vector2(1.5f, 1f);
        pileBox.isTrigger = true;
        Make("Pile", pile.transform).AddComponent<Animator>();
        Set(pile, "seedle", seedle.gameObject);
        Parts(pile, pile.transform);

        // A Brachin easing up and down between y 1 and 4, waiting half a second at each end.
        GameObject brachin = Make("Brachin", null);
        brachin.transform.position = new Vector3(Course.Brachin, 1f);
        brachin.AddComponent<SpriteRenderer>().sprite = Placeholder("Brachin");
        brachin.AddComponent<Animator>();
        brachin.AddComponent<BoxCollider2D>().isTrigger = true;
        Brachin moving = brachin.AddComponent<Brachin>();
        moving.stationary = false;
        moving.localWaypoints = new[] { Vector3.zero, new Vector3(0f, 3f) };
        moving.waitTime = 0.5f;
        moving.easeAmount = 1f;

        // A goo tilemap three units long on the ground, and a Leafly that the environment kills
        // walking into it from the right.
        GameObject goo = Make("BrachinGoo", null);
        goo.transform.position = new Vector3(Course.Goo + 1.5f, 0.25f);
        goo.AddComponent<STETilemap>();
        goo.AddComponent<BoxCollider2D>().size = new Vector2(3f, 0.5f);
        goo.AddComponent<BrachinGoo>();
        LeaflyAINew gooLeafly = Leafly("LeaflyByTheGoo", new Vector2(Course.Goo + 5f, 0.5f), 2f);
        gooLeafly.environmentKills = true;

        // A Flathead Bopper: a head one unit wide on its stalk, easing from y 1 up to y 4 and back.
        Flathead();

        // Spikes two units long on the ground that a stab from above bounces off, and a rock that
        // breaks on a slide, slam, air kick or dash.
        GameObject spikes = Make("Spikes", null);
        spikes.transform.position = new Vector3(Course.Spikes + 1f, 0.25f);
        spikes.AddComponent<BoxCollider2D>().size = new Vector2(2f, 0.5f);
        spikes.GetComponent<BoxCollider2D>().isTrigger = true;
        Set(spikes.AddComponent<DamageTrigger>(), "canParasolStab", true);
        GameObject rock = Make("BreakableRock", null);
        rock.transform.position = new Vector3(Course.Rock + 0.75f, 0.75f);
        rock.AddComponent<SpriteRenderer>().sprite = Placeholder("Rock");
        rock.AddComponent<Animator>();
        rock.AddComponent<BoxCollider2D>().size = new Vector2(3f, 1.5f);
        rock.GetComponent<BoxCollider2D>().isTrigger = true;
        Make("Poof", rock.transform).AddComponent<ParticleSystem>();
        GameObject solid = Make("Collision", rock.transform);
        solid.layer = LayerMask.NameToLayer("Destructibles");
        solid.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 1.5f);
        rock.AddComponent<BreakableRock>().collision = solid;

        BrambleBoppers();
        FairyBottles();
        Minigame();
    }

    /// <summary>Two fairy bottles on the ground, two units apart, under their manager, and the fairy prefab.</summary>
    static void FairyBottles()
    {
        GameObject fairy = Make("Fairy", enemyPrefabs);
        fairy.AddComponent<SpriteRenderer>();
        fairy.AddComponent<Animator>();
        Parts(fairy.AddComponent<Fairy>(), fairy.transform);
        // The gem a bottle drops: a gem as its prefab holds it (FairyBottleGem gives its first child a
        // new Gem on landing), and the mover the landed gems bob with.
        GameObject gem = Make("BottleGem", enemyPrefabs);
        GameObject shine = Make("Gem", gem.transform);
        shine.AddComponent<SpriteRenderer>().sprite = Placeholder("Gem");
        shine.AddComponent<BoxCollider2D>().isTrigger = true;
        shine.AddComponent<Gem>();
        Make("Collect", gem.transform).AddComponent<Animator>().gameObject.SetActive(false);
        Make("GemMover", null).AddComponent<GemMover>();
        Transform manager = Make("FairyBottleManager", null).transform;
        for (int i = 0; i < 2; i++)
        {
            GameObject bottle = Make("FairyBottle", manager);
            bottle.transform.position = new Vector3(Course.Bottles + 2f * i, 1f);
            bottle.AddComponent<SpriteRenderer>();
            BoxCollider2D trigger = bottle.AddComponent<BoxCollider2D>();
            trigger.isTrigger = true;
            trigger.size = new Vector2(2f, 1.2f);
            Make("Shatter", bottle.transform).AddComponent<ParticleSystem>();
            GameObject solid = Make("Collision", bottle.transform);
            solid.layer = LayerMask.NameToLayer("Destructibles");
            BoxCollider2D box = solid.AddComponent<BoxCollider2D>();
            box.size = new Vector2(0.8f, 1.2f);
            FairyBottle fairyBottle = bottle.AddComponent<FairyBottle>();
            Set(fairyBottle, "collision", box);
            Set(fairyBottle, "fairy", fairy);
            Set(fairyBottle, "gem", gem);
            Parts(fairyBottle, bottle.transform);
        }
        manager.gameObject.AddComponent<FairyBottleManager>();
    }

    static void Flathead()
    {
        GameObject root = Make("FlatheadBopper", null);
        root.transform.position = new Vector3(Course.Flathead, 0.75f);
        GameObject head = Make("Head", root.transform);
        head.layer = GroundLayer;
        head.tag = "Ground";
        head.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        head.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 0.5f);
        head.AddComponent<SpriteRenderer>();
        head.AddComponent<Animator>();
        GameObject stalk = Make("Stalk", root.transform);
        stalk.AddComponent<SpriteRenderer>();
        GameObject damage = Make("DamageTrigger", root.transform);
        damage.AddComponent<BoxCollider2D>().isTrigger = true;
        Set(damage.AddComponent<DamageTrigger>(), "checkTrigger", false);
        damage.AddComponent<FlatheadBopperDamageTrigger>();
        GameObject above = Make("AboveTrigger", head.transform);
        above.transform.localPosition = new Vector3(0f, 1.5f);
        above.AddComponent<BoxCollider2D>().size = new Vector2(1.5f, 2.5f);
        above.GetComponent<BoxCollider2D>().isTrigger = true;
        FlatheadBopperAI flathead = root.AddComponent<FlatheadBopperAI>();
        flathead.collisionMask = LayerMask.GetMask("Ground");
        flathead.moveTo = 3f;
        Set(flathead, "passengerMask", (LayerMask)LayerMask.GetMask("Player"));
        Set(flathead, "stalkTemplate", stalk);
        Set(flathead, "damageTrigger", damage.transform);
        Set(flathead, "stalkSprites", new[] { Placeholder("Stalk0"), Placeholder("Stalk1") });
        Set(above.AddComponent<FlatheadBopperTrigger>(), "main", flathead);
        Parts(flathead, root.transform);
    }

    /// <summary>The parts every enemy's prefab holds: body, trigger collider, controller, sprite with its animator (its particles are given by Parts once the rest is set).</summary>
    static T Enemy<T>(string name, Vector2 position, Vector2 size) where T : Enemy
    {
        GameObject root = Make(name, null);
        root.tag = "Enemy";
        root.layer = LayerMask.NameToLayer("Enemies");
        root.transform.position = position;
        root.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        BoxCollider2D box = root.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = true;
        root.AddComponent<Controller2D>().collisionMask = LayerMask.GetMask("Ground", "Platforms", "Destructibles", "EnemyBoundaries");
        Set(root.AddComponent<DamageTrigger>(), "checkTrigger", false);
        GameObject sprite = Make("Sprite", root.transform);
        sprite.AddComponent<SpriteRenderer>().sprite = Placeholder(name);
        sprite.AddComponent<Animator>();
        root.AddComponent<SpriteSquish2D>();
        T enemy = root.AddComponent<T>();
        enemy.mainCollision = box;
        return enemy;
    }

    static LeaflyAINew Leafly(string name, Vector2 position, float speed)
    {
        LeaflyAINew leafly = Enemy<LeaflyAINew>(name, position, new Vector2(0.8f, 0.8f));
        leafly.moveSpeed = speed;
        BoxCollider2D leaf = Box("Leaf", leafly.transform, new Vector2(1.2f, 1.2f), Vector2.zero, true);
        leaf.enabled = false;
        Set(leafly, "leafCollision", leaf);
        Parts(leafly, leafly.transform);
        return leafly;
    }
}
