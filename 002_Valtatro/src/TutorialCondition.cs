using UnityEngine;

/// <summary>
/// Check on a tutorial step, tested when the step is reached. On failure TutorialManager sends the
/// theme back to RevertToSequenceIndex and shows FailNotification.
/// </summary>
public class TutorialCondition : MonoBehaviour
{
	public int RevertToSequenceIndex;
	public GameObject FailNotification;
	/// <summary>
	/// From this step on the player may boost.
	/// </summary>
	public bool AllowBoost;
	/// <summary>
	/// The step passes only while a boost is running.
	/// </summary>
	public bool RequireBoost;

	public bool Test()
	{
		if (RequireBoost && !GameManager.Instance.Player.Boost.Active)
		{
			return false;
		}

		if (AllowBoost)
		{
			TutorialManager.Instance.SetAllowBoost(true);
		}

		return true;
	}
}
