using UnityEngine;

public class GUIConfig : JsonSerializable {

	public bool ShowAltaLorButton = false;

	/// <summary>
	/// Only the reading side is used. ShowAltaLorButton stays false when the section omits it.
	/// </summary>
	public string ToJson() { return null; }

	public void FromJson(string json) {
		LitJson.JsonData data = LitJson.JsonMapper.ToObject(json);
		if (data["ShowAltaLorButton"] != null) { ShowAltaLorButton = (bool)data["ShowAltaLorButton"]; }
	}
}
