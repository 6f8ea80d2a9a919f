/*
 * Tracks whether the player is driving the UI with mouse and keyboard or with a gamepad, and keeps
 * the EventSystem selection and cursor visibility in step with that mode. OnGUI switches the mode
 * when the other kind of device gives input. Update clears a selection made during gamepad use
 * once gamepad mode ends, and LateUpdate sets the cursor. Start reads the saved gamepad option and
 * takes the EventSystem from the same GameObject, so the methods that use eventSystem depend on
 * Start having run first. The first instance is kept in the static field, and any later copy
 * destroys its GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputControl : MonoBehaviour {
  EventSystem eventSystem;

  // ********************************************************************
  // EVENTS
  // ********************************************************************
  private void OnGUI() {
    // OnGUI can run several times per frame, once per GUI event, and each call only checks for a
    // switch away from the current mode.
    switch (m_State) {
      case eInputState.MouseKeyboard: {
        // While gamepadEnabled is false this never passes, because isControllerInput returns false
        // at once.
        if (isControllerInput()) {
          m_State = eInputState.Controller;

          // cant do this with no controller attached
          if (gamepadButton != null) {
            eventSystem.SetSelectedGameObject(gamepadButton);
          }

          Debug.Log("JoyStick being used: " + Input.GetJoystickNames()[0]);
        }
        break;
      }
      case eInputState.Controller: {
        if (isMouseKeyboard()) {
          m_State = eInputState.MouseKeyboard;
          // Clearing the selection stops a highlighted button from staying selected while the
          // mouse is in use.
          eventSystem.SetSelectedGameObject(null);
          Debug.Log("Mouse & Keyboard being used");
        }
        break;
      }
    }
  }

  /// <summary>
  /// Stores the button to select on the next switch to Controller, and also selects it now if the
  /// gamepad is already in use.
  /// </summary>
  public void SetGamepadButton(GameObject button) {
    gamepadButton = button;
    if (UsingGamepad) {
      eventSystem.SetSelectedGameObject(button);
    }
  }

  /// <summary>
  /// Unlike SetGamepadButton, this does not remember the button, so it is not reselected on a later
  /// switch to Controller.
  /// </summary>
  public void SetSelection(GameObject button) {
    if (UsingGamepad) {
      eventSystem.SetSelectedGameObject(button);
    }
  }

  public eInputState GetInputState() {
    return m_State;
  }

  // ********************************************************************
  // MEMBERS
  // ********************************************************************
  public enum eInputState {
    MouseKeyboard,
    Controller
  }

  // ********************************************************************
  // MEMBER VARIABLES
  // ********************************************************************
  public static InputControl instance;
  public GameObject gamepadButton;
  public bool gamepadEnabled;
  public bool vineStabDown;

  /// <summary>
  /// True while the EventSystem holds a selection made during gamepad use, so Update clears that
  /// selection only once after gamepad mode ends.
  /// </summary>
  bool gamepadSelection = false;

  /// <summary>
  /// Starts as MouseKeyboard, the enum's first value.
  /// </summary>
  eInputState m_State;

  public bool UsingGamepad {
    // Both must hold: in Controller mode with gamepadEnabled false, this still reads as not using
    // the gamepad.
    get { return gamepadEnabled && m_State == eInputState.Controller; }
  }

  // ********************************************************************
  // UNITY FUNCTIONS
  // ********************************************************************
  private void Start() {
    //===========================================================
    // Singleton
    //===========================================================
    if (instance == null) {
      instance = this;
    }
    else {
      Destroy(gameObject);
      return;
    }

    // PlayerPrefs.GetInt returns 0 for a missing key, so both options stay off until they are
    // stored as 1.
    gamepadEnabled = PlayerPrefs.GetInt("GamepadEnabled") == 1;
    vineStabDown = PlayerPrefs.GetInt("VineStabDown") == 1;
    eventSystem = GetComponent<EventSystem>();
  }

  // ********************************************************************
  // INPUT DETECTION
  // ********************************************************************
  //=============================================================
  // isMouseKeyboard
  //=============================================================
  bool isMouseKeyboard() {
    //if this is called the OnGUI function is already detecting mouse or keyboard input, so it's either a keyboard or mouse
    if (Event.current.isKey || Event.current.isMouse) {
      return true;
    }
    else if (Input.GetAxis("MouseX") != 0 || Input.GetAxis("MouseY") != 0) {
      return true;
    }

    return false;
  }

  //=============================================================
  // isControllerInput
  //=============================================================
  bool isControllerInput() {
    if (!gamepadEnabled)
      return false;

    // A press of joystick buttons 0 through 19 counts as controller input.
    if (Input.GetKey(KeyCode.JoystickButton0) || Input.GetKey(KeyCode.JoystickButton1) || Input.GetKey(KeyCode.JoystickButton2)
      || Input.GetKey(KeyCode.JoystickButton3) || Input.GetKey(KeyCode.JoystickButton4) || Input.GetKey(KeyCode.JoystickButton5)
      || Input.GetKey(KeyCode.JoystickButton6) || Input.GetKey(KeyCode.JoystickButton7) || Input.GetKey(KeyCode.JoystickButton8)
      || Input.GetKey(KeyCode.JoystickButton9) || Input.GetKey(KeyCode.JoystickButton10) || Input.GetKey(KeyCode.JoystickButton11)
      || Input.GetKey(KeyCode.JoystickButton12) || Input.GetKey(KeyCode.JoystickButton13) || Input.GetKey(KeyCode.JoystickButton14)
      || Input.GetKey(KeyCode.JoystickButton15) || Input.GetKey(KeyCode.JoystickButton16) || Input.GetKey(KeyCode.JoystickButton17)
      || Input.GetKey(KeyCode.JoystickButton18) || Input.GetKey(KeyCode.JoystickButton19)) {
      return true;
    }

    // Each axis must pass 0.2 in magnitude, so a stick resting at 0.1 is ignored while 0.25
    // switches the mode.
    if (Mathf.Abs(Input.GetAxis("Horizontal")) > 0.2f || Mathf.Abs(Input.GetAxis("Vertical")) > 0.2f
      || Mathf.Abs(Input.GetAxis("GamepadRT")) > 0.2f || Mathf.Abs(Input.GetAxis("GamepadLT")) > 0.2f
      || Mathf.Abs(Input.GetAxis("RightThumbstickX")) > 0.2f || Mathf.Abs(Input.GetAxis("RightThumbstickY")) > 0.2f
      || Mathf.Abs(Input.GetAxis("DPadX")) > 0.2f || Mathf.Abs(Input.GetAxis("DPadY")) > 0.2f) {
      return true;
    }

    return false;
  }

  //=============================================================
  // Update
  //=============================================================
  private void Update() {
    // After gamepad mode ends the selection is cleared once and the flag reset, so a later
    // selection made with the mouse is left alone.
    if (!UsingGamepad && gamepadSelection) {
      eventSystem.SetSelectedGameObject(null);
      gamepadSelection = false;
      return;
    }

    if (UsingGamepad) {
      if (eventSystem.currentSelectedGameObject == null) {
        gamepadSelection = false;
      }
      else {
        gamepadSelection = true;
      }
    }
  }

  /// <summary>
  /// When a LevelUIMain instance exists, its cinematicUI flag alone decides visibility and the
  /// input mode is ignored; otherwise the cursor hides while the gamepad is in use.
  /// </summary>
  private void LateUpdate() {
    if (LevelUIMain.instance) {
      Cursor.visible = !LevelUIMain.instance.cinematicUI;
    }
    else {
      Cursor.visible = !UsingGamepad;
    }
  }
}
