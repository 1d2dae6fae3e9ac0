/*
 * Orbits the camera around target from mouse drags, one-finger drags, two-finger pinches and the
 * scroll wheel, using yaw x and pitch y seeded from the starting rotation. Input sets a rotation
 * delta that is multiplied by damping on each frame without input, giving inertia until its
 * magnitude drops to 0.01. Start also freezes any rigidbody rotation and sets the target frame
 * rate to 60.
 */
using UnityEngine;

public class OrbitCamera : MonoBehaviour
{
	public Transform target;
	public float distance = 10.0f;
	
	public float xSpeed = 250.0f;
	public float ySpeed = 120.0f;
	
	public float yMinLimit = -80;
	public float yMaxLimit = 80;
	
	public float maxDist = 10.0f;
	public float minDist = 2.0f;
	public float zoomSpeed = 1.0f;
	
	private float x;
	private float y;
	private float lastPinchDistance;
	
	Vector2 delta = new Vector2();
	/// <summary>
	/// scale is set only while input arrives, so inertia continues with the last input source's
	/// scale.
	/// </summary>
	Vector2 scale = new Vector2();
	float damping = 0.9f;
	float pinchThreshold = 2.0f;

	// Use this for initialization
	void Start ()
	{
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
	
		// Make the rigid body not change rotation
	   	if (rigidbody) {
			rigidbody.freezeRotation = true;
		}
		
		Application.targetFrameRate = 60;
	}

	void LateUpdate ()
	{
		if (Input.touchCount == 2)
		{
			Touch touch0 = Input.GetTouch(0);
			Touch touch1 = Input.GetTouch(1);
			
			Vector2 p0 = touch0.position;
			Vector2 p1 = touch1.position;
			
			float currentPinchDistance = Vector2.Distance(p0, p1);
			
			if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began)
			{
				lastPinchDistance = currentPinchDistance;
			}
			else if (touch0.phase == TouchPhase.Moved && touch1.phase == TouchPhase.Moved)
			{
				// Each zoom step is driven by the spread since the last step.
				float overDiff = currentPinchDistance - lastPinchDistance;
				
				if (Mathf.Abs(overDiff) > pinchThreshold) {
					Zoom(overDiff * -0.0025f);
					lastPinchDistance = currentPinchDistance;
				}
			}
			
			delta.x *= damping;
			delta.y *= damping;
		}
		else if (Input.touchCount > 0)
		{
			scale.Set(0.0005f, 0.0005f);
			
			Touch touch0 = Input.GetTouch(0);

			if (touch0.phase == TouchPhase.Began)
			{
				delta.Set(0, 0);
			}
			else if (touch0.phase == TouchPhase.Moved)
			{
				delta = Input.GetTouch(0).deltaPosition;
			}
			else
			{
				delta.x *= damping;
				delta.y *= damping;
			} 
		}
		else if (Input.GetMouseButton(0))
		{
			delta.x = Input.GetAxis("Mouse X");
			delta.y = Input.GetAxis("Mouse Y");
			scale.Set(0.02f, 0.02f);
		}
		else
		{
			delta.x *= damping;
			delta.y *= damping;
		}
		
		if (delta.magnitude > 0.01f)
		{
			// With mouse scale 0.02, a Mouse X of 1 turns yaw by 1 * 250 * 0.02 = 5 degrees. The
			// position is rebuilt from distance around target, so target must be assigned.
			x += delta.x * xSpeed * scale.x;
			y -= delta.y * ySpeed * scale.y;
			
			// Move the position of camera based on its new rotation
			y = ClampAngle(y, yMinLimit, yMaxLimit);		
			Quaternion resultRotation = Quaternion.Euler(y, x, 0);		
			Vector3 resultPosition = resultRotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
			
			transform.rotation = resultRotation;
			transform.position = resultPosition;
		}
		
		if (Input.GetAxis("Mouse ScrollWheel") < 0 && distance < maxDist) {
			Zoom(zoomSpeed);
		}
		
		if (Input.GetAxis("Mouse ScrollWheel") > 0 && distance > minDist) {
			Zoom(-zoomSpeed);
		}
	}
	
	void Zoom(float speed)
	{
		// Distance is clamped to minDist..maxDist, and the camera moves along its forward by the
		// amount it shrank: from 10, Zoom(-0.5) moves it 0.5 forward.
		float to = Mathf.Clamp(distance + speed, minDist, maxDist);
		float amount = distance - to;
		
		transform.Translate(Vector3.forward * amount);
		distance = to;
	}
	
	private static float ClampAngle(float angle, float min, float max)
	{
		if (angle < -360)
		{
			angle += 360;
		}
		
		if (angle > 360)
		{
			angle -= 360;
		}
		
		return Mathf.Clamp(angle, min, max);
	}
}
