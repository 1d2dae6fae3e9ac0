/*
 * Holds the API host that request URLs are built from, read from JSON whose Url key, when present,
 * replaces the default; Loaded records that parsing ran.
 */
using LitJson;

public class AltaLorConfig : JsonSerializable
{
	public const string DEFAULT_URL_ALTALOR = "www.altalor.com/api";
	public const string DEFAULT_URL_LANDAZA = "game.landaza.com.br/api";

	public bool Loaded = false;
	public string Error;
	public string Url = DEFAULT_URL_ALTALOR;

	public AltaLorConfig()
	{
	}

	public string ToJson()
	{
		return null;
	}

	public void FromJson(string json)
	{
		JsonData data = JsonMapper.ToObject(json);
		if(data["Url"] != null)
		{
			Url = (string) data["Url"];
		}
		Loaded = true;
	}
}
