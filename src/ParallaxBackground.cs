/*
 * Moves a strip of child tiles by a fraction of the camera's movement each frame and, while
 * scrolling is on, moves the outermost tile to the opposite end so the strip never runs out. Sky
 * layers skip all of this and just follow the camera. Child order is treated as left to right,
 * with tiles spaced by size. Start takes the first camera position from a ParallaxOption in a
 * parent, so the first frame's movement is measured from that stored point.
 */
using UnityEngine;

/* This should be done with materials with offsets, but nah */
public class ParallaxBackground : MonoBehaviour
{
    public byte size = 32;
    public bool scrolling = true;
    public Vector2 speed;
    public bool isSky;

    private Transform cam;
    private Transform[] layers;
    private int leftIndex;
    private int rightIndex;
    /// <summary>
    /// How close, in world units, the camera may get to the outermost tile before a tile is moved
    /// across.
    /// </summary>
    private float viewZone = 10;
    private Vector2 lastCameraPos;

    private void Start()
    {
        cam = CameraController.instance.transform;
        layers = new Transform[transform.childCount];
        for (int i = 0; i < transform.childCount; i++) layers[i] = transform.GetChild(i);
        leftIndex = 0;
        rightIndex = layers.Length - 1;
        lastCameraPos = GetComponentInParent<ParallaxOption>().storedPosition;
    }

    private void LateUpdate()
    {
        if (isSky)
        {
            transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, 0);
            return;
        }

        var distX = cam.position.x - lastCameraPos.x;
        var distY = cam.position.y - lastCameraPos.y;

        // The layer moves by the camera's movement times speed, so speed.x 0.5 with a 2 unit
        // camera move shifts the layer 1 unit.
        transform.localPosition += new Vector3(distX * speed.x, distY * speed.y);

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

        // Stored after the move so the next frame measures only that frame's camera movement.
        lastCameraPos = cam.position;
    }

    private void ScrollLeft()
    {
        // Puts the rightmost tile size units left of the leftmost and makes it the new left; with
        // 3 tiles, left 0 and right 2 become left 2 and right 1.
        layers[rightIndex].position = new Vector2(layers[leftIndex].position.x - size, transform.position.y);
        leftIndex = rightIndex;
        rightIndex--;
        if (rightIndex < 0)
            rightIndex = layers.Length - 1;
    }

    private void ScrollRight()
    {
        // Mirror of ScrollLeft: with 3 tiles, left 0 and right 2 become right 0 and left 1, with
        // tile 0 placed size units past tile 2.
        layers[leftIndex].position = new Vector2(layers[rightIndex].position.x + size, transform.position.y);
        rightIndex = leftIndex;
        leftIndex++;
        if (leftIndex == layers.Length)
            leftIndex = 0;
    }
}
