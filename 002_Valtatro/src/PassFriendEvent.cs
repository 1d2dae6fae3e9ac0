/*
 * Analytics event named pass_friend. It reports the friend's score after StringUtils.GetRange with
 * 500 and 50000.
 */
using UnityEngine;
using System.Collections.Generic;

// Passed a friend's leaderboard score event
public class PassFriendEvent : CustomEvent
{
	public int FriendHighScore;

	public string Name
	{ get { return "pass_friend"; } }

	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			// Built anew on each read from the current FriendHighScore.
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			string score = StringUtils.GetRange(FriendHighScore, 500, 50000);
			parameters.Add("friend_high_score", score);
			return parameters;
		}
	}

	public bool IsCheckpoint
	{ get { return false; } }	
}
