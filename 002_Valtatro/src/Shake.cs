using UnityEngine;

/// Attaching this script to a game object will shake it continuously 
/// with the provided settings. Can be used for various things 
/// such as attaching to a camera to provide the illusion of an 
/// explosion.
public class Shake : MonoBehaviour 
{
	private Transform t;
	
	public float Scale = 1f;
	public Vector3 Magnitude = Vector3.one;
	public float SmoothTime = 0.5f;
	
	private Vector3 velocity = Vector3.zero;
	private Vector3 target = Vector3.zero;
	private Vector3 initial = Vector3.zero;
	
	private void Start()
	{
		t = transform;
		// Offsets are relative to the local position at Start. Moving the object afterwards is
		// undone by the shake.
		initial = t.localPosition;
	}
	
	private void Update()
	{
		// Set target to random point in unit sphere
		target = Random.insideUnitSphere * Scale;
		
		// Adjust target by magnitude
		target.x *= Magnitude.x;
		target.y *= Magnitude.y;
		target.z *= Magnitude.z;
		
		// Adjust by initial position
		target += initial;
		
		// Smoothly interpolate to target
		t.localPosition = Vector3.SmoothDamp(t.localPosition, target, ref velocity, SmoothTime);
	}
	
	
}
