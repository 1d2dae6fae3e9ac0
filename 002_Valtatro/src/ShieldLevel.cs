/*
 * Shield upgrade level data; UpdateFromConfig adds hit count and hit duration to the base power-up
 * fields.
 */
using UnityEngine;

public class ShieldLevel : PowerUpLevel 
{	
	public int MaxHits;
	public float HitDuration;

	public override void UpdateFromConfig(LitJson.JsonData data) {
		base.UpdateFromConfig(data);
		
		// A key missing from the JSON leaves the current value unchanged.
		if (data ["MaxHits"] != null) MaxHits = (int) data ["MaxHits"];
		if (data ["HitDuration"] != null) HitDuration = (float) data ["HitDuration"];
	}
}
