/*
 * Keeps one Flurry analytics session for the game. Awake initializes and starts the session,
 * pausing the app pauses it, resuming resumes it, and quitting ends it. LogEvent sends a
 * CustomEvent's name, with its parameters when it has any and without them when the dictionary is
 * empty. When IsTimed is set, the event can later be closed with EndTimedEvent.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsManager : Singleton<AnalyticsManager>
{
	FlurrySession flurrySession;

	void Awake()
	{
		FlurrySession.Init();
		// Every other handler uses this field, so Awake must run before them.
		flurrySession = FlurrySession.Instance;
		flurrySession.StartSession();
		
		StartTestFlight();
	}
	
	void OnApplicationPause(bool pauseStatus) {
		if(pauseStatus) {
			//Log session time when user leave app 
			flurrySession.PauseSession();
		}
		else {
			//Reset session time when user back to app
			flurrySession.ResumeSession();
		}
	}
	
	//End of session when game quits 
	void OnApplicationQuit() {
		flurrySession.EndSession();
	}
	
	public void LogEvent(CustomEvent customEvent, bool IsTimed)
    {
        if (customEvent.IsCheckpoint) LogCheckpoint(customEvent.Name);
		Dictionary<string, string> parameters = customEvent.Parameters;
		if(parameters.Count > 0)
        {
            flurrySession.LogEvent(customEvent.Name, parameters, IsTimed);
        }
        else
        {
            flurrySession.LogEvent(customEvent.Name, IsTimed);
        }
    }

    public void EndTimedEvent(CustomEvent customEvent)
    {
        flurrySession.EndTimedEvent(customEvent);
    }


	public void LogCheckpoint(string checkpointName) {
	}
		
	void StartTestFlight()
	{
	}
}
