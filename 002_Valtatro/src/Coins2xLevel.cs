/*
 * Coins-2x level with no settings beyond the shared PowerUpLevel fields.
 */
using UnityEngine;
using LitJson;

public class Coins2xLevel : PowerUpLevel
{
	public override void UpdateFromConfig (JsonData data)
	{
		base.UpdateFromConfig(data);
	}
}
