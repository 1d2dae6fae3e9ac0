using UnityEngine;

public class AudioManager : Singleton<AudioManager> {

	private AudioSource[] audioSources;

	public AudioManager()
	{
	}

	public float Pitch { get; private set;}

	void Awake()
	{
	}
	// Use this for initialization
	void Start () 
	{
		// Collects only sources existing when Start runs; any AudioSource created later is never
		// included by SetPitch.
		audioSources = (AudioSource[])FindObjectsOfType(typeof(AudioSource));
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void SetPitch(float pitch)
	{
		Pitch = pitch;
		// Fails if called before Start has filled audioSources.
		foreach(AudioSource audioSource in audioSources)
			audioSource.pitch = pitch;
	}

}
