using System;

/// <summary>
/// One-shot answer to a service call: Respond* raises the matching event. Command and Parameter
/// record the call it answers.
/// </summary>
public class Responder<T>
{
	public event Action<ErrorResult> Error;
	public event Action<T> Success;

	public string Command { get; set; }
	public JsonSerializable Parameter { get; set; }

	public void RespondError(ErrorResult e)
	{
		if (Error != null)
		{
			Error(e);
		}
	}

	public void RespondSuccess(T result)
	{
		if (Success != null)
		{
			Success(result);
		}
	}
}
