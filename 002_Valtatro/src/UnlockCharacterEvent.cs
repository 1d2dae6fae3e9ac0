/*
 * Reports a character unlock as an unlock_character event with a single parameter, character_id,
 * holding CharacterId, and it is never a checkpoint.
 */
using UnityEngine;
using System.Collections.Generic;

// Character unlocked event
public class UnlockCharacterEvent : CustomEvent
{
	public string CharacterId;

	public string Name
	{ get { return "unlock_character"; } }

	public Dictionary<string, string> Parameters
	{ 
		get 
		{
			Dictionary<string, string> parameters = new Dictionary<string, string>();
			parameters.Add("character_id", CharacterId);
			return parameters;
		}
	}

	public bool IsCheckpoint
	{ get { return false; } }	
}
