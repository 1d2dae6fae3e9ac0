/*
 * Coin magnet level settings: per-axis attraction range read as a vector, travel time, duration
 * and whether rubies are attracted.
 */
using UnityEngine;
using LitJson;

public class CoinMagnetLevel : PowerUpLevel
{
	public Vector3 Range;
	public float TravelTime;
	public float Duration;
	public bool AttractRubies;

	public override void UpdateFromConfig (JsonData data)
	{
		base.UpdateFromConfig (data);
		if (data["Range"] != null) {
			// Range holds per-axis half-extents, compared against absolute offsets in
			// CoinMagnetState.InRange.
			Range = VectorUtils.FromJson(data["Range"]);
		}
		if (data["TravelTime"] != null) {
			TravelTime = (float)data["TravelTime"];
		}
		if (data["Duration"] != null) {
			Duration = (float)data["Duration"];
		}
		if (data["AttractRubies"] != null) {
			AttractRubies = (bool)data["AttractRubies"];
		}
	}
}
