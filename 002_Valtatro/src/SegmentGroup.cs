using UnityEngine;

/// <summary>
/// Settings shared by the segments in a group; see how Segment combines them.
/// </summary>
public class SegmentGroup : MonoBehaviour
{
	public bool 	DrawShadow = true;
	public int 		LightmapLayer;
	public int 		TargetLightmapLayer;
	public int 		ProbabilityGroup = -1;
	public float	HillScale = 1;
	public float	BaseHillScale = 1;
}
