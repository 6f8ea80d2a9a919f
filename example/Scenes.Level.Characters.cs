// The characters' stations on the level course (x 300 to 400): a tutorial sign with its boards, a
// wall for Banana's wall jumps, an enemy for Azura's homing attack, two character-lock barriers
// under their BarrierManager and a ceiling, and a tutorial ghost of each kind with its board.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    public static partial class Course
    {
        public const float TutorialSign = 300f, WallJumpWall = 320f, HomingTarget = 335f,
            LockBarrier = 350f, UnlockBarrier = 360f, TutorialGhosts = 370f;
    }

    static partial void CharacterStations()
    {
        // A sign that bobs until the player stands by it, with a board for the jump key.
        InteractPrompt(SceneManager.GetActiveScene().GetRootGameObjects().Select(o => o.GetComponent<LevelUIMain>()).First(ui => ui));
        GameObject post = Make("TutorialSignPost", null);
        post.transform.position = new Vector3(Course.TutorialSign, 1f);
        CircleCollider2D range = post.AddComponent<CircleCollider2D>();
        range.radius = 2f;
        range.isTrigger = true;
        post.AddComponent<Interact>();
        Make("Sign", post.transform).AddComponent<SpriteRenderer>().gameObject.AddComponent<TutorialSign>();
        Board("JumpBoard", new Vector3(Course.TutorialSign + 3f, 2f), "Jump");
        // A board of the move keys (WASD; its arrows stay hidden) that shows the jump button on a
        // gamepad, its label under it, so that hiding the label leaves the board.
        TutorialBoardText move = Board("MoveBoard", new Vector3(Course.TutorialSign + 6f, 2f), "Jump");
        Set(move, "textfield", Make("Label", move.transform).AddComponent<Text>());
        GameObject keys = Make("Keys", move.transform), wasd = Make("WASD", keys.transform);
        wasd.SetActive(false);
        Set(move, "keycodeContainer", keys);
        Set(move, "WASDObj", wasd);
        Set(move, "arrowKeysObj", Make("Arrows", keys.transform));

        // A wall hanging from y 2 to 10: the player runs under it, Banana slides down it and jumps off.
        Solid("WallJumpWall", new Vector2(Course.WallJumpWall, 2f), new Vector2(Course.WallJumpWall + 1f, 10f));

        // An enemy hovering within a jump's reach, for the homing attack.
        GameObject enemy = Make("HomingTarget", null);
        enemy.layer = LayerMask.NameToLayer("Enemies");
        enemy.transform.position = new Vector3(Course.HomingTarget, 3.5f);
        enemy.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        BoxCollider2D body = enemy.AddComponent<BoxCollider2D>();
        body.isTrigger = true;
        enemy.AddComponent<Controller2D>();
        GameObject look = Make("Sprite", enemy.transform);
        look.AddComponent<SpriteRenderer>().sprite = Placeholder("HomingTarget");
        look.AddComponent<Animator>();
        Enemy target = enemy.AddComponent<Enemy>();
        target.hasGravity = false;
        target.mainCollision = body;
        Parts(target, enemy.transform);
        Set(enemy.AddComponent<DamageTrigger>(), "checkTrigger", false);

        // Going right past the first barrier makes the player Cardinal and locks swapping; past the
        // second, swapping is free again.
        // A barrier reaches up to the ceiling above it.
        Solid("BarrierCeiling", new Vector2(Course.LockBarrier - 1f, 12f), new Vector2(Course.UnlockBarrier + 1f, 13f));
        GameObject barriers = Make("BarrierManager", null);
        barriers.AddComponent<BarrierManager>();
        Barrier(barriers.transform, Course.LockBarrier, Character.None, Character.Cardinal);
        Barrier(barriers.transform, Course.UnlockBarrier, Character.Cardinal, Character.None);

        // The ghosts, each with the board of its move, above the ground; the parasol stab's board
        // follows the vine-stab setting.
        var ghosts = new (System.Type type, string control)[]
        {
            (typeof(TutorialGhost_DoubleJump), "Jump"), (typeof(TutorialGhost_Dash), "Jump"),
            (typeof(TutorialGhost_PistachioStab), "Attack"), (typeof(TutorialGhost_UnderwaterDash), "Attack"),
            (typeof(TutorialGhost_Combine1), "ActivateSwap"), (typeof(TutorialGhost_Combine2), "ActivateSwap"),
            (typeof(TutorialGhost_Combine3), "ActivateSwap"), (typeof(TutorialGhost_Combine4), "ActivateSwap"),
        };
        // A demo that ends at a fixed point of its level starts where that end brings it back, in the air.
        var places = new System.Collections.Generic.Dictionary<System.Type, Vector3>
        {
            { typeof(TutorialGhost_PistachioStab), new Vector3(-24f, 175f) },
            { typeof(TutorialGhost_Combine1), new Vector3(452.5f, 27.3f) },
            { typeof(TutorialGhost_Combine3), new Vector3(524f, 48f) },
            { typeof(TutorialGhost_Combine4), new Vector3(203f, 248f) },
        };
        for (int i = 0; i < ghosts.Length; i++)
        {
            if (!places.TryGetValue(ghosts[i].type, out Vector3 at)) at = new Vector3(Course.TutorialGhosts + i * 3f, 5f);
            Ghost(ghosts[i].type, at);
            TutorialBoardText board = Board(ghosts[i].type.Name + "Board", at + Vector3.down * 2f, ghosts[i].control);
            if (ghosts[i].type == typeof(TutorialGhost_PistachioStab))
                Set(board.gameObject.AddComponent<TutorialBoardPistachioVineStab>(), "down", Make("Down", board.transform));
        }
    }

    /// <summary>The shared interact prompts that every Interact moves and shows, unless the level UI has them (the keyboard one shown: Interact finds its label at Awake).</summary>
    static void InteractPrompt(LevelUIMain ui)
    {
        if (ui.keyboardInteractButton != null) return;
        Transform world = ui.worldCanvas.transform;
        ui.keyboardInteractButton = Make("KeyboardInteract", Make("KeyboardPrompt", world).transform);
        Make("Door", ui.keyboardInteractButton.transform);
        Make("Text", ui.keyboardInteractButton.transform).AddComponent<Text>();
        Transform gamepad = Make("GamepadPrompt", world).transform;
        ui.gamepadInteractButton = Make("GamepadInteract", gamepad);
        ui.gamepadInteractButton.AddComponent<SpriteRenderer>();
        ui.gamepadInteractButton.SetActive(false);
        ui.gamepadUpButton = Make("GamepadUp", gamepad);
        ui.gamepadUpButton.SetActive(false);
    }

    /// <summary>A board showing the key or button bound to a control.</summary>
    static TutorialBoardText Board(string name, Vector3 position, string control)
    {
        GameObject board = Make(name, null);
        board.transform.position = position;
        board.AddComponent<Text>();
        TutorialBoardText text = board.AddComponent<TutorialBoardText>();
        text.control = control;
        Set(text, "gamepadSprite", Make("GamepadButton", board.transform).AddComponent<Image>());
        return text;
    }

    /// <summary>A translucent ghost playing a move: a sprite with an Animator for each body and effect it drives.</summary>
    static void Ghost(System.Type type, Vector3 position)
    {
        GameObject ghost = Make(type.Name, null);
        ghost.transform.position = position;
        Component demo = ghost.AddComponent(type);
        Parts(demo, ghost.transform);
        foreach (Animator part in ghost.GetComponentsInChildren<Animator>(true)) part.gameObject.AddComponent<SpriteRenderer>();
        FieldInfo pow = type.GetField("pow", BindingFlags.Instance | BindingFlags.NonPublic);
        if (pow != null)
        {
            GameObject prefab = (GameObject)pow.GetValue(demo);
            prefab.AddComponent<SpriteRenderer>();
            prefab.SetActive(false);
        }
    }

    /// <summary>A character-lock barrier standing on the ground, with a part for each character and for none.</summary>
    static void Barrier(Transform manager, float x, Character left, Character right)
    {
        GameObject barrier = Make("CharacterLockBarrier" + x, manager);
        barrier.transform.position = new Vector3(x, 1f);
        barrier.AddComponent<BoxCollider2D>().isTrigger = true;
        Make("Barriers", barrier.transform);
        Make("Bottom", barrier.transform).AddComponent<SpriteRenderer>();
        CharacterLockBarrier lockBarrier = barrier.AddComponent<CharacterLockBarrier>();
        lockBarrier.characterLeft = left;
        lockBarrier.characterRight = right;
        Set(lockBarrier, "groundLayer", (LayerMask)LayerMask.GetMask("Ground"));
        Set(lockBarrier, "spriteMask", Make("SpriteMask", barrier.transform).transform);
        Set(lockBarrier, "whiteFade", Make("WhiteFade", barrier.transform).AddComponent<SpriteRenderer>());
        GameObject[] parts = Objects("Part", barrier.transform, 5);
        foreach (GameObject part in parts) part.AddComponent<SpriteRenderer>();
        parts[0].transform.parent.gameObject.SetActive(false);
        Set(lockBarrier, "barrierParts", parts);
    }
}
