/*
 * Analytics event whose name itself carries the distance bucket. Its parameters are the lives
 * spent and a total-plays range, and it is not a checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;

// Distance travelled event
public class DistanceEvent : CustomEvent
{
    public const int DistanceRange = 200; // Metres

    public int LivesSpent;
	
	public string Name
	{
        get
        {
            // Name reads the player's distance every time it is accessed, so it reflects the run
            // at that moment. For example, 437.6 m rounds to 438, and
            // StringUtils.GetRangeStart(438, 200, 10000) then forms the suffix after "distance_".
            int distance = Mathf.RoundToInt(GameManager.Instance.Player.DistanceTravelled);
            string range = StringUtils.GetRangeStart(distance, DistanceRange, 10000);
            return "distance_" + range;
        }
	}
	
	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("lives_spent", LivesSpent.ToString());

            // Get the range of total plays
            string plays = StatManager.Instance.GetRange("plays", 10, DistanceEvent.DistanceRange);
            parameters.Add("total_plays", plays);
            
            return parameters;
		}
	}
	
	public bool IsCheckpoint
	{ get { return false; } }	
}
