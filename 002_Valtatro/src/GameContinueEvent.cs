/*
 * Analytics event named game_continue that describes the run at the moment a continue is taken.
 * The caller sets the layout and lives spent. Every other value is read live from the game and
 * account managers when Parameters is accessed.
 */
using UnityEngine;
using System.Collections.Generic;

// Player has continued event
public class GameContinueEvent : CustomEvent
{
	public LayoutData LayoutData;
	public int LivesSpent;

	public string Name
	{
        get
        { return  "game_continue"; }
	}

	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			
			// LayoutData must be assigned before Parameters is read, because its Name is
			// dereferenced here.
			parameters.Add("layout", this.LayoutData.Name);

            // Get the player's distance range
            int distance = Mathf.RoundToInt(GameManager.Instance.Player.DistanceTravelled);
            // Distance is passed to GetRange with 500 and 20000, which differ from the 200 and
            // 50000 the game over event uses.
            string distanceRange = StringUtils.GetRange(distance, 500, 20000);
            parameters.Add("distance", distanceRange);

            // Get the player's coin range
            int coins = GameManager.Instance.Player.Coins;
            string coinRange = StringUtils.GetRange(coins, 20, 1000);
            parameters.Add("coins", coinRange);
			
			int highScore = AccountManager.Instance.Account.HighScore;
			parameters.Add("high_score", highScore.ToString());
			
			parameters.Add("lives_spent", LivesSpent.ToString());			
			parameters.Add("lives", AccountManager.Instance.Account.Lives.ToString());
			// Whole minutes of PlayTime: 75 minutes of play reports 75.
			parameters.Add("playtime", ((int)GameManager.Instance.Game.PlayTime.TotalMinutes).ToString());
			
			return parameters;
		}
	}
	
	public bool IsCheckpoint
	{ get { return false; } }	
}
