/*
 * Gives the player a free-flying debug movement mode. In debug mode a toggle button switches the
 * mode on and off, and keys choose a flight speed. While the mode is active, Update moves the
 * rigidbody position directly from directional input instead of through velocity.
 */
using UnityEngine;

public class DebugPlayerTools : MonoBehaviour
{
    [SerializeField]
    GameObject fairy;

    float defaultSpeed = 12f;
    float fastSpeed = 25f;
    float veryFastSpeed = 50f;
    float hyperSpeed = 150f;

    bool debugEnabled;
    Player player;
    float moveSpeed;

    void Start()
    {
        moveSpeed = defaultSpeed;
        player = GetComponent<Player>();
    }

    void Update()
    {
        if (LoadPreloadScene.instance && LoadPreloadScene.debugMode)
        {
            // Ignored while the developer console is open; each toggle resets the speed and zeroes
            // velocity.
            if (Input.GetButtonDown("ToggleDebug") && !DeveloperConsole.isOpen)
            {
                debugEnabled = !debugEnabled;
                player.debugEnabled = debugEnabled;
                CameraController.instance.debugEnabled = debugEnabled;
                moveSpeed = defaultSpeed;
                player.velocity.x = 0;
                player.velocity.y = 0;
            }

            if (Input.GetKeyDown(KeyCode.LeftShift))
            {
                moveSpeed = fastSpeed;
            }

            if (Input.GetKeyDown(KeyCode.LeftControl))
            {
                moveSpeed = veryFastSpeed;
            }

            if (Input.GetKeyDown(KeyCode.CapsLock))
            {
                moveSpeed = hyperSpeed;
            }

            if (Input.GetKeyDown(KeyCode.T))
            {
                moveSpeed = defaultSpeed;
            }
        }

        // This check is outside the debug-mode block, so movement continues once enabled. Example:
        // input (1, 0), speed 25 and deltaTime 0.02 give 0.5 units per frame.
        if (debugEnabled)
        {
            Vector2 directionalInput = player.directionalInput;
            player.rb.position += new Vector2(directionalInput.x, directionalInput.y) * moveSpeed * Time.deltaTime;
        }
    }
}
