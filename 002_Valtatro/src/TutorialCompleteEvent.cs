/*
 * Reports tutorial completion as a "tutorial_complete" event whose one parameter, "retries",
 * carries Retrys as text; it is never a checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;

// Tutorial completed event
public class TutorialCompleteEvent : CustomEvent
{
	public int Retrys;

	public string Name
	{ get { return "tutorial_complete"; } }

	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("retries", Retrys.ToString());
			return parameters;
		}
	}

	public bool IsCheckpoint
	{ get { return false; } }	
}
