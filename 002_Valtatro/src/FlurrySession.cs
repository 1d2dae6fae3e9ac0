/*
 * Keeps one Flurry analytics object alive across scene loads and passes session and event calls on
 * to FlurryAndroid. Init reuses an instance found in the scene or creates a new GameObject to hold
 * one. SessionStarted guards StartSession and EndSession, so repeated calls reach the plugin once
 * per transition. Pause and Resume simply end and restart the session.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlurrySession : Singleton<FlurrySession>
{
    public bool SessionStarted;

    private bool flurryAndroidInitializeAds;
    private bool flurryAndroidInitializeWallet;
    private bool flurryAndroidEnableTestAds;
    private string flurryAndroidApiKey = "YOUR_FLURRY_API_KEY";

    public FlurrySession()
	{
	}
	
	void Awake()
	{
		DontDestroyOnLoad(transform.gameObject);
	}
	
	public static void Init()
	{
		if (!InstanceExists())
			Create();
	}
	
	private static bool InstanceExists()
	{
		if (FlurrySession.instance != null)
			return true;
		
		// Caches the instance found in the scene in the shared instance field, so later checks
		// skip the search.
		FlurrySession.instance = (FlurrySession)FindObjectOfType(typeof(FlurrySession));
		return (FlurrySession.instance != null);
	}
	
	private static void Create()
	{
		GameObject gameObject = new GameObject("FlurrySession");
		gameObject.AddComponent("FlurrySession");	
	}

    public void StartSession()
    {
        if (SessionStarted)
            return;

        FlurryAndroid.onStartSession(flurryAndroidApiKey, 
                                     flurryAndroidInitializeAds, 
                                     flurryAndroidInitializeWallet,
                                     flurryAndroidEnableTestAds);

        this.SessionStarted = true;
    }
	
	public void PauseSession()
	{
        EndSession();
	}

	public void ResumeSession()
	{
		StartSession();
	}
	
	public void EndSession()
	{
	    if (!SessionStarted)
            return;

        FlurryAndroid.onEndSession();

		this.SessionStarted = false;
	}
	
	public void EndTimedEvent(CustomEvent customEvent)
	{       
		// Ends the event by its Name, so it matches a LogEvent call made with the same name and
		// isTimed set to true.
		FlurryAndroid.endTimedEvent(customEvent.Name);
	}
	
	// Logs named event with no parameters
	public void LogEvent(string eventName, bool isTimed)
	{
		FlurryAndroid.logEvent(eventName, isTimed);
	}

	// Logs named event with dictionary of parameters
	public void LogEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
	   FlurryAndroid.logEvent(eventName, parameters, isTimed);
	}
}
