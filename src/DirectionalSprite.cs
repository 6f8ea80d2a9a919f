/*
 * Shows one of eight sprites according to which 45-degree sector the title camera's yaw falls in.
 */
using UnityEngine;

public class DirectionalSprite : MonoBehaviour
{
    [SerializeField]
    private Sprite[] sprites;
	
	private int[] angles;

	private SpriteRenderer spriteRenderer;

	// Start is called before the first frame update
	private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
        angles = new int[8];
		int angle = 0;
		for (int i = 0; i < angles.Length; i++)
		{
			angles[i] = angle;
			angle += 360/8;
		}
	}

    // Update is called once per frame
    private void Update()
    {
		// For example, yaw 90 gives 247.5, and 247.5/360*8+0.5 = 6, so sprites[6] is shown; yaw 0
		// gives 337.5, which rounds to 8 and wraps to 0. The array therefore needs eight sprites.
		float angle = 360f - TitleCamera.instance.transform.rotation.eulerAngles.y - 22.5f;
		if (angle > 360f)
		{
			angle -= 360f;
		}
		int index = Mathf.RoundToInt(angle / 360f * 8f + 0.5f);
		if (index == 8)
		{
			index = 0;
		}
		spriteRenderer.sprite = sprites[index];
	}
}
