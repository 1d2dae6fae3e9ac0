using UnityEngine;

/// <summary>
/// The endless course line. Track space is z = distance along the run, x = lateral offset (right
/// positive) and y = height. The centre line swings gently from side to side in the ground plane
/// and hills rise above it; nothing repeats in a way that needs z to be wrapped.
/// </summary>
public class TrackPath : MonoBehaviour
{
	/// <summary>
	/// Sideways swing of the centre line, and the distance of one full swing left and right.
	/// </summary>
	public float CurveAmplitude = 40;
	public float CurveLength = 800;
	/// <summary>
	/// Hills rise from the flat base to HillHeight and back down every HillLength. They never go
	/// below the base, so a zone top with hills stays above its flat bottom.
	/// </summary>
	public float HillHeight = 6;
	public float HillLength = 240;

	/// <summary>
	/// hillScale 0 keeps the flat base, 1 adds the full hill. k weights the side-to-side curve: 1
	/// follows the path, 0 runs straight along world z.
	/// </summary>
	public Vector3 GetPoint(float z, float x = 0, float y = 0, float hillScale = 0, float k = 1)
	{
		PathPoint p = GetPathPoint(z, k);
		return p.Point + p.Binormal * x + Vector3.up * (y + GetHillHeight(z) * hillScale);
	}

	public Vector3 GetPoint(Vector3 trackPos, float hillScale, float k = 1)
	{
		return GetPoint(trackPos.z, trackPos.x, trackPos.y, hillScale, k);
	}

	/// <summary>
	/// The surface normal, from points one unit either side along and across the track.
	/// </summary>
	public Vector3 GetNormal(float z, float x, float hillScale)
	{
		Vector3 along = GetPoint(z + 1, x, 0, hillScale) - GetPoint(z - 1, x, 0, hillScale);
		Vector3 across = GetPoint(z, x + 1, 0, hillScale) - GetPoint(z, x - 1, 0, hillScale);
		return Vector3.Cross(along, across).normalized;
	}

	/// <summary>
	/// Heads along the flat path, then tilts onto the hill surface.
	/// </summary>
	public Quaternion GetFacing(float z, float x, float hillScale, float k)
	{
		return Quaternion.FromToRotation(Vector3.up, GetNormal(z, x, hillScale)) * GetRotationFacing(z, x, 0, k);
	}

	/// <summary>
	/// Looks one unit ahead along the path, pitched up or down by the hills at hillScale.
	/// </summary>
	public Quaternion GetRotationFacing(float z, float x, float hillScale = 0, float k = 1)
	{
		return Quaternion.LookRotation(GetPoint(z + 1, x, 0, hillScale, k) - GetPoint(z, x, 0, hillScale, k));
	}

	/// <summary>
	/// The flat centre line at z with its forward tangent and right-hand binormal.
	/// </summary>
	public PathPoint GetPathPoint(float z, float k)
	{
		float w = 2 * Mathf.PI / CurveLength;
		float swing = k * CurveAmplitude;
		Vector3 tangent = new Vector3(swing * w * Mathf.Cos(z * w), 0, 1).normalized;
		return new PathPoint(new Vector3(swing * Mathf.Sin(z * w), 0, z), tangent, VectorUtils.OrthogonalRight(tangent));
	}

	public float GetHillHeight(float z)
	{
		return HillHeight * 0.5f * (1 - Mathf.Cos(z * 2 * Mathf.PI / HillLength));
	}
}
