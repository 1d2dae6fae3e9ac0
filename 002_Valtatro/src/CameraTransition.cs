using UnityEngine;

/// <summary>
/// Eases position and look target separately from a start pose to an end pose, each over its own
/// duration.
/// </summary>
public class CameraTransition : MonoBehaviour
{
	public Vector3 WorldTarget
	{
		get { return worldTarget; }
	}
	
	public Vector3 WorldPosition
	{
		get { return worldPosition; }
	}
	
	public float PositionEaseDuration = 2.0f;
	public float TargetEaseDuration = 1.5f;
	
	private Interpolate.Function easePosition;
	private Interpolate.Function easeTarget;
	
	private Vector3 positionStart;
	private Vector3 positionDistance;
	private Vector3 targetStart;
	private Vector3 targetDistance;
	
	private float startTime;
	private bool started;
	
	private bool complete;
	public bool Complete
	{
		get { return complete; }
	}
	
	private bool initialized;
	private Vector3 worldTarget;
	private Vector3 worldPosition;
	
	private void Awake()
	{
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateCamera();
	}
	
	// Sets the start position and target
	public void SetStart(Vector3 position, Vector3 target)
	{
		positionStart = position;
		targetStart = target;
	}
	
	// Sets the end position and target
	public void SetEnd(Vector3 position, Vector3 target)
	{
		// Stored as an offset from the current start, so SetStart must be called first.
		positionDistance = position - positionStart;
		targetDistance = target - targetStart;
	}
	
	// Sets the easing function type
	public void SetEaseType(Interpolate.EaseType easePositionType, Interpolate.EaseType easeTargetType)
	{
		easePosition = Interpolate.Ease(easePositionType);
		easeTarget = Interpolate.Ease(easeTargetType);
		initialized = true;
	}
	
	// Plays the animation
	public void Play()
	{
		startTime = Time.time;
		started = true;
		UpdateCamera();
	}
	
	// Sets the transform
	public void UpdateCamera()
	{
		UpdatePositionAndTarget();
		
		transform.localPosition = worldPosition;
		transform.LookAt(worldTarget);
	}
	
	// Updates the position and target
	public void UpdatePositionAndTarget()
	{
		if (!initialized) {
			// When SetEaseType was never called, both ease types default to EaseInOutQuad.
			Initialize();
		}
		
		if (!started) {
			// Before Play, and after completion, the pose is not recomputed, so UpdateCamera
			// reapplies the last values.
			return;
		}
		
		float current = Time.time - startTime;
		
		// Calculate position and target values
		worldPosition = Interpolate.Ease(easePosition, positionStart, positionDistance, current, PositionEaseDuration);
		worldTarget = Interpolate.Ease(easeTarget, targetStart, targetDistance, current, TargetEaseDuration);
		
		// The transition completes only once the longer of the two durations has passed. Complete
		// is never reset by a later Play.
		if (current >= PositionEaseDuration && current >= TargetEaseDuration) {
			started = false;
			complete = true;
		}
	}
	
	// Sets defaults easing values
	private void Initialize()
	{
		SetEaseType(Interpolate.EaseType.EaseInOutQuad, Interpolate.EaseType.EaseInOutQuad);
	}
}
