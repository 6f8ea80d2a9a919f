/*
 * Keeps this object's forward axis matching the title camera's, or the gameplay camera's when no
 * title camera exists, and can first drop the object onto the ground using its box collider.
 */
using UnityEngine;

/// <summary>
/// Billboards the script to face the TitleCamera
/// </summary>
public class Billboard : MonoBehaviour
{
	[SerializeField]
	private bool positionOnGround = true;

	private void Start()
	{
		if (positionOnGround)
			transform.PositionOnGround3D(GetComponent<BoxCollider>());
	}
	
	// Update is called once per frame
	void Update()
	{
		if (TitleCamera.instance)
			transform.forward = TitleCamera.instance.transform.forward;
		else if (CameraController.instance)
			transform.forward = CameraController.instance.transform.forward;
	}
}
