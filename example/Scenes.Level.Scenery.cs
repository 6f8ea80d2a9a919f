// The level's sound and scenery (the README lists the stations): the music player, the sounds of
// the pause buttons, the player's cave light, backgrounds and clouds that follow the camera, the
// camera's distortion effect, the physics stepped by the game, and on the course a bush, birds,
// trees and grass, falling leaves, a cave with its CaveLight and a music trigger.
using UnityEngine;

public static partial class Scenes
{
    public static partial class Course
    {
        public const float Bush = 540f, Birds = 545f, Trees = 550f, Leaves = 558f, CaveFront = 563f,
            Cave = 570f, CaveExit = 590f, MusicTrigger = 600f;
    }

    static partial void SceneryStations()
    {
        SceneryMusic();
        SceneryBackgrounds();
        SceneryDecoration();
        SceneryCave();

        BoxCollider2D music = SceneryTrigger("MusicTrigger", Course.MusicTrigger, 2f, 4f);
        MusicTrigger trigger = music.gameObject.AddComponent<MusicTrigger>();
        Set(trigger, "musicToPlay", "2-1");
        Set(trigger, "setCheckpointMusic", true);
    }

    /// <summary>
    /// The level's music (MusicPlayer plays the level's track, MusicFunctions hands intros over to
    /// loops), the physics step, the pause buttons' sounds and the camera's distortion.
    /// </summary>
    static void SceneryMusic()
    {
        // Each level's scene names its own track (while it loads additively, the active scene is still the one it replaces).
        GameObject music = Make("Music", null);
        Set(music.AddComponent<MusicPlayer>(), "musicToPlay", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        music.AddComponent<MusicFunctions>();
        Make("Physics", null).AddComponent<UpdatePhysics>();

        Transform buttons = GameObject.Find("LevelUI").transform.Find("Main/PauseMenu/Buttons");
        foreach (Transform button in buttons) button.gameObject.AddComponent<UISoundOnMouse>();
        buttons.Find("Help").gameObject.AddComponent<ButtonHighlightFix>();

        GameObject.Find("Main Camera").AddComponent<DistortionShader>().distortionMaterial = new Material(Shader.Find("Distortion"));
    }

    /// <summary>BackgroundMain with a scrolling layer, the parallax backgrounds to switch between, and clouds under the camera.</summary>
    static void SceneryBackgrounds()
    {
        GameObject main = Make("Background", null);
        main.transform.position = new Vector3(0f, 4f, 10f);
        main.AddComponent<BackgroundMain>();
        BackgroundScroller hills = Make("Hills", main.transform).AddComponent<BackgroundScroller>();
        hills.scrolling = hills.paralax = true;
        hills.paralaxSpeed = 0.5f;
        hills.backgroundSize = 20f;
        for (int i = 0; i < 3; i++) Sprite("Hills" + i, hills.transform, new Vector3(-20f + 20f * i, 0f));

        GameObject parallax = Make("ParallaxBackgrounds", null);
        parallax.AddComponent<ParallaxOption>();
        parallax.AddComponent<ParallaxBackgroundContainer>();
        foreach (string name in new[] { "Forest", "Night" })
        {
            Transform background = Make(name, parallax.transform).transform;
            Sprite("Sky", background, Vector3.zero).gameObject.AddComponent<ParallaxBackground>().isSky = true;
            ParallaxBackground trees = Make("Trees", background).AddComponent<ParallaxBackground>();
            trees.speed = new Vector2(0.5f, 0.1f);
            for (int i = 0; i < 3; i++) Sprite("Trees" + i, trees.transform, new Vector3(-32f + 32f * i, 0f));
            background.gameObject.SetActive(name == "Forest");
        }

        // The cloud prefab: an asset, kept under an inactive holder so that only its copies are live.
        GameObject prefabs = Make("Prefabs", null);
        Sprite("Cloud", prefabs.transform, Vector3.zero).gameObject.AddComponent<CloudScript>();
        prefabs.SetActive(false);
        CloudManager clouds = Make("CloudManager", null).AddComponent<CloudManager>();
        clouds.cloudPrefabs = new[] { prefabs.transform.Find("Cloud").gameObject };
        clouds.cloudParent = Make("Clouds", GameObject.Find("Main Camera").transform).transform;
        clouds.minX = -20f;
        clouds.maxX = 20f;
        clouds.minY = 4f;
        clouds.maxY = 8f;
        clouds.minSpeed = 0.5f;
        clouds.maxSpeed = 1.5f;
    }

    /// <summary>A bush, birds, trees and grass, a leaf trigger and a trigger that takes the cave's front away.</summary>
    static void SceneryDecoration()
    {
        BoxCollider2D bush = SceneryTrigger("Bush", Course.Bush, 1.5f, 1f);
        bush.gameObject.AddComponent<SpriteRenderer>().sprite = Placeholder("Bush");
        bush.gameObject.AddComponent<Animator>();
        bush.gameObject.AddComponent<BushMove>();
        bush.gameObject.AddComponent<PlaySound>();

        BoxCollider2D birds = SceneryTrigger("Birds", Course.Birds, 6f, 4f);
        Set(birds.gameObject.AddComponent<BirdDecorationMaster>(), "nBirds", 3);
        GameObject bird = Sprite("Bird", birds.transform, new Vector3(0f, 1f)).gameObject;
        bird.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        bird.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
        bird.GetComponent<BoxCollider2D>().isTrigger = true;
        bird.AddComponent<Animator>().enabled = false;
        Set(bird.AddComponent<BirdDecorations>(), "birdSprites", new[] { Placeholder("Bird1"), Placeholder("Bird2") });

        Sprite("Tree2", null, new Vector3(Course.Trees, 2f)).gameObject.AddComponent<TreeSway>();
        Sprite("PalmTree", null, new Vector3(Course.Trees + 3f, 2f)).gameObject.AddComponent<PalmTreeSway>();
        Transform grass = Make("Grass", null).transform;
        for (int i = 0; i < 4; i++)
        {
            SpriteRenderer blade = Sprite("Grass" + i, grass, new Vector3(Course.Trees + 2.5f * i, 0.25f));
            blade.gameObject.AddComponent<Animator>();
            blade.gameObject.AddComponent<WavyGrass>();
        }

        GameObject leaves = Make("LeafParticles", null);
        leaves.AddComponent<ParticleSystem>();
        leaves.AddComponent<LeafParticles>();
        leaves.SetActive(false);
        Set(SceneryTrigger("LeafTrigger", Course.Leaves, 1f, 4f).gameObject.AddComponent<LeafParticleTrigger>(), "leafParticles", leaves);

        SpriteRenderer front = Sprite("CaveFront", null, new Vector3(Course.Cave + 4f, 3f));
        front.gameObject.AddComponent<Animator>();
        front.gameObject.AddComponent<DestroyAfterAnimation>();
        SetActiveTrigger hide = SceneryTrigger("CaveFrontTrigger", Course.CaveFront, 1f, 4f).gameObject.AddComponent<SetActiveTrigger>();
        Set(hide, "gameObj", front.gameObject);
        Set(hide, "setActive", false);
    }

    /// <summary>The cave: dark from its entrance to its exit, lit by the player's light; the level's lighting profile is bright.</summary>
    static void SceneryCave()
    {
        Lighting2D.commonSettings.darknessColor = Color.white;
        GameObject light = Make("PlayerLight", GameObject.Find("Player").transform);
        light.AddComponent<LightingSpriteRenderer2D>();
        light.SetActive(false);

        Sprite("Cave", null, new Vector3((Course.Cave + Course.CaveExit) / 2f, 3f, 5f));
        CaveLight cave = Make("CaveLight", null).AddComponent<CaveLight>();
        Set(cave, "entrance", new Vector2(Course.Cave, 0f));
        Set(cave, "exit1", new Vector2(Course.CaveExit, 6f));
        Set(cave, "exit2", new Vector2(Course.CaveExit, 6f));
    }

    /// <summary>A trigger box standing on the ground, its left edge at x.</summary>
    static BoxCollider2D SceneryTrigger(string name, float x, float width, float height)
    {
        BoxCollider2D box = Make(name, null).AddComponent<BoxCollider2D>();
        box.transform.position = new Vector3(x + width / 2f, height / 2f);
        box.size = new Vector2(width, height);
        box.isTrigger = true;
        return box;
    }
}
