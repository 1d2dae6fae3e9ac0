/*
 * Analytics event named game_over that summarises a finished run. The caller supplies the layout
 * and lives spent. Parameters reads distance, coins, score, high score, current lives, play time
 * and total plays from the managers when it is accessed. Most numbers go through
 * StringUtils.GetRange or StatManager.GetRange, while high score, lives and lives spent are sent
 * exactly.
 */
using UnityEngine;
using System.Collections.Generic;

// Game over event
public class GameOverEvent : CustomEvent
{
	public string Layout;
	public int LivesSpent;

	public string Name
	{
        get
        { return  "game_over"; }
	}

	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("layout", this.Layout);

            // Get the player's distance range
            int distance = Mathf.RoundToInt(GameManager.Instance.Player.DistanceTravelled);
            string distanceRange = StringUtils.GetRange(distance, 200, 50000);
            parameters.Add("distance", distanceRange);

            // Get the player's coin range
            int coins = GameManager.Instance.Player.Coins;
            string coinRange = StringUtils.GetRange(coins, 20, 1000);
            parameters.Add("coins", coinRange);

            // Get the player's score range
            int score = GameManager.Instance.Player.Score;
            string scoreRange = StringUtils.GetRange(score, 500, 50000);
            parameters.Add("score", scoreRange);

            int highScore = AccountManager.Instance.Account.HighScore;
            parameters.Add("high_score", highScore.ToString());

			parameters.Add("lives_spent", LivesSpent.ToString());          
			parameters.Add("lives", AccountManager.Instance.Account.Lives.ToString());

            // Play time is taken from GameState.PlayTime, which leaves out paused spans, and
            // rounded to whole seconds. For example, 89.6 s becomes 90 before GetRange(90, 5,
            // 3600) is applied.
            int playTime = Mathf.RoundToInt((float)GameManager.Instance.Game.PlayTime.TotalSeconds);
            string playTimeRange = StringUtils.GetRange(playTime, 5, 3600);
            parameters.Add("play_time", playTimeRange);

            // Get the range of total plays
            string plays = StatManager.Instance.GetRange("plays", 10, DistanceEvent.DistanceRange);
            parameters.Add("total_plays", plays);

			return parameters;
		}
	}
	
	public bool IsCheckpoint
	{ get { return false; } }	
}
