/*
 * Lets the player steer the title camera's spin once TitleCamera.controllable is set. In debug
 * mode, L detaches a free debug camera or puts it back.
 */
using UnityEngine;
using DG.Tweening;

public class TitleCameraController : MonoBehaviour
{
    TitleCamera cam;

    [SerializeField]
    GameObject debugCamera;
    bool debugEnabled;

    float minSpeed = 10;

    // Start is called before the first frame update
    void Start()
    {
        cam = TitleCamera.instance;
    }

    // Update is called once per frame
    void Update()
    {
        // An open developer console blocks both steering and the debug toggle.
        if (DeveloperConsole.isOpen) { return; }

        if (cam.controllable && debugEnabled == false)
        {
            float axis;
            if (InputControl.instance.UsingGamepad)
            {
                axis = Input.GetAxisRaw("RightThumbstickX");
            }
            else
            {
                axis = PlayerInput.instance.directionalInput.x;
            }
            
            // The axis is added once per frame and is not scaled by deltaTime, so the spin changes
            // faster at higher frame rates. It is capped at ±maxSpeed (50).
            cam.rotSpeed = Mathf.Clamp(cam.rotSpeed + axis, -cam.maxSpeed, cam.maxSpeed);

            // With no input, a spin slower than 10 is pushed up to 10 in its current direction.
            // For example, 3 becomes 10 and −4 becomes −10, and 0 becomes 10 because Sign(0) is 1.
            if (axis == 0 && Mathf.Abs(cam.rotSpeed) < minSpeed)
            {
                cam.rotSpeed = minSpeed * Mathf.Sign(cam.rotSpeed);
            }
        }

        if (LoadPreloadScene.debugMode)
        {
            if (Input.GetKeyDown(KeyCode.L))
            {
                debugCamera.SetActive(!debugCamera.activeInHierarchy);
                debugEnabled = debugCamera.activeInHierarchy;
                if (debugEnabled)
                {
                    // Unparenting lets the debug camera fly on its own without following the
                    // spinning rig.
                    debugCamera.transform.SetParent(null);
                }
                else
                {
                    // Reattaching under the rig's first child and zeroing the local pose of both
                    // the camera and its first child snaps it back onto the spinning view.
                    debugCamera.transform.SetParent(transform.GetChild(0));
                    debugCamera.transform.localPosition = Vector3.zero;
                    debugCamera.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    debugCamera.transform.GetChild(0).localPosition = Vector3.zero;
                    debugCamera.transform.GetChild(0).localRotation = Quaternion.Euler(0, 0, 0);
                }
            }
        }
    }
}
