/*
 * Base settings shared by every power-up level: cost, description, distance gates and probability,
 * each overwritten from JSON only when its entry is non-null.
 */
using UnityEngine;
using LitJson;

public class PowerUpLevel : MonoBehaviour
{
	public int Cost;
	public string Description;
	public float DistanceUntil;
	public float DistanceBetween;
	public float DistanceAfter;
	public float Probability;

	/// <summary>
	/// The subclasses shown here call this before reading their own keys.
	/// </summary>
	public virtual void UpdateFromConfig(JsonData data)
	{
		if (data["Cost"] != null) {
			Cost = (int)data["Cost"];
		}
		if (data["Description"] != null) {
			Description = (string)data["Description"];
		}
		if (data["DistanceUntil"] != null) {
			DistanceUntil = (float)data["DistanceUntil"];
		}
		if (data["DistanceBetween"] != null) {
			DistanceBetween = (float)data["DistanceBetween"];
		}
		if (data["DistanceAfter"] != null) {
			DistanceAfter = (float)data["DistanceAfter"];
		}
		if (data["Probability"] != null) {
			Probability = (float)data["Probability"];
		}
	}
}
