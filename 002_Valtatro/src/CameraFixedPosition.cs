/*
 * Holds the camera at a fixed point on the track while it keeps aiming at the player. SetPosition
 * chooses that point once, and every Update re-reads the player to recompute the aim, the height
 * and a field of view that narrows with distance. Before SetPosition runs, trackPosition is the
 * zero vector.
 */
using UnityEngine;

public class CameraFixedPosition : MonoBehaviour
{
	public enum TrackLocation
	{
		Left,
		Right,
		Center
	};
	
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
	
	public float TargetHeight;
	
	private Vector3 worldTarget;
	private Vector3 worldPosition;
	private Vector3 trackTarget;
	private Vector3 trackPosition;
	
	public float PositionHeight = 8.0f;
	public float Distance = 120f;
	public float FarFOV = 20f;
	public float NearFOV = 40f;
	
	private void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
		UpdateCamera();
	}
	
	void Update ()
	{
		UpdateCamera();
	}
	
	// Sets the position based on a track location
	public void SetPosition(TrackLocation location)
	{
		PlayerController controller = GameManager.Instance.Player.Controller;
		
		if (controller == null) {
			return;
		}
		
		Vector3 playerPosition = controller.TrackPosition;
		
		// Left, Right and Center give a track x of -20, 20 and 0, and z is Distance ahead of the
		// player. With Distance 120, a player at z 500 and Right gives (20, 0, 620).
		float trackX = (location == TrackLocation.Left) ? -20 :
					   (location == TrackLocation.Right) ? 20 : 0;
		
		trackPosition = new Vector3(trackX, 0, playerPosition.z + Distance);
	}
	
	// Sets the transform
	public void UpdateCamera()
	{
		PlayerController controller = GameManager.Instance.Player.Controller;
		
		if (controller == null) {
			return;
		}
		
		// Calculate target and position for this frame
		UpdatePositionAndTarget();
		
		// Set the transform
		transform.localPosition = worldPosition;
		transform.LookAt(worldTarget);
	}
	
	// Updates the position and target
	public void UpdatePositionAndTarget()
	{
		PlayerController controller = GameManager.Instance.Player.Controller;
		
		if (controller == null) {
			return;
		}
		
		TrackPath path = Track.Instance.Path;
		Vector3 playerPosition = controller.TrackPosition;
		
		// Calculate track coordinates
		trackTarget = new Vector3(playerPosition.x, 0.0f, playerPosition.z);
		
		// Get world position
		worldTarget = path.GetPoint(trackTarget, 1.0f, 1.0f);
		worldPosition = path.GetPoint(trackPosition, 1.0f, 1.0f);
		
		// Set height
		worldTarget.y = playerPosition.y;
		worldPosition.y = playerPosition.y + PositionHeight;
		
		// Calculate ratio
		float current = (worldPosition - worldTarget).magnitude;
		// The FOV lerps from NearFOV to FarFOV by distance over Distance. At 60 of 120 the ratio
		// is 0.5 and the FOV is 30; at 120 or more it stays at 20.
		float ratio = Mathf.Clamp01(current / Distance);
		
		camera.fieldOfView = Mathf.Lerp(NearFOV, FarFOV, ratio);
	}
}
