/*
 * When the player leaves the trigger and gets more than 2 units away horizontally, the camera
 * zooms to zoomRight or zoomLeft depending on the side, and used blocks overlapping checks.
 */
using System.Collections;
using UnityEngine;

public class UpdateCameraZoom : MonoBehaviour
{
	[SerializeField]
	private float zoomRight;
	[SerializeField]
	private float zoomLeft;

	CameraController cam;
	bool used;

	void Start()
	{
		cam = CameraController.instance;
	}

	IEnumerator CheckIfUpdate()
	{
		while(Mathf.Abs(Player.instance.rb.position.x - transform.position.x) <= 2)
			yield return null;

		if(Mathf.Sign(Player.instance.rb.position.x - transform.position.x) > 0)
			cam.Zoom(zoomRight);
		else
			cam.Zoom(zoomLeft);

		used = false;
	}

	void OnTriggerExit2D(Collider2D collision)
	{
		if(collision.CompareTag("Player") && !used)
		{
			used = true;
			StartCoroutine(CheckIfUpdate());
		}
	}
}
