/*
 * Configuration section read from JSON; only StartingLives is read, defaulting to 15, and ToJson
 * writes nothing.
 */
using UnityEngine;

public class AccountConfig : JsonSerializable {

	public int StartingLives = 15;

	public string ToJson() { return null; }

	public void FromJson(string json) {
		LitJson.JsonData data = LitJson.JsonMapper.ToObject(json);
		if (data["StartingLives"] != null) { StartingLives = (int)data["StartingLives"]; }
	}
}
