/*
 * Shows which key or gamepad button performs a control on a tutorial board, switching every frame
 * between the keyboard and gamepad layouts. Bindings are read from PlayerPrefs keys named after
 * the control plus " Keyboard" or " Gamepad". keyControl and gamepadControl remember the last
 * drawn binding so the board is redrawn only when it changes. Each mode clears the other's cache,
 * so switching devices forces a redraw.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialBoardText : MonoBehaviour
{
    [Header("Control type i.e. \"Attack\"")]
    public string control;

    [Header("Keyboard text area and gamepad image sprite reference")]
    [SerializeField] private Text textfield;
    [SerializeField] private Image gamepadSprite;
    [SerializeField] private Image gamepadSpriteDPAD;

    [Header("Optional - if controls displayed aren't customizable")]
    [SerializeField] private GameObject keycodeContainer;
    [SerializeField] private GameObject WASDObj;
    [SerializeField] private GameObject arrowKeysObj;

    [Header("Optional - write before/after the keyboard text")]
    [SerializeField] [TextArea] private string writeBefore;
    [SerializeField] [TextArea] private string writeAfter;

    [Header("Update according to gamepad controls?")]
    [SerializeField] private bool updateGamepadInRealtime = true;
    [HideInInspector] public bool isVineStab;

    string keyControl;
    string gamepadControl;
    bool usingGamepad;

    void Start()
    {
        if (textfield == null)
        {
            textfield = GetComponent<Text>();
        }
    }

    void SetToKeyboard()
    {
        if (arrowKeysObj != null && WASDObj != null)
        {
            // The fixed WASD layout is set up only when it is not already showing. When both key
            // objects are assigned, keycodeContainer must be assigned too.
            if (!WASDObj.activeSelf)
            {

                WASDObj.SetActive(true);
                arrowKeysObj.SetActive(false);
                keycodeContainer.SetActive(true);

                if (gamepadSprite)
                {
                    gamepadSprite.gameObject.SetActive(false);
                }

                if (gamepadSpriteDPAD)
                {
                    gamepadSpriteDPAD.gameObject.SetActive(false);
                }
            }

            // Clearing the gamepad cache makes SetToGamepad redraw on the next switch.
            gamepadControl = "";
        }
        else
        {
            string controlToWrite = PlayerPrefs.GetString(control + " Keyboard");

            if (controlToWrite != keyControl)
            {
                // The saved key name goes through KeycodeAbbreviator, then writeBefore and
                // writeAfter are put around it.
                string abbreviation = KeycodeAbbreviator.AbbreviateKeycode(controlToWrite);

                textfield.text = writeBefore + abbreviation + writeAfter;
                textfield.gameObject.SetActive(true);
                textfield.enabled = true;

                if (gamepadSprite)
                {
                    gamepadSprite.gameObject.SetActive(false);
                }

                if (gamepadSpriteDPAD)
                {
                    gamepadSpriteDPAD.gameObject.SetActive(false);
                }
            }

            keyControl = controlToWrite;
            gamepadControl = "";
        }
    }

    void SetToGamepad()
    {
        string controlToWrite = PlayerPrefs.GetString(control + " Gamepad");
        // An unparsable or missing binding leaves keyToWrite at the default KeyCode.
        System.Enum.TryParse(controlToWrite, out KeyCode keyToWrite);

        // Boards that are not realtime, and vine stab boards, redraw every frame whatever the
        // cache holds.
        if (controlToWrite != gamepadControl || !updateGamepadInRealtime || isVineStab)
        {
            bool isAttack = control == "Attack";

            // Dpad
            if (gamepadSpriteDPAD && PlayerInput.instance.moveWithDpad)
            {
                gamepadSpriteDPAD.gameObject.SetActive(true);

                if (gamepadSprite)
                {
                    gamepadSprite.gameObject.SetActive(false);
                }
            }
            else
            {
                // Without the DPAD sprite or D-pad movement, gamepadSprite must be assigned.
                gamepadSprite.gameObject.SetActive(true);

                if (gamepadSpriteDPAD)
                {
                    gamepadSpriteDPAD.gameObject.SetActive(false);
                }
            }

            // A label on the board itself is hidden alone, so the board still shows its button and follows the input
            textfield.enabled = false;
            textfield.gameObject.SetActive(textfield.gameObject == gameObject);

            if (updateGamepadInRealtime || (isVineStab && isAttack))
            {
                Sprite buttonSprite = PlayerInput.instance.GetGamepad16xSpriteFromKeycode(keyToWrite);
                gamepadSprite.sprite = buttonSprite;
                gamepadSprite.enabled = true;
            }

            // The Down variant of a vine stab board hides the button image itself.
            if (isVineStab && isAttack == false)
            {
                gamepadSprite.enabled = false;
            }

            if (WASDObj && arrowKeysObj)
            {
                WASDObj.SetActive(false);
                arrowKeysObj.SetActive(false);
                keycodeContainer.SetActive(false);
            }
        }

        // Clearing keyControl forces SetToKeyboard to rewrite the text on the next switch.
        gamepadControl = controlToWrite;
        keyControl = "";
    }

    void Update()
    {
        if (InputControl.instance.UsingGamepad)
        {
            SetToGamepad();
        }
        else
        {
            SetToKeyboard();
        }
    }
}
