/*
 * Shows an overlay of frame rate, time scale and the player's collision and slope flags. Start
 * finds the player's controller, starts a frame-rate refresh every 0.1 seconds and hides the
 * panels unless they were shown before. Update rewrites the text each frame, and F1 toggles the
 * panels. Visibility is kept in a static field, so it carries across scenes.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugUI : MonoBehaviour
{
    [SerializeField]
    Text fpsText = null;
    [SerializeField]
    Text slopeAngleText = null;
    [SerializeField]
    Text collisionTextL = null;
    [SerializeField]
    Text collisionTextR = null;
    [SerializeField]
    Text descendingSlope = null;
    [SerializeField]
    Text climbingSlope = null;
    [SerializeField]
    Text timeScale = null;

    [SerializeField]
    GameObject debugUIBG = null;

    [SerializeField]
    GameObject debugUIMain = null;

    Player player;
    Controller2D controller;
    /// <summary>
    /// A static bool defaults to false, so the overlay starts hidden until F1 is pressed.
    /// </summary>
    static bool isEnabled;

    private void Start()
    {
        if (Player.instance)
        {
            player = Player.instance;
            controller = player.controller;
        }

        InvokeRepeating("FramerateCount", 0f, .1f);

        if (!isEnabled)
        {
            SetActive(false);
        }
    }

    void SetActive(bool active)
    {
        debugUIBG.SetActive(active);
        debugUIMain.SetActive(active);
        isEnabled = active;
    }

    string BoolAsString(bool boolean)
    {
        if (!boolean)
            return "false";
        else
            return "true";
    }

    void FramerateCount()
    {
        // Uses the last frame's duration, not an average: a deltaTime of 0.02 shows 50.
        fpsText.text = Mathf.RoundToInt(1.0f / Time.deltaTime).ToString();
    }

    void Update()
    {
        // Without a player the collision fields keep their old text, while the time scale still
        // updates.
        if (controller)
        {
            collisionTextL.text = "Above: " + BoolAsString(controller.collisions.above);
            collisionTextL.text += "\nBelow: " + BoolAsString(controller.collisions.below);

            collisionTextR.text = "Left: " + BoolAsString(controller.collisions.left);
            collisionTextR.text += "\nRight: " + BoolAsString(controller.collisions.right);

            descendingSlope.text = BoolAsString(controller.collisions.descendingSlope);
            climbingSlope.text = BoolAsString(controller.collisions.climbingSlope);
            slopeAngleText.text = player.controller.collisions.slopeAngle.ToString();
        }

        timeScale.text = Time.timeScale.ToString();

        if (Input.GetKeyDown(KeyCode.F1))
        {
            // Toggles from the main panel's state; SetActive also records it in the static flag.
            SetActive(!debugUIMain.activeSelf);
        }
    }
}
