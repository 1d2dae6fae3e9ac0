/*
 * Keeps this object attached to the main camera each frame: it sits at Offset in the camera's
 * local axes and, when FaceForward is set, points the camera's way, flattened to horizontal if
 * HorizontalFacing is set.
 */
using UnityEngine;

public class FollowMainCamera : MonoBehaviour
{
	public Vector3 Offset;
	public bool FaceForward;
	public bool HorizontalFacing;
	
	void Start ()
	{
		UpdateTransform();	
	}
	
	void Update ()
	{
		UpdateTransform();	
	}
	
	void UpdateTransform()
	{
		Camera mainCamera = CameraController.Instance.camera;
		
		if (mainCamera == null)
			return;
		
		transform.position = mainCamera.transform.position + (mainCamera.transform.rotation * Offset);
		
		if (FaceForward)
		{
			// Get forward
			Vector3 forward = mainCamera.transform.forward;
			
			// Horizontal facing
			if (HorizontalFacing)
			{
				forward.y = 0;
			}
			
			transform.forward = forward;
		}
	}
}
