using LitJson;

/// <summary>
/// A failed service call. The server's error JSON is
/// { "success": false, "code": int, "message": string, "stackTrace": string (optional) }.
/// </summary>
public class ErrorResult : ServiceResult
{
	public int Code { get; set; }
	public string InternalMessage { get; set; }
	public string StackTrace { get; private set; }

	public ErrorResult()
	{
	}

	public override void FromJson(string json)
	{
		base.FromJson(json);
		JsonData data = JsonMapper.ToObject(json);
		if(data["code"] != null)
		{
			Code = (int) data["code"];
		}
		if(data["message"] != null)
		{
			InternalMessage = (string) data["message"];
		}
		if(data["stackTrace"] != null)
		{
			StackTrace = (string) data["stackTrace"];
		}
	}
}
