using UnityEngine;

/// <summary>
/// Jitters the camera after the active mover has positioned it. Another call restarts the shake
/// rather than adding to it.
/// </summary>
public class CameraShake : MonoBehaviour
{
	public float BigShakeIntensity = 0.3f;
	public float BigShakeDecay = 0.6f;
	
	public float SmallShakeIntensity = 0.2f;
	public float SmallShakeDecay = 1.2f;
	
	float shakeIntensity;
	float shakeDecay;
	float lastTime;
	
	private void Awake ()
	{
	}

	void Start ()
	{
	}	

	// Update is called once per frame
	void Update ()
	{
		UpdateShake();
	}
	
	// Sets a shake effect with an intensity and decay ratio
	public void Shake(float intensity, float decay)
	{
		shakeIntensity = intensity;
		shakeDecay = decay;
	}

	// Performs a big shake
	public void BigShake()
	{
		Shake (BigShakeIntensity, BigShakeDecay);
	}

	// Performs a small shake
	public void SmallShake()
	{
		Shake (SmallShakeIntensity, SmallShakeDecay);
	}
	
	// Updates a shake made from a position and rotation offset
	private void UpdateShake()
	{
		// Get the time since the last frame
		float time = Time.realtimeSinceStartup;
		float deltaTime = time - lastTime;
		
		lastTime = time;
		
		if (shakeIntensity > 0)
		{
			// Randomize position
			transform.position = transform.position + Random.insideUnitSphere * shakeIntensity;
		
			// Randomize rotation
			transform.rotation = new Quaternion(
				transform.rotation.x + Random.Range(-shakeIntensity, shakeIntensity) * .2f,
				transform.rotation.y + Random.Range(-shakeIntensity, shakeIntensity) * .2f,
				transform.rotation.z + Random.Range(-shakeIntensity, shakeIntensity) * .2f,
				transform.rotation.w + Random.Range(-shakeIntensity, shakeIntensity) * .2f);
			
			// Reduce the intensity
			shakeIntensity -= shakeDecay * deltaTime;
		}
	}
}
