using UnityEngine;
using System.Collections.Generic;

// Frame rate and quality level event
public class PerformanceEvent : CustomEvent
{
	public string Name
	{ get { return "performance"; } }

	/// <summary>
	/// Built when read, from the FramerateTracker samples of the run and the current quality level.
	/// </summary>
	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			FramerateTracker tracker = FramerateTracker.Instance;
			parameters.Add("fps", GetFramerateRange(tracker.Current));
			parameters.Add("fps_min", GetFramerateRange(tracker.Min));
			parameters.Add("fps_max", GetFramerateRange(tracker.Max));
			parameters.Add("fps_avg", GetFramerateRange(tracker.Avg));
			parameters.Add("quality", Quality.QualityManager.Instance.CurrentLevelName);
			return parameters;
		}
	}

	public bool IsCheckpoint
	{ get { return false; } }	

	private string GetFramerateRange(float framerate)
	{
		return StringUtils.GetRange(Mathf.RoundToInt(framerate), 5, 60);
	}
}
