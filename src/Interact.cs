/*
 * Shows a keyboard or gamepad interact prompt above this object while the player is within its
 * circle collider's radius, and on the interact input either opens dialogue from the attached
 * DialogueData or enters the attached Door. Update checks the range every frame and calls
 * TriggerEntered or ExitTrigger, and these set or clear canActivate, which gates input handling
 * here and prompt following in LateUpdate. interactInUse blocks a second activation until
 * DialogueEnd or SetInteractInUse clears it. The static instance holds the last object that opened
 * dialogue, so callers elsewhere can reach ShowDialogueFromResponse and DialogueEnd on it.
 */
using UnityEngine;
using UnityEngine.UI;
using MEC;

public class Interact : MonoBehaviour
{
    /// <summary>
    /// Vertical offsets in world units of the prompt above a door or above a dialogue object.
    /// </summary>
    private float heightOverDoor = 0.4f;
    private float heightOverInteractable = 1f;
    [SerializeField] private float customInputKeyHeight;
    /// <summary>
    /// True while this object owns the prompt; set by TriggerEntered and DisplayInput, cleared by
    /// ExitTrigger.
    /// </summary>
    [HideInInspector] public bool canActivate;
    /// <summary>
    /// With a Door, touching the trigger enters the door at once, with no prompt and no button
    /// press.
    /// </summary>
    public bool activateOnTriggerEnter;
    private bool isDialogue;
    private bool interactInUse;
    /// <summary>
    /// Holds the Time.time stamp set by DialogueEnd; Update requires more than 0.01 s past it
    /// before opening dialogue again, so a press made as dialogue closes does not restart it.
    /// </summary>
    private float timeSinceDialogueEnded;

    private LayerMask playerMask;

    private DialogueData dialogueData;
    private Door door;

    private GameObject keyboardInteractButton;
    private Text keyboardInputText;
    private CircleCollider2D circle;
    private GameObject gamepadInteractButton;
    private GameObject gamepadUp;
    private SpriteRenderer gamepadSprite;

    public static Interact instance;

    /// <summary>
    /// Takes the shared prompt objects from LevelUIMain.instance, so that singleton must exist
    /// before this runs; every Interact moves and toggles the same prompt objects.
    /// </summary>
    private void Awake()
    {
        circle = GetComponent<CircleCollider2D>();
        dialogueData = GetComponent<DialogueData>();
        door = GetComponent<Door>();
       
        keyboardInteractButton = LevelUIMain.instance.keyboardInteractButton;
        keyboardInputText = keyboardInteractButton.GetComponentInChildren<Text>();
        gamepadInteractButton = LevelUIMain.instance.gamepadInteractButton;
        gamepadUp = LevelUIMain.instance.gamepadUpButton;
        gamepadSprite = gamepadInteractButton.GetComponent<SpriteRenderer>();

        playerMask = LayerMask.GetMask("Player");
        // customInputKeyHeight is added only here, so it shifts door prompts and never
        // heightOverInteractable.
        heightOverDoor += customInputKeyHeight;
    }

    /// <summary>
    /// Serves both doors and dialogue: it refuses while an interaction is in progress, while
    /// slamming (unless activateOnTriggerEnter) or just after a slam landing, and otherwise
    /// requires the player to be grounded.
    /// </summary>
    bool DoorConditions()
    {
        if (interactInUse)
            return false;

        if ((Player.instance.slamming && !activateOnTriggerEnter) || Player.instance.justLandedFromSlam)
            return false;

        return Player.instance.controller.collisions.below;
    }

    /// <summary>
    /// Compares squared distances to skip a square root, measuring from this transform's position
    /// with circle.radius as set; e.g. radius 2 is in range below a squared distance of 4.
    /// </summary>
    bool PlayerInRange()
    {
        if ((transform.position - Player.instance.transform.position).sqrMagnitude < circle.radius * circle.radius)
            return true;

        return false;
    }

    void Update()
    {
        // At or below the character-swap slow-motion timescale, nothing runs, so prompts neither
        // appear nor disappear and no input is read.
        if (Time.timeScale <= CharacterSwapUI.slowmoTimescale)
        {
            return;
        }

        // Range is polled here instead of relying on trigger events; without a CircleCollider2D,
        // canActivate changes only through OnTriggerEnter2D or the public TriggerEntered,
        // DisplayInput and DialogueEnd.
        if (circle)
        {
            if (PlayerInRange())
            {
                TriggerEntered();
            }
            else
            {
                ExitTrigger();
            }
        }

        if (canActivate && !PlayerInput.instance.inputDisabled)
        {
            if (!Player.instance.controller.collisions.below)
                return;
            if (Player.instance.dead || Player.instance.sliding)
                return;
            if (dialogueData != null)
            {
                // DoorConditions also gates dialogue, so talking needs a grounded player outside a
                // slam; dialogue passes false to CheckInteractInput where doors pass true.
                if (DoorConditions() && PlayerInput.instance.CheckInteractInput(false) && canActivate && (Time.time - timeSinceDialogueEnded > 0.01f))
                {
                    // While DialogueManager reports gamepadAxis the press is ignored and no state
                    // changes.
                    if (DialogueManager.instance.gamepadAxis)
                        return;
                    instance = this;
                    interactInUse = true;
                    // An empty responseTree shows the first dialogue with no responses;
                    // dialogueTree needs at least one entry.
                    string[] responses = dialogueData.responseTree.Length > 0 ? dialogueData.responseTree[0].responses : null;
                    // Turns the player toward this object: a player to its right faces -1.
                    Player.instance.faceDirection = ((Player.instance.transform.position.x > transform.position.x) ? -1 : 1);
                    DialogueManager.instance.ShowDialogue(dialogueData.dialogueTree[0].dialogue, responses, dialogueData.dialogueTree[0].actionToFireAfterDialogue);
                    if (dialogueData.bubbleArrow)
                    {
                        DialogueManager.instance.SetArrowPosition(transform.position.x);
                    }
                    keyboardInteractButton.SetActive(false);
                    gamepadInteractButton.SetActive(false);
                }
            }
            else if (door != null && !activateOnTriggerEnter)
            {
                // Reached only by doors without activateOnTriggerEnter; EnterDoor is called here
                // with no argument, where the trigger path passes true.
                if (PlayerInput.instance.CheckInteractInput(true) && canActivate && DoorConditions())
                {
                    interactInUse = true;
                    keyboardInteractButton.SetActive(false);
                    gamepadUp.SetActive(false);
                    door.EnterDoor();
                }
            }
        }
    }

    /// <summary>
    /// Runs after Update each frame while canActivate holds, sliding the prompt parents
    /// horizontally onto this object's x.
    /// </summary>
    void LateUpdate()
    {
        if (canActivate)
        {
            Vector3 keyboardPos = keyboardInteractButton.transform.parent.transform.position;
            keyboardInteractButton.transform.parent.transform.position = new Vector3(transform.position.x, keyboardPos.y, keyboardPos.z);

            Vector3 gamepadPos = gamepadInteractButton.transform.parent.transform.position;
            gamepadInteractButton.transform.parent.transform.position = new Vector3(transform.position.x, gamepadPos.y, gamepadPos.z);
        }
    }


    /// <summary>
    /// dialogueNum indexes both trees: past the end of responseTree the dialogue is shown with no
    /// responses, but dialogueNum must still be a valid dialogueTree index. E.g. with 2 response
    /// sets, 2 shows dialogueTree[2] with no responses.
    /// </summary>
    public void ShowDialogueFromResponse(int dialogueNum)
    {
        if (dialogueNum < dialogueData.responseTree.Length)
        {
            DialogueManager.instance.ShowDialogue(dialogueData.dialogueTree[dialogueNum].dialogue, dialogueData.responseTree[dialogueNum].responses, dialogueData.dialogueTree[dialogueNum].actionToFireAfterDialogue);
        }
        else
        {
            DialogueManager.instance.ShowDialogue(dialogueData.dialogueTree[dialogueNum].dialogue, null, dialogueData.dialogueTree[dialogueNum].actionToFireAfterDialogue);
        }
    }

    /// <summary>
    /// Called with no argument, it clears interactInUse, which DialogueEnd relies on.
    /// </summary>
    public void SetInteractInUse(bool inUse = false)
    {
        interactInUse = inUse;
    }

    /// <summary>
    /// The timestamp blocks an instant restart, clearing interactInUse lets DoorConditions pass
    /// again, and DisplayInput restores the prompt with canActivate true even if the player left;
    /// the next range check in Update hides it again.
    /// </summary>
    public void DialogueEnd()
    {
        timeSinceDialogueEnded = Time.time;
        SetInteractInUse();
        DisplayInput();
    }

    /// <summary>
    /// Sets canActivate and shows one prompt style: gamepad users get the up prompt for doors or
    /// the interact sprite for dialogue, keyboard users get child 0 for doors or child 1 with the
    /// bound key text for dialogue.
    /// </summary>
    public void DisplayInput()
    {
        canActivate = true;

        if (InputControl.instance.UsingGamepad)
        {
            if (door != null)
            {
                keyboardInteractButton.SetActive(false);
                gamepadInteractButton.SetActive(false);
                gamepadUp.SetActive(true);
                gamepadInteractButton.transform.parent.transform.position = transform.position + new Vector3(0, heightOverDoor, 0);
            }
            else
            {
                gamepadInteractButton.transform.parent.transform.position = transform.position + new Vector3(0, heightOverInteractable, 0);
                // The dictionary must hold the bound gamepad interact control, or this throws
                // KeyNotFoundException.
                gamepadSprite.sprite = PlayerInput.instance.keyCodeSprite16xDic[PlayerInput.instance.gamepadControls.interact];
                keyboardInteractButton.SetActive(false);
                gamepadInteractButton.SetActive(true);
                gamepadUp.SetActive(false);
            }
        }
        else
        {
            if (door != null)
            {
                keyboardInteractButton.transform.parent.transform.position = transform.position + new Vector3(0, heightOverDoor, 0);
                keyboardInteractButton.transform.GetChild(0).gameObject.SetActive(true);
                keyboardInteractButton.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                string keysToShow = PlayerInput.instance.keyboardControls.interact.ToString();
                // Shows the keyboard binding's ToString inside parentheses.
                keyboardInputText.text = "(" + keysToShow + ")";
                keyboardInteractButton.transform.GetChild(1).gameObject.SetActive(true);
                keyboardInteractButton.transform.GetChild(0).gameObject.SetActive(false);
                keyboardInteractButton.transform.parent.transform.position = transform.position + new Vector3(0, heightOverInteractable, 0);
            }
            gamepadInteractButton.SetActive(false);
            keyboardInteractButton.SetActive(true);
            gamepadUp.SetActive(false);
        }
    }

    /// <summary>
    /// Acts only when going from active to inactive, so frames out of range don't keep hiding
    /// shared prompts that another Interact may be showing.
    /// </summary>
    void ExitTrigger()
    {
        if (canActivate)
        {
            keyboardInteractButton.SetActive(false);
            gamepadInteractButton.SetActive(false);
            gamepadUp.SetActive(false);
            canActivate = false;
        }
    }

    /// <summary>
    /// Only trigger-entry objects react to contact here; all others rely on the range polling in
    /// Update.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.CompareTag("Player"))
        {
            if (activateOnTriggerEnter)
            {
                TriggerEntered();
            }
        }
    }

    /// <summary>
    /// Does nothing while already active. For activateOnTriggerEnter it enters the door whenever
    /// DoorConditions pass and never sets canActivate, so repeated calls are stopped only by
    /// interactInUse. Otherwise it activates and shows the prompt, unless input is disabled, which
    /// leaves canActivate true with no prompt visible.
    /// </summary>
    public void TriggerEntered()
    {
        if (!canActivate)
        {
            if (activateOnTriggerEnter)
            {
                if (door && DoorConditions())
                {
                    interactInUse = true;
                    door.EnterDoor(true);
                }
            }
            else
            {
                canActivate = true;
                if (!PlayerInput.instance.inputDisabled)
                {
                    DisplayInput();
                }
            }
        }
    }
}
