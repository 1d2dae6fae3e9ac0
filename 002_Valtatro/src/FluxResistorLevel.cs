/*
 * Flux resistor level, adding a Duration read from config when its entry is non-null.
 */
using UnityEngine;
using LitJson;

public class FluxResistorLevel : PowerUpLevel
{
	public float Duration;

	public override void UpdateFromConfig (JsonData data)
	{
		base.UpdateFromConfig(data);
		if (data["Duration"] != null) {
			Duration = (float)data["Duration"];
		}
	}
}
