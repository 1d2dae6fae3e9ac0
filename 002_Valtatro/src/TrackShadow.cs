using UnityEngine;

/// <summary>
/// Keeps a blob shadow on the track surface under its target, turned to the surface normal.
/// </summary>
public class TrackShadow : MonoBehaviour
{
	public TrackObject Target;

	private void LateUpdate()
	{
		// Nothing to follow until a target is assigned.
		if (Target == null)
		{
			return;
		}

		Vector3 p = Target.TrackPosition;
		transform.position = Track.Instance.GetPoint(p);
		transform.rotation = Quaternion.FromToRotation(Vector3.up, Track.Instance.GetNormal(p));
	}
}
