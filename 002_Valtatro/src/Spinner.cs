using UnityEngine;

public class Spinner : MonoBehaviour 
{
	public float RotationSpeed;
	private float angle;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Angle accumulates in degrees; RotationSpeed is degrees per second about local up.
		angle += Time.deltaTime * RotationSpeed;
		transform.localRotation = Quaternion.AngleAxis(angle, Vector3.up);
	}
}
