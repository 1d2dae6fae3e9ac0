/*
 * Analytics event named achievement_complete whose only parameter is the achievement id. It is not
 * a checkpoint, and each read of Parameters builds a new dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

// Achievement unlocked event
public class AchievementCompleteEvent : CustomEvent
{
	public string AchievementId;
	
	public string Name
	{ get { return "achievement_complete";} }
	
	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("achievement_id", AchievementId);
			return parameters;
		}
	}
	
	public bool IsCheckpoint
	{ get { return false; } }	
}
