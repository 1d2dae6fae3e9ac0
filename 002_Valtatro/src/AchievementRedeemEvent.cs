/*
 * Analytics event named achievement_redeem that reports the achievement id and the coins and lives
 * it rewarded. It is not a checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;

// Achievement redeemed event
public class AchievementRedeemEvent : CustomEvent
{
	public string AchievementId;
	public int RewardCoins;
	public int RewardLives;
	
	public string Name
	{ get { return "achievement_redeem";} }
	
	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("achievement_id", AchievementId);
			// The reward counts go out as decimal strings because every parameter value in the
			// dictionary is a string.
			parameters.Add("reward_coins", RewardCoins.ToString());
			parameters.Add("reward_lives", RewardLives.ToString());
			return parameters;
		}
	}
	
	public bool IsCheckpoint
	{ get { return false; } }	
}
