/*
 * Reports a power-up upgrade as an upgrade_power_up event carrying power_up_id and upgrade_level,
 * and it is never a checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;

// Power-up upgraded with coins event
public class UpgradePowerUpEvent : CustomEvent
{
	public string PowerUpId;
	public int UpgradeLevel;

	public string Name
	{ get { return "upgrade_power_up"; } }

	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("power_up_id", PowerUpId);
			// UpgradeLevel is sent as text, so level 3 becomes "3".
			parameters.Add("upgrade_level", UpgradeLevel.ToString());
			return parameters;
		}
	}

	public bool IsCheckpoint
	{ get { return false; } }	
}
