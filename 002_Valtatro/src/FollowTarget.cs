using UnityEngine;

/// <summary>
/// Keeps a pooled effect at its target's position.
/// </summary>
public class FollowTarget : MonoBehaviour
{
	public Transform Target;

	void LateUpdate()
	{
		UpdateNow();
	}

	public void UpdateNow()
	{
		if (Target == null)
		{
			return;
		}

		transform.position = Target.position;
	}
}
