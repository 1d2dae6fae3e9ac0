using UnityEngine;
using System.Collections.Generic;

// First purchase event (FTO)
public class FirstSpendEvent : CustomEvent
{
	public string Product;
    public int Coins;
	public int Lives;
	
	public string Name
	{ get { return "first_spend"; } }
	
	/// <summary>
	/// Everything but product and lives is sent as a range, not a raw value. Plays and distance
	/// come from saved stats; the high score is read from the account at logging time.
	/// </summary>
	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			
			parameters.Add("product", this.Product);
			
            // Get the range of total plays
            string plays = StatManager.Instance.GetRange("plays", 10, DistanceEvent.DistanceRange);
            parameters.Add("total_plays", plays);
			
			// Get the range of total distance travelled
            string distance = StatManager.Instance.GetRange("distance", 5000, 200000);
            parameters.Add("total_distance", distance);
			
            // Get the range of coins bought
            string coins = StringUtils.GetRange(Coins, 20, 10000);
            parameters.Add("coins", coins);
			
            // Number of lives bought
            parameters.Add("lives", Lives.ToString());
			
            // Get the range of high score
            int highScore = AccountManager.Instance.Account.HighScore;
            string score = StringUtils.GetRange(highScore, 500, 50000);
            parameters.Add("high_score", score);
			
			return parameters;
		}
	}
	
	public bool IsCheckpoint
	{ get { return false; } }	
}
