/*
 * Starts the object's audio once InitialDelay seconds pass after Start, fading it in with iTween;
 * FadeOut ramps volume to zero over two seconds, ignoring time scale.
 */
using System.Collections;
using UnityEngine;

public class IntroMusicController : Singleton<IntroMusicController> {

	public float InitialDelay = 0f;
	public float FadeTime = 1f;

	private float startTime;
	private bool started;
	
	void Start()
	{
		startTime = Time.time;
	}

	void Update()
	{
		float currentTime = Time.time - startTime;
		if(currentTime > InitialDelay && !started)
		{
			audio.Play();
			iTween.AudioFrom(gameObject, 0f, 1f, FadeTime);
			// This flag makes the start run only once, even though the elapsed time stays past the
			// delay.
			started = true;
		}
	}

	public void FadeOut()
	{
		Hashtable param = new Hashtable();
		param.Add("volume", 0.0f);
		param.Add("time", 2);
		param.Add("ignoretimescale", true);
		iTween.AudioTo(gameObject, param);
	}


}
