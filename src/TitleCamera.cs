/*
 * Spins the title camera about y at rotSpeed degrees per second and scrolls the islands' children
 * sideways in step. Islands that drift past either edge wrap to the other.
 */
using UnityEngine;
using DG.Tweening;

public class TitleCamera : MonoBehaviour
{
    [HideInInspector]
    public float defaultSpeed = 20;
    [HideInInspector]
    public float maxSpeed = 50;
    [SerializeField]
    Animator cloudAnim;
    [SerializeField]
    Transform islands;

    float islandMoveSpeed = 0.45f;

    [HideInInspector]
    public float rotSpeed; // Axis: y
    [HideInInspector]
    public bool controllable;

    public static TitleCamera instance;

    private void Awake()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {
        // A positive rotSpeed turns the camera toward negative y, while the islands below move
        // toward positive x.
        transform.Rotate(new Vector3(0, (Time.deltaTime) * -rotSpeed, 0));
        foreach (Transform child in islands)
        {
            child.localPosition += new Vector3(Time.deltaTime * rotSpeed * islandMoveSpeed, 0, 0);
            // Islands wrap at ±180 × 0.45 = ±81 local x. For example, x = 81.2 jumps to −81 and
            // keeps its y and z.
            if (child.localPosition.x > 180 * islandMoveSpeed)
            {
                child.localPosition = new Vector3(-180 * islandMoveSpeed, child.localPosition.y, child.localPosition.z);
            }
            else if (child.localPosition.x < -180 * islandMoveSpeed)
            {
                child.localPosition = new Vector3(180 * islandMoveSpeed, child.localPosition.y, child.localPosition.z);
            }
        }

        // The cloud animation plays at |rotSpeed| / 20 with a floor of 0.2: 20 gives 1, 50 gives
        // 2.5, and 0 gives 0.2.
        cloudAnim.speed = Mathf.Clamp(Mathf.Abs(rotSpeed / 20), 0.2f, Mathf.Infinity);
        // Mathf.Sign returns 1 for zero, so a stopped camera keeps the clouds on their forward
        // direction.
        cloudAnim.SetFloat("Direction", Mathf.Sign(rotSpeed));
    }
}
