/*
 * Boost power-up level: adds slot, acceleration, max-speed, tilt and duration settings to the
 * shared level fields.
 */
using UnityEngine;
using LitJson;

public class BoostLevel : PowerUpLevel
{
	public int Slots;
	public float Acceleration;
	public float MaxSpeedIncrease;
	public float Tilt;
	public float Duration;

	public override void UpdateFromConfig (JsonData data)
	{
		base.UpdateFromConfig (data);
		// Each field is overwritten only when its entry is non-null; a null entry keeps the
		// current value.
		if (data["Slots"] != null) {
			Slots = (int)data["Slots"];
		}
		if (data["Acceleration"] != null) {
			Acceleration = (float)data["Acceleration"];
		}
		if (data["MaxSpeedIncrease"] != null) {
			MaxSpeedIncrease = (float)data["MaxSpeedIncrease"];
		}
		if (data["Tilt"] != null) {
			Tilt = (float)data["Tilt"];
		}
		if (data["Duration"] != null) {
			Duration = (float)data["Duration"];
		}
	}
}
