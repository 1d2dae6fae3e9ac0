/*
 * Analytics event named new_high_score. It passes both the new and the old score through
 * StringUtils.GetRange with 500 and 50000.
 */
using UnityEngine;
using System.Collections.Generic;

// New high score event
public class NewHighScoreEvent : CustomEvent
{
	public int NewHighScore;
	public int OldHighScore;

	public string Name
	{ get { return "new_high_score"; } }

	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			// A new dictionary is built on each read, so the values reflect the fields at that
			// moment.
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("new_high_score", StringUtils.GetRange(NewHighScore, 500, 50000));
			parameters.Add("old_high_score", StringUtils.GetRange(OldHighScore, 500, 50000));
			return parameters;
		}
	}

	public bool IsCheckpoint
	{ get { return false; } }	
}
