// Stand-in for the store's review prompt (no store review service here): a request is only logged.
using UnityEngine;

/// <summary>
/// The "rate this app" prompt. There is no store review service here, so the request is only
/// logged.
/// </summary>
public class ReviewManager : Singleton<ReviewManager>
{
	public void AskForReview(bool force)
	{
		Debug.Log("Review requested (force = " + force + ")");
	}
}
