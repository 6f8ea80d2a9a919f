/*
 * Debug fly camera. It moves its parent with the directional input and E/Q. While the right mouse
 * button is held, it pitches itself and yaws the parent, keeping total pitch within ±90.
 */
using UnityEngine;

public class TitleFreeCamera : MonoBehaviour
{
    float xAxisClamp;

    // Start is called before the first frame update
    void Start()
    {
        xAxisClamp = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // The parent carries movement and yaw and this child carries pitch, so yaw turns about
        // world up and stays level.
        transform.parent.Translate(Vector3.forward * PlayerInput.instance.directionalInput.y * Time.deltaTime * 10);
        transform.parent.Translate(Vector3.right * PlayerInput.instance.directionalInput.x * Time.deltaTime * 10);

        if (Input.GetKey(KeyCode.E))
        {
            transform.parent.Translate(Vector3.up * Time.deltaTime * 10);
        }
        else if (Input.GetKey(KeyCode.Q))
        {
            transform.parent.Translate(Vector3.down * Time.deltaTime * 10);
        }

        if (Input.GetMouseButton(1))
        {
            float yRotation = Input.GetAxis("MouseX3D") * (Time.deltaTime * 10);
            float xRotation = Input.GetAxis("MouseY3D") * (Time.deltaTime * 10);

            // Pitch is added up here instead of read from eulerAngles, because those wrap into
            // 0–360 and cannot be compared with ±90 directly.
            xAxisClamp += xRotation;

            if (xAxisClamp > 90)
            {
                xAxisClamp = 90;
                xRotation = 0;
                // Past +90 the frame's pitch is dropped and the x angle is pinned to 270, which is
                // −90 in Unity's 0–360 form and matches the direction of the negated Rotate below.
                ClampXAxisRotationToValue(270);
            }
            else if (xAxisClamp < -90)
            {
                xAxisClamp = -90;
                xRotation = 0;
                // The matching lower limit pins the x angle to 90.
                ClampXAxisRotationToValue(90);
            }

            transform.Rotate(Vector3.right * -xRotation);
            transform.parent.Rotate(Vector3.up * yRotation);
        }
    }

    void ClampXAxisRotationToValue(float value)
    {
        Vector3 eulerRotation = transform.eulerAngles;
        eulerRotation.x = value;
        transform.eulerAngles = eulerRotation;
    }
}
