/*
 * Group-wide settings that, when assigned, override or scale the matching values on each Prop in
 * the group.
 */
using UnityEngine;

public class PropGroup : MonoBehaviour 
{
	public int 		TargetLightmapLayer;
	public bool 	DrawShadow = true;
	public int 		ProbabilityGroup = -1;
	public float	HillScale = 1;
	public float	HillAngleScale = 1;
}
