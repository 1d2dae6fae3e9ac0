/*
 * Writes and reads one counter as a JSON object with "Id" and "Value" properties, as PlayerStats
 * does for each stat in its list.
 */
using LitJson;

/// <summary>
/// One saved player counter, found by Id.
/// </summary>
public class PlayerStat
{
	public string Id;
	public double Value;

	public void ToJson(JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("Id");
		writer.Write(Id);
		writer.WritePropertyName("Value");
		writer.Write(Value);
		writer.WriteObjectEnd();
	}

	public void FromJson(JsonData data)
	{
		Id = (string)data["Id"];
		// Without a Value entry the field keeps its current value, which is 0 for a newly created
		// stat.
		if (data["Value"] != null) { Value = (double)data["Value"]; }
	}
}
