using UnityEngine;

/// <summary>
/// A copy of a transform's local position, rotation and scale, to re-apply after re-parenting.
/// </summary>
public class LocalTransform
{
	private Vector3 localPosition;
	private Quaternion localRotation;
	private Vector3 localScale;

	public LocalTransform(Transform t)
	{
		localPosition = t.localPosition;
		localRotation = t.localRotation;
		localScale = t.localScale;
	}

	public void SetOn(Transform t)
	{
		t.localPosition = localPosition;
		t.localRotation = localRotation;
		t.localScale = localScale;
	}
}
