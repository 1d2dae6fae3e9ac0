/*
 * Holds login credentials and converts them to and from JSON with LitJson. ToJson always writes
 * both keys.
 */
using System.Text;
using LitJson;

/// <summary>
/// Login credentials, posted as { "email": string, "password": string }.
/// </summary>
public class LoginJson : JsonSerializable
{
	public string Email;
	public string Password;

	public LoginJson()
	{
	}

	public string ToJson()
	{
		StringBuilder stringBuilder = new StringBuilder();
		JsonWriter writer = new JsonWriter(stringBuilder);
		writer.WriteObjectStart();
		writer.WritePropertyName("email");
		writer.Write(Email);
		writer.WritePropertyName("password");
		writer.Write(Password);
		writer.WriteObjectEnd();
		return stringBuilder.ToString();
	}

	public void FromJson(string json)
	{
		JsonData data = JsonMapper.ToObject(json);
		// Each field is assigned only when its entry is non-null; otherwise it keeps its current
		// value.
		if(data["email"] != null)
		{
			Email = (string) data["email"];
		}
		if(data["password"] != null)
		{
			Password = (string) data["password"];
		}
	}
}
