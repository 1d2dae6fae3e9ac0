using UnityEngine;

/// <summary>
/// Chase camera placed Distance behind the rider along the track, with lateral movement scaled
/// down.
/// </summary>
public class CameraFollowPlayer : MonoBehaviour
{
	public Vector3 WorldTarget
	{
		get { return worldTarget; }
	}
	
	public Vector3 WorldPosition
	{
		get { return worldPosition; }
	}
	
	public Vector3 TrackTarget
	{
		get { return trackTarget; }
	}
	
	public Vector3 TrackPosition
	{
		get { return trackPosition; }
	}
	
	public float TargetHeight = 3.0f;
	public float PositionHeight = 5.0f;
	public float Distance = 6.0f;
	public float HorizontalFactor = 0.75f;
	
	private Vector3 worldTarget;
	private Vector3 worldPosition;
	private Vector3 trackTarget;
	private Vector3 trackPosition;
	
	private void Awake()
	{
	}
	
	private void Start()
	{
		UpdateCamera();
	}
	
	private void Update()
	{
		UpdateCamera();
	}
	
	// Sets the transform
	public void UpdateCamera()
	{
		// Calculate target and position for this frame
		PlayerController controller = GameManager.Instance.Player.Controller;
		
		if (controller == null)
		{
			return;
		}
		
		UpdatePositionAndTarget();
		
		// Set the transform
		transform.localPosition = worldPosition;
		transform.LookAt(worldTarget);
		
		// Adjust to give illusion of faster movement
		camera.fieldOfView = Mathf.Lerp(camera.fieldOfView, 60.0f + Mathf.Max(0.0f, controller.TrackSpeed - 40.0f) * 0.25f, Time.deltaTime * 20.0f);
	}
	
	// Updates the position and target
	public void UpdatePositionAndTarget()
	{
		// Get world coordinates
		PlayerController controller = GameManager.Instance.Player.Controller;
		
		if (controller == null)
		{
			return;
		}
	
		TrackPath path = Track.Instance.Path;
		Vector3 playerPosition = controller.TrackPosition;

		// Calculate horizontal tracking position
		float trackX = playerPosition.x * HorizontalFactor;
		
		// Calculate track coordinates
		trackTarget = new Vector3(trackX, 0.0f, playerPosition.z);
		trackPosition = new Vector3(trackX, 0.0f, playerPosition.z - Distance);
		
		// Get world position
		worldTarget = path.GetPoint(trackTarget, 1.0f, 1.0f);
		worldPosition = path.GetPoint(trackPosition, 1.0f, 1.0f);
		
		// Set height based on riding track
		if (controller.Dropping)
		{
			// While dropping, height comes from the track surface under the target instead of the
			// rider's reported Y.
			playerPosition.y = worldTarget.y + controller.RideHeight;
		}
		
		// Set height
		worldTarget.y = playerPosition.y + TargetHeight;
		worldPosition.y = playerPosition.y + PositionHeight;
	}
}
