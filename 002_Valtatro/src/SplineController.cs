using UnityEngine;

/// <summary>
/// Moves this object along a Catmull-Rom spline through the children of SplineRoot, in child order,
/// over Duration seconds, facing along the curve. Points are taken in the space of this object's
/// localPosition.
/// </summary>
public class SplineController : MonoBehaviour
{
	public float Duration = 2f;

	private Vector3[] points = new Vector3[0];
	private float startTime;
	private bool following;

	public GameObject SplineRoot { get; set; }

	void Update()
	{
		if (!following)
		{
			return;
		}

		float t = Mathf.Clamp01((Time.time - startTime) / Duration);
		Vector3 position = GetPoint(t);
		Vector3 direction = position - transform.localPosition;
		if (direction.sqrMagnitude > 0f)
		{
			transform.localRotation = Quaternion.LookRotation(direction);
		}
		transform.localPosition = position;
	}

	/// <summary>
	/// Reads the control points again; call it after SplineRoot has been moved or scaled.
	/// </summary>
	public void Recalculate()
	{
		Transform root = SplineRoot.transform;
		points = new Vector3[root.childCount];
		for (int i = 0; i < points.Length; i++)
		{
			Vector3 p = root.GetChild(i).position;
			points[i] = (transform.parent != null) ? transform.parent.InverseTransformPoint(p) : p;
		}
	}

	public void FollowSpline()
	{
		startTime = Time.time;
		following = true;
	}

	public void Stop()
	{
		following = false;
	}

	public Vector3 GetLastPoint()
	{
		return points[points.Length - 1];
	}

	/// <summary>
	/// t runs 0..1 over the whole spline, each segment between two control points taking an equal
	/// share. The end points are repeated so the curve starts and ends on them.
	/// </summary>
	private Vector3 GetPoint(float t)
	{
		if (points.Length == 1)
		{
			return points[0];
		}

		int segments = points.Length - 1;
		float u = t * segments;
		int i = Mathf.Min(Mathf.FloorToInt(u), segments - 1);
		float s = u - i;

		Vector3 p0 = points[Mathf.Max(i - 1, 0)];
		Vector3 p1 = points[i];
		Vector3 p2 = points[i + 1];
		Vector3 p3 = points[Mathf.Min(i + 2, segments)];

		// Uniform Catmull-Rom: passes through p1 at s = 0 and p2 at s = 1.
		return 0.5f * ((2f * p1) +
			(p2 - p0) * s +
			(2f * p0 - 5f * p1 + 4f * p2 - p3) * (s * s) +
			(3f * p1 - p0 - 3f * p2 + p3) * (s * s * s));
	}
}
