// The Bramble Boppers' stations of the level course (x 469 to 487): a BrambleBopperNEW and an older
// BrambleBopper, each with its spawn trigger and the children and parts its prefab holds.
using UnityEngine;

public static partial class Scenes
{
    public static partial class Course
    {
        public const float BrambleBopper = 471f, OldBrambleBopper = 480f;
    }

    static void BrambleBoppers()
    {
        // BrambleBopperNEW: its root at x 471 on the ground; the stalk grows three units right along
        // the ground, turns and grows up three; the root can be landed on. Its stalk piece and corner
        // are prefabs; the stalk's particles wait in an inactive container; one static collider.
        GameObject piece = BrambleStalk("StalkPiece");
        GameObject corner = BrambleStalk("Corner");
        GameObject bopper = Make("BrambleBopperNEW", null);
        bopper.transform.position = new Vector3(Course.BrambleBopper, 0.5f);
        BrambleBopperNEW main = bopper.AddComponent<BrambleBopperNEW>();
        main.canJumpOn = true;
        main.waypoints = new[] { new Vector2(3f, 0f), new Vector2(3f, 3f) };
        Transform particles = Make("StalkParticles", bopper.transform).transform;
        particles.gameObject.SetActive(false);
        for (int i = 0; i < 2; i++) Make("StalkParticle" + i, particles).AddComponent<ParticleSystem>();
        GameObject head = Make("Head", bopper.transform);
        head.AddComponent<SpriteRenderer>().sprite = Placeholder("BrambleHead");
        head.AddComponent<CircleCollider2D>().radius = 0.4f;
        Make("HeadPoof", head.transform).AddComponent<ParticleSystem>();
        GameObject root = BrambleRoot(bopper.transform);
        root.AddComponent<BramleBopperRootNEW>();
        GameObject body = Make("Body", bopper.transform);
        body.AddComponent<SpriteRenderer>().sprite = Placeholder("BrambleDirt");
        GameObject solid = Make("StaticCollider", bopper.transform);
        solid.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.5f);
        Set(main, "stalkPieces", new[] { piece });
        Set(main, "corner", corner);
        Set(main, "staticColliders", new[] { solid });
        Set(main, "head", head);
        Set(main, "root", root);
        Set(main, "body", body);
        Set(main, "stalkParticleContainer", particles);
        BrambleTrigger(bopper.transform).AddComponent<BrambleBopperSpawnTriggerNEW>();
        Parts(main, bopper.transform);

        // The older BrambleBopper at x 480: its stalk grows three units up and two right, a sprite
        // mask growing over each segment; the stalk child is the placeholder over the dirt pile.
        GameObject old = Make("BrambleBopper", null);
        old.transform.position = new Vector3(Course.OldBrambleBopper, 0.5f);
        GameObject stalk = Make("Stalk", old.transform);
        stalk.AddComponent<SpriteRenderer>();
        stalk.AddComponent<Animator>();
        stalk.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        for (int i = 0; i < 3; i++) Make("StalkParticle" + i, stalk.transform).AddComponent<ParticleSystem>();
        GameObject oldHead = Make("Head", old.transform);
        oldHead.AddComponent<SpriteRenderer>().sprite = Placeholder("BrambleHead");
        oldHead.AddComponent<Animator>();
        Make("HeadPoof", oldHead.transform).AddComponent<ParticleSystem>();
        GameObject dirt = Make("DirtPile", old.transform);
        dirt.AddComponent<SpriteRenderer>().sprite = Placeholder("BrambleDirt");
        Make("Dirt", dirt.transform).AddComponent<ParticleSystem>();
        GameObject oldRoot = BrambleRoot(old.transform);
        oldRoot.AddComponent<BrambleBopperRoot>();
        GameObject mask = Make("SpriteMask", old.transform);
        mask.AddComponent<SpriteMask>();
        mask.transform.localScale = new Vector3(1f, 0f, 1f);
        BrambleTrigger(old.transform).AddComponent<BrambleBopperSpawnTrigger>();
        BrambleBopper family = old.AddComponent<BrambleBopper>();
        Set(family, "points", new[] { new Vector3(0f, 3f), new Vector3(2f, 3f) });
        Set(family, "stalk", stalk);
        Set(family, "head", oldHead);
        Set(family, "dirtPile", dirt);
        Set(family, "root", oldRoot);
        Set(family, "spriteMask", mask);
        Set(family, "stalkSprites", new[] { Placeholder("Stalk0"), Placeholder("Stalk1") });
        Parts(family, old.transform);
    }

    /// <summary>A stalk piece's prefab: sprite, grow animator, trigger collider and its damage.</summary>
    static GameObject BrambleStalk(string name)
    {
        GameObject stalk = Make(name, enemyPrefabs);
        stalk.AddComponent<SpriteRenderer>().sprite = Placeholder(name);
        stalk.AddComponent<Animator>();
        stalk.AddComponent<BoxCollider2D>().isTrigger = true;
        stalk.AddComponent<BrambleBopperDamage>();
        return stalk;
    }

    /// <summary>The spawn trigger, from two units to one unit left of its bopper.</summary>
    static GameObject BrambleTrigger(Transform bopper)
    {
        return Box("SpawnTrigger", bopper, new Vector2(1f, 3f), new Vector2(-1.5f, 1f), true).gameObject;
    }

    /// <summary>A bopper's root: its sprite and the round trigger a slide or a landing touches.</summary>
    static GameObject BrambleRoot(Transform bopper)
    {
        GameObject root = Make("Root", bopper);
        root.AddComponent<SpriteRenderer>().sprite = Placeholder("BrambleRoot");
        CircleCollider2D circle = root.AddComponent<CircleCollider2D>();
        circle.radius = 0.4f;
        circle.isTrigger = true;
        return root;
    }
}
