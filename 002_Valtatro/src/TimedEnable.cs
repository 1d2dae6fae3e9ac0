/*
 * Shows the targets in turn. Target n is active while the time since the delay lies between
 * Times[n-1] and Times[n], and the first target is active from the start.
 */
using UnityEngine;

public class TimedEnable : MonoBehaviour {

	public GameObject[] Targets;
	public float[] Times;
	public float InitialDelay = 0f;

	private float startTime;

	void Start()
	{
		startTime = Time.time;
		UpdateActive();
	}

	void Update()
	{	
		UpdateActive();
	}

	private void UpdateActive()
	{
		float t = Time.time - (startTime + InitialDelay);
		float prevTime = 0f;
		for(int n = 0; n < Targets.Length; n++)
		{
			GameObject target = Targets[n];
			float time = Times[n];
			// With Times {2, 5}, target 0 shows until 2 s, target 1 from 2 to 5 s, and none after
			// that.
			if(t < prevTime && n != 0)
			{
				target.SetActive(false);
			}else{
				if(t > time)
				{
					target.SetActive(false);
				}else{
					target.SetActive(true);
				}
			}
			prevTime = time;
		}
	}
}
