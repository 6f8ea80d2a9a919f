/*
 * Camera-bounds switch placed across a passage. When something leaves its trigger, CheckIfUpdate
 * waits until the player is more than 2 units away horizontally. If the player is then on the side
 * given by direction, the camera takes this trigger's bounds and its old bounds are kept.
 * Otherwise the kept bounds go back to the camera.
 */
using System.Collections;
using UnityEngine;

public class UpdateCameraBounds : MonoBehaviour
{
	public Vector2 topLeft;
	public Vector2 bottomRight;

	[SerializeField]
	int direction = 1;

	Vector2 thisTopLeft;
	Vector2 thisBottomRight;
	Vector2 camTopLeft;
	Vector2 camBottomRight;

	CameraController cam;
	bool used;

	void Start()
	{
		thisTopLeft = topLeft;
		thisBottomRight = bottomRight;
		cam = CameraController.instance;
	}

	public void SetBounds(Vector2[] newBounds)
	{
		// Moving topLeft by more than one unit flips which side counts as entering.
		if((newBounds[0] - topLeft).magnitude > 1)
			direction = -direction;

		topLeft = newBounds[0];
		bottomRight = newBounds[1];
		thisTopLeft = topLeft;
		thisBottomRight = bottomRight;
	}

	IEnumerator CheckIfUpdate()
	{
		while(Mathf.Abs(Player.instance.transform.position.x - transform.position.x) <= 2)
			yield return null;

		if(Mathf.Sign(Player.instance.transform.position.x - transform.position.x) == direction)
		{
			topLeft = thisTopLeft;
			bottomRight = thisBottomRight;
			camTopLeft = cam.topLeft;
			camBottomRight = cam.bottomRight;
			cam.topLeft = topLeft;
			cam.bottomRight = bottomRight;
			topLeft = camTopLeft;
			bottomRight = camBottomRight;
		}
		else
		{
			topLeft = camTopLeft;
			bottomRight = camBottomRight;
			cam.topLeft = topLeft;
			cam.bottomRight = bottomRight;
			topLeft = thisTopLeft;
			bottomRight = thisBottomRight;
		}

		used = false;
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		if(!used)
		{
			used = true;
			StartCoroutine(CheckIfUpdate());
		}
	}
}
