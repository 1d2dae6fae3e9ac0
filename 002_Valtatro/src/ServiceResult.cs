/*
 * Base result of a service call; FromJson copies the response's success field into Success when it
 * is present, and it can be overridden.
 */
using System;
using LitJson;

public class ServiceResult : JsonSerializable
{
	public bool Success;

	public ServiceResult()
	{
	}

	public string ToJson()
	{
		throw new System.InvalidOperationException("ServiceResult.ToJson() not implemented yet");
	}

	public virtual void FromJson(string json)
	{
		JsonData data = JsonMapper.ToObject(json);
		if(data["success"] != null)
		{
			Success = (bool) data["success"];
		}
	}
}
