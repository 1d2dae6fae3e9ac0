/*
 * Writes a reward token and its signature as a two-property JSON object with LitJson, and reads
 * such an object back into the two fields.
 */
using System.Text;
using LitJson;

/// <summary>
/// A reward token and its signature, posted as { "token": string, "sig": string }.
/// </summary>
public class RewardTokenJson : JsonSerializable
{
	public string Token;
	public string Sig;

	public RewardTokenJson()
	{
	}

	public string ToJson()
	{
		StringBuilder stringBuilder = new StringBuilder();
		JsonWriter writer = new JsonWriter(stringBuilder);
		writer.WriteObjectStart();
		writer.WritePropertyName("token");
		writer.Write(Token);
		writer.WritePropertyName("sig");
		writer.Write(Sig);
		writer.WriteObjectEnd();
		return stringBuilder.ToString();
	}

	public void FromJson(string json)
	{
		JsonData data = JsonMapper.ToObject(json);
		// A property whose JSON value is null leaves the field as it was, rather than casting null
		// to string.
		if(data["token"] != null)
		{
			Token = (string) data["token"];
		}
		if(data["sig"] != null)
		{
			Sig = (string) data["sig"];
		}
	}
}
