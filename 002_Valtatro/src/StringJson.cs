/*
 * Wraps one string in a JSON object whose only property is "value", which ToJson writes and
 * FromJson reads back into Value.
 */
using System.Text;
using LitJson;

/// <summary>
/// A single string, posted as { "value": string }.
/// </summary>
public class StringJson : JsonSerializable
{
	public string Value;

	public StringJson()
	{
	}

	public string ToJson()
	{
		StringBuilder stringBuilder = new StringBuilder();
		JsonWriter writer = new JsonWriter(stringBuilder);
		writer.WriteObjectStart();
		writer.WritePropertyName("value");
		writer.Write(Value);
		writer.WriteObjectEnd();
		return stringBuilder.ToString();
	}

	public void FromJson(string json)
	{
		JsonData data = JsonMapper.ToObject(json);
		// When "value" is JSON null, Value keeps whatever it held before.
		if(data["value"] != null)
		{
			Value = (string) data["value"];
		}
	}
}
