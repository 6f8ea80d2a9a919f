// The scene builder of the levels (1-1 to 2-4, 1-D): the level's managers and UI, the player with
// every part its code finds, and a plain course from left to right with one station for each way of
// moving (the README lists them with their x positions).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Where each station of the course starts (x), as the README lists them: the ways of moving up
    /// to 160, then the level's own stations, the characters', the enemies' and the scenery's.
    /// </summary>
    public static partial class Course
    {
        /// <summary>
        /// Ground() spans Wall to End, so the course runs from x -8 to 650, with the player
        /// appearing at Start. The stations from Slope to LowCeiling each begin right of the one
        /// before, up to x 150.
        /// </summary>
        public const float Start = 0f, Wall = -8f, Slope = 20f, OneWay = 40f, Ladder = 55f, Hook = 70f,
            Spring = 85f, MovingPlatform = 100f, Water = 120f, LowCeiling = 150f, End = 650f;
    }

    // Each area's stations and parts, each in a file of its own.
    static partial void LevelStations();
    static partial void CharacterStations();
    static partial void EnemyStations();
    static partial void SceneryStations();
    /// <summary>
    /// SceneStations is the one hook that LevelScene passes the scene's name to.
    /// </summary>
    static partial void SceneStations(string scene);

    /// <summary>
    /// This is read once, when the class is first used, and Solid puts every block on this layer.
    /// LayerMask.NameToLayer gives -1 when no layer has the name.
    /// </summary>
    static readonly int GroundLayer = LayerMask.NameToLayer("Ground");

    static void LevelScene(string scene)
    {
        Level();
        // CheckpointManager and EnemyManager sit under one LevelManagers object.
        // CollectibleManager is a root object holding the empty Gems and ChallengeCoins
        // containers.
        GameObject managers = Make("LevelManagers", null);
        Make("CheckpointManager", managers.transform).AddComponent<CheckpointManager>();
        CollectibleManager collectibles = Make("CollectibleManager", null).AddComponent<CollectibleManager>();
        Make("Gems", collectibles.transform);
        Make("ChallengeCoins", collectibles.transform);
        Make("EnemyManager", managers.transform).AddComponent<EnemyManager>();
        Player player = Player();
        LevelUIMain ui = LevelUI();
        Camera();
        Ground();
        // The area hooks run after Ground, so the course's blocks exist before any station is
        // added. SceneStations runs between the level's own stations and the characters'.
        LevelStations();
        SceneStations(scene);
        CharacterStations();
        EnemyStations();
        SceneryStations();
        // DebugTools comes last and is handed the UI and the player built above.
        DebugTools(ui, player);
    }

    /// <summary>The level's UI: LevelUIMain's three canvases, the HUD, the swap wheel, the pause menu.</summary>
    static LevelUIMain LevelUI()
    {
        // PauseAndOptions builds the shared pause and options UI, and the rest of this method adds
        // the level's own parts onto it.
        LevelUIMain ui = PauseAndOptions();
        ui.isLevel = true;
        ui.worldCanvas.AddComponent<Canvas>();
        ui.charWheel.gameObject.AddComponent<Canvas>();
        // LevelVideoSliders looks up Options/Frame/Video under the screen canvas, so it has to
        // follow PauseAndOptions.
        LevelVideoSliders(ui);
        Transform screen = ui.screenCanvas.transform;

        LevelHUD hud = Make("HUD", screen).AddComponent<LevelHUD>();
        // charWheel is set before Parts, which only fills fields that are still empty, so the HUD
        // keeps the real wheel instead of getting a new plain object.
        Set(hud, "charWheel", ui.charWheel);
        Parts(hud, hud.transform);
        // With no array length, Parts leaves the HUD's arrays alone, so the coin arrays are made
        // here. They hold four filled coins (CoinFilled0 to CoinFilled3 under CoinFilled), all
        // hidden, and three outlines.
        GameObject[] coinsFilled = Objects("CoinFilled", hud.transform, 4);
        foreach (GameObject part in coinsFilled) part.SetActive(false);
        Set(hud, "coinPartsFilled", coinsFilled);
        Set(hud, "coinPartsOutlined", Objects("CoinOutlined", hud.transform, 3));
        LevelTimer timer = Make("Timer", screen).AddComponent<LevelTimer>();
        // The RectTransform goes on before the Text component is added.
        timer.gameObject.AddComponent<RectTransform>();
        Set(timer, "timer", timer.gameObject.AddComponent<Text>());

        // The interact prompts over doors and NPCs: the up arrow or the interact key, or the gamepad's
        // (the keyboard's shown, as Interact finds its label when it wakes).
        Transform prompts = Make("InteractPrompt", ui.worldCanvas.transform).transform;
        // The keyboard prompt gets the up arrow and an empty Key label. Both gamepad prompts start
        // hidden.
        ui.keyboardInteractButton = Make("Keyboard", prompts);
        Sprite("Up", ui.keyboardInteractButton.transform, Vector3.zero);
        TitleLabel("Key", ui.keyboardInteractButton.transform, "", 0f, 0f);
        Transform gamepadPrompts = Make("GamepadPrompt", ui.worldCanvas.transform).transform;
        ui.gamepadInteractButton = Sprite("Gamepad", gamepadPrompts, Vector3.zero).gameObject;
        ui.gamepadInteractButton.SetActive(false);
        ui.gamepadUpButton = Sprite("GamepadUp", gamepadPrompts, Vector3.zero).gameObject;
        ui.gamepadUpButton.SetActive(false);

        // The dialogue box: its frame with the text and the finished arrow, the reply frame, the bubble.
        DialogueManager dialogue = Make("Dialogue", screen).AddComponent<DialogueManager>();
        RectTransform dialogueFrame = TitleRect("Frame", dialogue.transform, 0f, -200f);
        dialogueFrame.gameObject.AddComponent<Image>();
        Set(dialogue, "textField", TitleLabel("Text", dialogueFrame, "", 0f, 0f));
        RectTransform finished = TitleRect("FinishedArrow", dialogueFrame, 200f, -40f);
        Set(dialogue, "dialogueFinishedArrow", finished.gameObject.AddComponent<SpriteRenderer>());
        RectTransform replies = TitleRect("Responses", dialogue.transform, 200f, -100f);
        Text reply = TitleLabel("Response", replies, "", 0f, 0f);
        reply.gameObject.AddComponent<Button>();
        Set(dialogue, "responseText", reply);
        // The response list and then the frame are hidden after being wired, so the dialogue
        // starts closed. The bubble and its two speaker arrows stay active.
        replies.gameObject.SetActive(false);
        dialogueFrame.gameObject.SetActive(false);
        RectTransform bubble = TitleRect("Background", dialogue.transform, 0f, -200f);
        bubble.gameObject.AddComponent<SpriteRenderer>();
        Set(dialogue, "dialogueBackground", bubble);
        Set(dialogue, "speakerArrowInner", TitleRect("ArrowInner", bubble, 0f, 0f).gameObject.AddComponent<SpriteRenderer>());
        Set(dialogue, "speakerArrowOuter", TitleRect("ArrowOuter", bubble, 0f, 0f).gameObject.AddComponent<SpriteRenderer>());
        // The HUD is the one object listed to hide while the dialogue is enabled.
        Set(dialogue, "objectsToHideOnEnabled", new[] { hud.gameObject });

        // The pause label goes into the PauseMenu/PauseContainer/Normal object, a path that
        // PauseAndOptions built under the screen canvas.
        TitleLabel("PauseText", screen.Find("PauseMenu/PauseContainer/Normal"), "PAUSED", 0f, 0f).gameObject.AddComponent<PauseText>();

        // The intro's bars and title, over the level when it is entered from the map or restarted.
        GameObject intro = Make("LevelIntroduction", ui.transform);
        intro.AddComponent<Canvas>();
        LevelIntroduction introduction = intro.AddComponent<LevelIntroduction>();
        // Only names containing a hyphen are kept: "1-1" or "2-4" stays, and a name without one is
        // dropped.
        introduction.levelNamesAndTitles = Array.FindAll(Build, n => n.Contains("-"));
        Set(introduction, "top", TitleRect("Top", intro.transform, 0f, 0f));
        Set(introduction, "bottom", TitleRect("Bottom", intro.transform, 0f, 0f));
        Set(introduction, "levelText", TitleLabel("LevelText", intro.transform, "", 0f, 0f));
        // Top and Bottom are wired to the intro first and then hidden.
        introduction.transform.Find("Top").gameObject.SetActive(false);
        introduction.transform.Find("Bottom").gameObject.SetActive(false);

        // The swap wheel's script sits on the charWheel object. RechargeGlow is set before Parts
        // so Parts keeps it, and Parts then gives the wheel's arrays four entries, one per
        // character.
        CharacterSwapUI swap = ui.charWheel.gameObject.AddComponent<CharacterSwapUI>();
        ui.characterSwapUI = swap;
        RectTransform glow = Make("RechargeGlow", swap.transform).AddComponent<RectTransform>();
        glow.gameObject.AddComponent<Image>();
        Set(swap, "rechargeGlowRect", glow);
        Parts(swap, swap.transform, 4);

        // The two ability icons of each character over the wheel, and Pistachio's stamina wheel.
        CharacterAbilitiesUI abilities = swap.gameObject.AddComponent<CharacterAbilitiesUI>();
        RectTransform icons = Make("AbilityIcons", swap.transform).AddComponent<RectTransform>();
        Set(abilities, "abilityIconsContainer", icons);
        // This reads the swap UI's charUI field after Parts has run on it just above, so both
        // scripts hold the same object.
        Set(abilities, "charUIContainer", swap.Get<RectTransform>("charUI"));
        // There are two slots, AbilitySlot1 and AbilitySlot2, each with one image per character
        // named with the slot number, e.g. Cardinal1 to Banana1. Each slot object goes into the
        // field abilitySlot1 or abilitySlot2.
        for (int slot = 1; slot <= 2; slot++)
        {
            GameObject icon = Make("AbilitySlot" + slot, icons);
            foreach (string name in new[] { "Cardinal", "Azura", "Pistachio", "Banana" }) Make(name + slot, icon.transform).AddComponent<Image>();
            Set(abilities, "abilitySlot" + slot, icon);
        }
        // Parts then fills only what is still empty, with arrays of two to match the two slots.
        Parts(abilities, icons, 2);
        return ui;
    }

    static void Camera()
    {
        GameObject camera = Make("Main Camera", null);
        camera.tag = "MainCamera";
        // At z -10 the camera sits in front of the course at z 0, at the same height of 2 that
        // camHeight is given.
        camera.transform.position = new Vector3(0f, 2f, -10f);
        camera.AddComponent<Camera>();
        camera.AddComponent<CameraShake>();
        CameraController controller = camera.AddComponent<CameraController>();
        controller.hasBounds = true;
        controller.camHeight = 2f;
    }

    /// <summary>The player as its prefab holds it: the body, the movement parts, the four characters and their effects.</summary>
    static Player Player()
    {
        GameObject root = Make("Player", null);
        root.tag = "Player";
        root.layer = LayerMask.NameToLayer("Player");
        // The player starts at Course.Start, one unit above the ground's top at y 0. With the 1.4
        // tall body centred there, its bottom edge is at y 0.3.
        root.transform.position = new Vector3(Course.Start, 1f, 0f);
        Rigidbody2D rb = root.AddComponent<Rigidbody2D>();
        // The body is kinematic, so the physics engine doesn't move it. Full kinematic contacts
        // let it still report contacts with static and kinematic colliders. Controller2D checks
        // against ground, platforms and destructibles only.
        rb.bodyType = RigidbodyType2D.Kinematic;
        rb.useFullKinematicContacts = true;
        BoxCollider2D body = root.AddComponent<BoxCollider2D>();
        body.size = new Vector2(0.8f, 1.4f);
        Controller2D controller = root.AddComponent<Controller2D>();
        controller.collisionMask = LayerMask.GetMask("Ground", "Platforms", "Destructibles");

        Transform sprite = Make("Sprite", root.transform).transform;
        GameObject[] characters = new GameObject[4];
        string[] names = { "Cardinal", "Azura", "Pistachio", "Banana" };
        // There is one child per character under Sprite, in the order Cardinal, Azura, Pistachio,
        // Banana, and only Cardinal starts active. characterColors and the blink poses follow this
        // order, and characters[2] is Pistachio.
        for (int i = 0; i < 4; i++)
        {
            characters[i] = Make(names[i], sprite);
            SpriteRenderer look = characters[i].AddComponent<SpriteRenderer>();
            look.sprite = Placeholder(names[i]);
            look.sortingLayerName = "Player";
            characters[i].AddComponent<Animator>();
            characters[i].SetActive(i == 0);
        }

        Player player = root.AddComponent<Player>();
        CharacterSwapping swapping = root.AddComponent<CharacterSwapping>();
        Set(swapping, "characters", characters);
        Set(swapping, "characterColors", new[] { Color.red, Color.blue, Color.green, Color.yellow });
        swapping.playerMaterial = new Material(Shader.Find("Player"));
        player.spriteContainer = sprite;
        player.regularCollision = body;
        // The slide shapes are half height: 0.7 tall at offset -0.35, they span y -0.7 to 0 from
        // the root, the lower half of the 1.4 body. Both start disabled.
        player.slideCollisionTrigger = Box("SlideTrigger", root.transform, new Vector2(1f, 0.7f), new Vector2(0f, -0.35f), true);
        player.slideCollisionTrigger.enabled = false;
        player.slideCollisionCollider = Box("SlideCollision", root.transform, new Vector2(0.8f, 0.7f), new Vector2(0f, -0.35f), false);
        player.slideCollisionCollider.enabled = false;
        // The crawl box is 0.4 wide and shifted 0.2 right, so it covers x 0 to 0.4 from the root,
        // the right half of the body.
        player.crawlCollider = Box("CrawlCollider", root.transform, new Vector2(0.4f, 0.7f), new Vector2(0.2f, -0.35f), false);
        player.airKickHitbox = Box("AirKickHitbox", root.transform, new Vector2(1f, 0.6f), Vector2.zero, true);
        player.airKickHitbox.enabled = false;
        player.parasolLayers = LayerMask.GetMask("Ground", "Enemies");
        player.slidePow = Make("SlidePow", root.transform);
        player.slidePow.AddComponent<SpriteRenderer>();
        player.slidePow.SetActive(false);
        Transform effects = Make("Effects", root.transform).transform;
        Make("AbilityRechargeSpark", effects).AddComponent<Animator>();

        root.AddComponent<PlayerJump>();
        root.AddComponent<PlayerClimb>();
        root.AddComponent<PlayerSprint>();
        root.AddComponent<PlayerCrawl>();
        // PlayerUtils gets one blink pose per character, in the order above, and its ground mask
        // holds the Ground layer only.
        Set(root.AddComponent<PlayerUtils>(), "blinkPoses", new[] { Placeholder("CardinalBlink"), Placeholder("AzuraBlink"), Placeholder("PistachioBlink"), Placeholder("BananaBlink") });
        Set(root.GetComponent<PlayerUtils>(), "groundLayer", (LayerMask)LayerMask.GetMask("Ground"));
        PlayerDamage damage = root.AddComponent<PlayerDamage>();
        GameObject death = Make("Death", root.transform);
        Set(damage, "deathParticlesPoof", Make("Poof", death.transform).AddComponent<Animator>());
        // Objects makes a DeathParticles container with four children and returns the children.
        // The first child's parent is that container, and that container is what the damage script
        // gets. The whole Death object starts hidden.
        Set(damage, "deathParticleContainer", Objects("DeathParticles", death.transform, 4)[0].transform.parent);
        death.SetActive(false);
        root.AddComponent<PlayerBounce>();
        root.AddComponent<PlayerSprite>();
        PlayerSwim swim = root.AddComponent<PlayerSwim>();
        // One parasol Animator is shared: PlayerSwim and PistachioAbilities get the Animator, and
        // PistachioParasolIdle gets its GameObject.
        Animator parasol = Make("Parasol", effects).AddComponent<Animator>();
        parasol.gameObject.AddComponent<SpriteRenderer>();
        parasol.gameObject.SetActive(false);
        Set(swim, "parasol", parasol);
        root.AddComponent<PlayerSlideKick>();

        CardinalAbilities cardinal = root.AddComponent<CardinalAbilities>();
        Make("FlameTwirl", effects).AddComponent<Animator>();
        // FlameTwirl is found again by name under Effects to be stored and hidden. The twirl box
        // is a 2 by 2 trigger tagged AttackCollision that starts disabled.
        Set(cardinal, "flameTwirl", effects.Find("FlameTwirl").gameObject);
        effects.Find("FlameTwirl").gameObject.SetActive(false);
        BoxCollider2D twirl = Box("TwirlCollision", root.transform, new Vector2(2f, 2f), Vector2.zero, true);
        twirl.tag = "AttackCollision";
        twirl.enabled = false;
        Set(cardinal, "twirlCollision", twirl);
        AzuraAbilities azura = root.AddComponent<AzuraAbilities>();
        GameObject waterJet = Make("WaterJet", effects);
        waterJet.AddComponent<Animator>();
        waterJet.AddComponent<SpriteRenderer>();
        Set(azura, "waterJet", waterJet);
        Set(azura, "squareParticleObject", Make("HomingRange", effects).AddComponent<ParticleSystem>().gameObject);
        Set(azura, "homingAttackRaycastLayers", (LayerMask)LayerMask.GetMask("Ground"));
        Set(azura, "enemyLayer", (LayerMask)LayerMask.GetMask("Enemies"));
        PistachioAbilities pistachio = root.AddComponent<PistachioAbilities>();
        Set(pistachio, "parasol", parasol);
        Set(pistachio, "pistachioSprite", characters[2]);
        Set(pistachio, "gooLayer", (LayerMask)LayerMask.GetMask("ParasolHitOnly"));
        PistachioParasolIdle idleParasol = root.AddComponent<PistachioParasolIdle>();
        // The idle pose list holds Pistachio's own sprite, as it was set in the character loop.
        Set(idleParasol, "pistachioSprites", new[] { characters[2].GetComponent<SpriteRenderer>().sprite });
        Set(idleParasol, "parasolSprites", new[] { Placeholder("PistachioParasol_0") });
        Set(idleParasol, "parasol", parasol.gameObject);
        BananaAbilities banana = root.AddComponent<BananaAbilities>();
        Set(banana, "wallSlideLayer", (LayerMask)LayerMask.GetMask("Ground"));
        // The slam's after-images, smoke and explosion: prefabs the slam copies.
        foreach (string dash in new[] { "bananaSlamDash", "bananaSlamDashMetal", "bananaSlamSmoke", "bananaSlamExplosion" })
        {
            GameObject part = Make(dash, effects);
            part.AddComponent<SpriteRenderer>();
            // Only bananaSlamDash and bananaSlamDashMetal contain "Dash" and get SlamDashEffect;
            // smoke and explosion get just a renderer. Each object is stored in the field of the
            // same name.
            if (dash.Contains("Dash")) part.AddComponent<SlamDashEffect>();
            part.SetActive(false);
            Set(banana, dash, part);
        }
        // The stomp box is 0.8 by 0.5 and centred 0.6 below the root, so it spans y -0.85 to
        // -0.35. That reaches 0.15 below the body's bottom at -0.7. It stays enabled.
        BoxCollider2D stomp = Box("StompCollider", root.transform, new Vector2(0.8f, 0.5f), new Vector2(0f, -0.6f), true);
        stomp.tag = "AttackCollision";
        Set(banana, "stompCollider", stomp);
        // Cardinal's and Azura's scripts are set by field name, while Pistachio's and Banana's are
        // assigned directly.
        Set(player, "cardinalAbilities", cardinal);
        Set(player, "azuraAbilities", azura);
        player.pistachioAbilities = pistachio;
        player.bananaAbilities = banana;
        // Parts runs after every field set by hand, so it only adds plain objects under Effects
        // for what is still empty, with arrays of four. PlayerJump, PlayerClimb, PlayerSprint,
        // PlayerCrawl, PlayerUtils and PistachioParasolIdle are not in this list.
        foreach (Component part in new Component[] { swapping, player, damage, swim, root.GetComponent<PlayerSlideKick>(), root.GetComponent<PlayerSprite>(), root.GetComponent<PlayerBounce>(), cardinal, azura, pistachio, banana })
        {
            Parts(part, effects, 4);
        }

        // The orbs are a root object, not a child of the player, with four Orb children each
        // holding an Animator.
        GameObject orbs = Make("CharacterOrbs", null);
        for (int i = 0; i < 4; i++) Make("Orb" + i, orbs.transform).AddComponent<Animator>();
        orbs.AddComponent<CharacterOrbs>();
        player.playerOrbs = orbs;
        return player;
    }

    /// <summary>The course: flat ground from a wall at its left end, and a station for each way of moving.</summary>
    static void Ground()
    {
        // The ground runs from the wall's x of -8 to End at 650 and from y -10 to 0. That is a 658
        // by 10 block centred at (321, -5) with its top at y 0. The wall stands left of it, from x
        // -10 to -8 and y 0 to 10.
        Solid("Ground", new Vector2(Course.Wall, -10f), new Vector2(Course.End, 0f));
        Solid("Wall", new Vector2(Course.Wall - 2f, 0f), new Vector2(Course.Wall, 10f));

        // A hill: up a 30 degree slope, a top, and down again; the slopes sit under a parent, as a level's ground sits under its tilemap.
        float rise = 3f, run = rise / Mathf.Tan(30f * Mathf.Deg2Rad);
        // run = 3 / tan 30°, about 5.20. The slope climbs from x 20 to about 25.20, the top runs 4
        // units to about 29.20, and the far slope comes down to about 34.39. SlopeTop is a plain
        // block and is not under Hill.
        Transform hill = Make("Hill", null).transform;
        Ramp("SlopeUp", new Vector2(Course.Slope, 0f), new Vector2(Course.Slope + run, rise), hill);
        Solid("SlopeTop", new Vector2(Course.Slope + run, 0f), new Vector2(Course.Slope + run + 4f, rise));
        Ramp("SlopeDown", new Vector2(Course.Slope + run + 4f, rise), new Vector2(Course.Slope + 2f * run + 4f, 0f), hill);

        // A one-way platform that the player can walk under, jump up through and drop down through.
        BoxCollider2D oneWay = Solid("OneWayPlatform", new Vector2(Course.OneWay, 1.7f), new Vector2(Course.OneWay + 4f, 2f));
        // The platform spans y 1.7 to 2, above the player's 1.4 tall body. Solid's Ground tag and
        // layer are replaced by One-sided and Platforms, a layer that Controller2D's mask
        // includes.
        oneWay.tag = "One-sided";
        oneWay.gameObject.layer = LayerMask.NameToLayer("Platforms");

        // The ladder spans x 55 to 56 and y 0 to 8. It is turned from Solid's ground into an
        // untagged trigger on the Climbable layer, which is not in Controller2D's mask.
        BoxCollider2D ladder = Solid("Ladder", new Vector2(Course.Ladder, 0f), new Vector2(Course.Ladder + 1f, 8f));
        ladder.tag = "Untagged";
        ladder.gameObject.layer = LayerMask.NameToLayer("Climbable");
        ladder.isTrigger = true;

        GameObject hook = Make("Hook", null);
        // The hook sits at y 3.5 with a trigger collider of default size, and Hooks is given the
        // Ring child.
        hook.transform.position = new Vector3(Course.Hook, 3.5f);
        hook.AddComponent<BoxCollider2D>().isTrigger = true;
        GameObject ring = Make("Ring", hook.transform);
        ring.AddComponent<Animator>();
        Set(hook.AddComponent<Hooks>(), "ring", ring);

        GameObject spring = Make("Spring", null);
        // The spring is centred at y 0.25 with a height of 0.5, so its trigger sits on the ground
        // from y 0 to 0.5.
        spring.transform.position = new Vector3(Course.Spring, 0.25f);
        spring.AddComponent<BoxCollider2D>().size = new Vector2(1f, 0.5f);
        spring.GetComponent<BoxCollider2D>().isTrigger = true;
        spring.AddComponent<Animator>();
        spring.AddComponent<Spring>();

        // A platform that waits, then eases 10 units right and back; its pivot sits under its top.
        GameObject platform = Make("MovingPlatform", null);
        platform.layer = LayerMask.NameToLayer("Platforms");
        // At (101.5, 1.7), with the 3 by 0.5 deck raised by 0.25, the deck covers x 100 to 103 and
        // y 1.7 to 2.2.
        platform.transform.position = new Vector3(Course.MovingPlatform + 1.5f, 1.7f);
        platform.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        BoxCollider2D deck = platform.AddComponent<BoxCollider2D>();
        deck.size = new Vector2(3f, 0.5f);
        deck.offset = new Vector2(0f, 0.25f);
        PlatformController moving = platform.AddComponent<PlatformController>();
        // Only the Player layer counts as a passenger.
        moving.passengerMask = LayerMask.GetMask("Player");
        // The second waypoint is 10 units right of the first, matching the 10 unit trip.
        moving.localWaypoints = new[] { Vector3.zero, new Vector3(10f, 0f) };
        moving.speed = 3f;
        moving.waitTime = 1f;
        moving.easeAmount = 1f;

        // The water spans x 120 to 135 and y 0 to 3 and is turned into an untagged trigger on the
        // Water layer.
        BoxCollider2D water = Solid("Water", new Vector2(Course.Water, 0f), new Vector2(Course.Water + 15f, 3f));
        water.tag = "Untagged";
        water.gameObject.layer = LayerMask.NameToLayer("Water");
        water.isTrigger = true;

        // A ceiling one unit above the ground: only a crawling player passes under it.
        Solid("LowCeiling", new Vector2(Course.LowCeiling, 1f), new Vector2(Course.LowCeiling + 6f, 4f));
    }

    /// <summary>A block of ground whose top edge runs from one point to another.</summary>
    static void Ramp(string name, Vector2 from, Vector2 to, Transform parent)
    {
        // This starts as a zero-sized block at from, which gets Solid's Ground tag and layer. Its
        // size, position and rotation are set below.
        BoxCollider2D box = Solid(name, from, from);
        Vector2 along = to - from;
        // down is a normal of the edge, flipped if it points up, so the block always hangs below
        // the edge. For SlopeUp, along is about (5.20, 3), which gives down about (0.5, -0.87).
        Vector2 down = new Vector2(along.y, -along.x).normalized;
        if (down.y > 0f) down = -down;
        // The box is the edge's length and 1 unit thick, centred half a unit below the edge's
        // midpoint, so its top side lies on the line from from to to. It is turned to the edge's
        // angle: 30° for SlopeUp and -30° for SlopeDown.
        box.size = new Vector2(along.magnitude, 1f);
        box.transform.position = (from + to) * 0.5f + down * 0.5f;
        box.transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(along.y, along.x) * Mathf.Rad2Deg);
        // SetParent keeps the world position and rotation, so parenting under Hill last doesn't
        // move the ramp.
        box.transform.SetParent(parent);
    }

    /// <summary>A block of ground between two corners.</summary>
    static BoxCollider2D Solid(string name, Vector2 min, Vector2 max)
    {
        GameObject block = Make(name, null);
        block.tag = "Ground";
        block.layer = GroundLayer;
        // The centre is the corners' midpoint and the size is their difference, so min is the
        // lower-left corner. For example, (0, 0) and (4, 2) give a 4 by 2 block centred at (2, 1).
        block.transform.position = (min + max) * 0.5f;
        BoxCollider2D box = block.AddComponent<BoxCollider2D>();
        box.size = max - min;
        return box;
    }

    static BoxCollider2D Box(string name, Transform parent, Vector2 size, Vector2 offset, bool trigger)
    {
        BoxCollider2D box = Make(name, parent).AddComponent<BoxCollider2D>();
        box.size = size;
        box.offset = offset;
        box.isTrigger = trigger;
        return box;
    }

    static GameObject[] Objects(string name, Transform parent, int count)
    {
        Transform container = Make(name, parent).transform;
        GameObject[] made = new GameObject[count];
        // Only the children are returned, named name0, name1 and so on under a container named
        // name. The container is reached through any child's parent.
        for (int i = 0; i < count; i++) made[i] = Make(name + i, container);
        return made;
    }

    /// <summary>
    /// Gives each serialized reference field the builder left empty a plain object of its own, named
    /// after the field under the parent: effects, particles, lights, images and labels that the code
    /// only shows, plays or sizes. Arrays get one entry per character.
    /// </summary>
    static void Parts(Component owner, Transform parent, int arrayLength = 0)
    {
        // The loop walks from the owner's own type up through its base types and stops before
        // MonoBehaviour. DeclaredOnly reads each class's fields once, private ones of base classes
        // included. The owner must derive from MonoBehaviour for the walk to stop.
        for (Type t = owner.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // && binds tighter than ||. A field is skipped when it is non-public without
                // SerializeField, or when it has HideInInspector.
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetCustomAttribute<HideInInspector>() != null) continue;
                object value = f.GetValue(owner);
                // For arrays the element type decides, so a Sprite[] field is handled like a
                // Sprite field.
                Type type = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
                if (!Plain(type)) continue;
                // An array is filled only when it is null or empty and a length was given. Each
                // entry is named after the field and its index, e.g. name0 to name3 for a length
                // of 4. An array set by hand stays as it is.
                if (f.FieldType.IsArray && (value == null || ((Array)value).Length == 0) && arrayLength > 0)
                {
                    Array parts = Array.CreateInstance(type, arrayLength);
                    for (int i = 0; i < arrayLength; i++) parts.SetValue(Part(type, f.Name + i, parent), i);
                    f.SetValue(owner, parts);
                }
                else if (!f.FieldType.IsArray && (value == null || (value is UnityEngine.Object o && !o)))
                {
                    f.SetValue(owner, Part(type, f.Name, parent));
                }
            }
        }
    }

    /// <summary>An object, art or a component of the engine or a plug-in: not one of the game's own.</summary>
    static bool Plain(Type type)
    {
        // Only GameObject, Sprite, Material and Component types from GameObject's own assembly
        // pass, so Parts never adds one of the game's own scripts.
        return type == typeof(GameObject) || type == typeof(Sprite) || type == typeof(Material)
            || typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly;
    }

    static object Part(Type type, string name, Transform parent)
    {
        // Sprites and materials are made without an object. Every other type gets a new object
        // named after the field under parent.
        if (type == typeof(Sprite)) return Placeholder(name);
        if (type == typeof(Material)) return new Material(Shader.Find(name));
        GameObject go = Make(name, parent);
        if (type == typeof(GameObject)) return go;
        if (type == typeof(Transform)) return go.transform;
        // A RectTransform replaces the Transform before a Graphic is added. For a RectTransform
        // field, the object's transform, now that RectTransform, is returned instead of a second
        // one being added.
        if (typeof(Graphic).IsAssignableFrom(type) || type == typeof(RectTransform)) go.AddComponent<RectTransform>();
        return type == typeof(RectTransform) ? go.transform : go.AddComponent(type);
    }
}
