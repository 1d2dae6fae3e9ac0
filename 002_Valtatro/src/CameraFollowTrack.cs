/*
 * Drives an idle camera that glides along the track. Start registers it as the track's target, and
 * each Update moves the track-space target forward by MoveSpeed per second, then orbits the camera
 * around it at Elevation degrees with a sweeping azimuth. ResetState returns the target to
 * TrackTargetStart and recomputes the pose without advancing it.
 */
using UnityEngine;

public class CameraFollowTrack : TrackObject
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
	
	public override Vector3 TrackPosition
	{
		get { return trackPosition; }
	}
	
	public float MoveSpeed = 10.0f;
	public float RotateSpeed = 5.0f;
	public float MaxAngle = 60.0f;
	public float Distance = 30.0f;
	public float Elevation = 30.0f;
	
	public Vector3 TrackTargetStart;
	
	private Vector3 worldTarget;
	private Vector3 worldPosition;
	private Vector3 trackTarget;
	private Vector3 trackPosition;
	
	private float azimuth = 180.0f;
	
	private void Awake()
	{
	}
	
	void Start ()
	{
		Track.Instance.Target = this;
		trackTarget = TrackTargetStart;
	}
	
	void Update ()
	{
		// Update track
		UpdatePositionAndTarget();
		
		// Set the camera's position and target
		transform.localPosition = worldPosition;
		transform.LookAt(worldTarget);
	}
	
	// Resets the state of the camera
	public void ResetState()
	{
		trackTarget = TrackTargetStart;
		UpdatePosition();
	}
	
	// Updates position and target
	public void UpdatePositionAndTarget()
	{
		// Move the target along the track
		trackTarget.z += Time.deltaTime * MoveSpeed;
		
		UpdatePosition();
	}
	
	private void UpdatePosition()
	{
		// Rotate
		azimuth = Mathf.Sin(RotateSpeed * Time.time) * MaxAngle;
		
		// Get position in world space
		worldTarget = Track.Instance.Path.GetPoint(trackTarget, 0f, 1f);
		
		// A second point 4 units further along gives the local track direction, and its right-hand
		// orthogonal aligns the orbit frame with the track's bend.
		Vector3 p = Track.Instance.Path.GetPoint(trackTarget + Vector3.forward * 4, 0f, 1f);		
		Vector3 d = VectorUtils.OrthogonalRight(p - worldTarget);
		
		Quaternion forwardRotation = Quaternion.FromToRotation(Vector3.right, d);
		Quaternion aroundRotation = Quaternion.Euler(Elevation, azimuth, 0f);
		
		trackPosition = aroundRotation * (Vector3.back * Distance);
		worldPosition = forwardRotation * trackPosition;
		
		worldPosition += worldTarget;
		trackPosition += trackTarget;
	}
}
