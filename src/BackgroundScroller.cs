/*
 * Builds a looping, optionally parallaxing background from this object's child layers. Start
 * gathers the children in order, records the camera position and places the root at startX and a
 * chosen height. Each LateUpdate reapplies that height, shifts the root by the camera's movement
 * times the parallax speeds, and moves the layer at one end to the other end when the camera gets
 * near an edge. The static instance and backgroundHeight are shared by every scroller, so the last
 * one to run Start becomes the instance.
 */
using UnityEngine;

public class BackgroundScroller : MonoBehaviour
{
    /// <summary>
    /// When the camera is within this many units of the outermost layer's x, that end gets
    /// recycled.
    /// </summary>
    private float viewZone = 10;

    public bool scrolling, paralax, verticalParalax;

    public float backgroundSize;

    public float paralaxSpeed;
    public float paralaxSpeedY;

    private Transform[] layers;
    private int leftIndex;
    private int rightIndex;

    private float lastCameraX;
    private float lastCameraY;

    public static BackgroundScroller instance;

    /// <summary>
    /// Shared by all scrollers: while it is still 0, the next scroller to run Start sets it to its
    /// own local y.
    /// </summary>
    public static float backgroundHeight;
    public bool ignoreBackgroundHeight;
    public bool ignoreMainHeight;

    public float startX;
    private float height;

	void Start()
    {
        instance = this;

        if (backgroundHeight == 0)
        {
            backgroundHeight = transform.localPosition.y;
        }

        Transform cam = CameraController.instance.transform;

        lastCameraX = cam.localPosition.x;
        lastCameraY = cam.localPosition.y;

        layers = new Transform[transform.childCount];

        for ( int i = 0; i < transform.childCount; i++)
        {
            layers[i] = transform.GetChild(i);
        }

        leftIndex = 0;
        // Children are treated as ordered left to right; with three layers, leftIndex is 0 and
        // rightIndex is 2.
        rightIndex = layers.Length - 1;

        // Zero counts as unset, so a scroller placed at x 0 starts at the camera's x instead.
        if (startX == 0)
        {
            startX = cam.position.x;
        }

        height = ignoreBackgroundHeight ? transform.localPosition.y : backgroundHeight;

        transform.localPosition = new Vector3(startX, height);
	}

    public void ResetHeight()
    {
        // Makes the camera's current y the new baseline, so the next vertical parallax delta
        // starts from zero.
        lastCameraY = CameraController.instance.transform.position.y;
        height = 0;
    }
	
	void LateUpdate()
    {
        // Adopts the main background's height only when it is nonzero, so a zero height there
        // leaves this one unchanged.
        if (!ignoreMainHeight && ignoreBackgroundHeight && Mathf.Abs(BackgroundMain.instance.height) > 0)
        {
            height = BackgroundMain.instance.height;
        }

        transform.localPosition = new Vector2(transform.localPosition.x, height);

        Transform cam = CameraController.instance.transform;

        if (paralax)
        {
            // If the camera moves 2 units and paralaxSpeed is 0.5, the background moves 1 unit the
            // same way and seems to drift at half speed.
            float deltaX = cam.position.x - lastCameraX;

            transform.localPosition += Vector3.right * (deltaX * paralaxSpeed);

            lastCameraX = cam.position.x;
        }

        if (verticalParalax)
        {
            float deltaY = cam.position.y - lastCameraY;

            transform.localPosition += Vector3.up * (deltaY * paralaxSpeedY);

            lastCameraY = cam.position.y;

            // Stored so the height reapplied at the top of the next LateUpdate keeps the vertical
            // parallax offset.
            height = transform.localPosition.y;

        }

        if (scrolling)
        {
            if (cam.position.x < layers[leftIndex].transform.position.x + viewZone)
            {
                ScrollLeft();
            }

            if (cam.position.x > layers[rightIndex].transform.position.x - viewZone)
            {
                ScrollRight();
            }
        }
	}

    private void ScrollLeft()
    {
        // Puts the rightmost layer one backgroundSize left of the leftmost one. With three layers,
        // left 0 and right 2 become left 2 and right 1, and the decrement wraps below zero.
        layers[rightIndex].position = new Vector2(layers[leftIndex].position.x - backgroundSize, transform.position.y);
        leftIndex = rightIndex;
        rightIndex--;
        if (rightIndex < 0)
        {
            rightIndex = layers.Length - 1;
        }
    }

    private void ScrollRight()
    {
        // Mirrors ScrollLeft. Left 0 and right 2 become right 0 and left 1, and leftIndex wraps
        // back to 0 after the last layer.
        layers[leftIndex].position = new Vector2(layers[rightIndex].position.x + backgroundSize, transform.position.y);
        rightIndex = leftIndex;
        leftIndex++;
        if (leftIndex == layers.Length)
        {
            leftIndex = 0;
        }
    }
}
