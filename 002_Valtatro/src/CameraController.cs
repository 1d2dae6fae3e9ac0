/*
 * Owns the camera's movement modes. Awake caches the follow-player, follow-track, fixed-position,
 * transition and shake components from the same GameObject and starts in follow-track mode.
 * SetMode keeps at most one of the four movement components enabled, so only that one writes the
 * transform, while shake runs independently of the mode. The transition helpers seed
 * CameraTransition with start and end poses and then switch to Transition mode, and
 * SetFixedPosition hides the GUI before switching to the fixed view.
 */
using UnityEngine;

public class CameraController : Singleton<CameraController>
{
	private CameraFollowPlayer followPlayer;
	private CameraFollowTrack followTrack;
	private CameraFixedPosition fixedPosition;
	private CameraTransition transition;
	private CameraShake shake;
	private CameraMode mode;
	
	public CameraMode Mode
	{
		get { return mode; }
	}
	
	public CameraFollowPlayer FollowPlayer
	{
		get { return followPlayer; }
	}
	
	public CameraFollowTrack FollowTrack
	{
		get { return followTrack; }
	}
	
	public CameraFixedPosition FixedPosition
	{
		get { return fixedPosition; }
	}
	
	public CameraTransition Transition
	{
		get { return transition; }
	}
	
	private void Awake()
	{
		// Initialize must run before SetMode because SetMode dereferences the cached components.
		Initialize();
		SetMode(CameraMode.FollowTrack);
	}
	
	// Resets the state of the camera
	public void ResetState()
	{
		followTrack.ResetState();
	}
	
	// Change the camera mode
	public void SetMode(CameraMode mode)
	{
		this.mode = mode;
		
		// Disable all camera movement scripts
		followPlayer.enabled = false;
		followTrack.enabled = false;
		fixedPosition.enabled = false;
		transition.enabled = false;
		
		switch (mode)
		{
			case CameraMode.FollowPlayer:
				followPlayer.enabled = true;
				// Computing immediately snaps the camera to the player on the switch frame instead
				// of waiting for the next Update.
				followPlayer.UpdateCamera();
				break;
			
			case CameraMode.FollowTrack:
				followTrack.enabled = true;
				break;
			
			case CameraMode.FixedPosition:
				fixedPosition.enabled = true;
				break;
			
			case CameraMode.Transition:
				transition.enabled = true;
				break;
		}
	}
	
	// Transitions the camera to be back on the player
	public void TransitionFollowPlayer()
	{
		// The start pose is read before UpdateCamera refreshes it, so the transition runs from the
		// follow camera's last computed pose to its current one. Position eases over 2 seconds and
		// the target over 1.5 seconds.
		Vector3 startTarget = followPlayer.WorldTarget;
		Vector3 startPosition = followPlayer.WorldPosition;
		
		followPlayer.UpdateCamera();
		
		transition.SetStart(startPosition, startTarget);
		transition.SetEnd(followPlayer.WorldPosition, followPlayer.WorldTarget);
		transition.PositionEaseDuration = 2.0f;
		transition.TargetEaseDuration = 1.5f;
		transition.SetEaseType(Interpolate.EaseType.EaseInOutQuad, Interpolate.EaseType.EaseInOutQuad);
		transition.Play();
		
		SetMode(CameraMode.Transition);
	}
	
	// Transition to a specific position and target with a duration
	public void TransitionTo(
		Vector3 position,
		Vector3 target,
		float positionDuration = 1.0f,
		float targetDuration = 1.0f,
		Interpolate.EaseType easePosition = Interpolate.EaseType.EaseInOutQuad,
		Interpolate.EaseType easeTarget = Interpolate.EaseType.EaseInOutQuad)
	{
		// The start is the follow camera's last stored pose, not the current transform.
		Vector3 startTarget = followPlayer.WorldTarget;
		Vector3 startPosition = followPlayer.WorldPosition;
		
		transition.SetStart(startPosition, startTarget);
		transition.SetEnd(position, target);
			
		transition.PositionEaseDuration = positionDuration;
		transition.TargetEaseDuration = targetDuration;
			
		transition.SetEaseType(easePosition, easeTarget);
		transition.Play();
		
		SetMode(CameraMode.Transition);
	}
	
	// Sets the fixed position to a track location
	public void SetFixedPosition(CameraFixedPosition.TrackLocation location)
	{
		// Disable GUI elements
		GUIController.Instance.SetState(GUIController.GUIState.None);
		
		fixedPosition.SetPosition(location);
		SetMode(CameraMode.FixedPosition);
	}
	
	// Shake with specified intensity and decay
	public void Shake(float intensity, float decay)
	{
		shake.Shake(intensity, decay);
	}
	
	public void BigShake()
	{
		shake.BigShake();
	}
	
	public void SmallShake()
	{
		shake.SmallShake();
	}
	
	// Queries GameObject and Components
	private void Initialize()
	{
		followPlayer = GetComponent<CameraFollowPlayer>();
		followTrack = GetComponent<CameraFollowTrack>();
		fixedPosition = GetComponent<CameraFixedPosition>();
		transition = GetComponent<CameraTransition>();
		shake = GetComponent<CameraShake>();
	}
}
