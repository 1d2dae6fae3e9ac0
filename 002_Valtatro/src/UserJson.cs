using LitJson;

/// <summary>
/// The signed-in user, read from { "success": true, "id": int, ... }.
/// </summary>
public class UserJson : ServiceResult
{
	public int Id;

	public UserJson()
	{
	}

	public override void FromJson(string json)
	{
		base.FromJson(json);
		JsonData data = JsonMapper.ToObject(json);
		if(data["id"] != null)
		{
			Id = (int) data["id"];
		}
	}
}
