/*
 * Per-type boost values that BoostPad reads through its Template; the defaults apply unless they
 * are set on the template asset.
 */
using UnityEngine;

public class BoostPadTemplate : PropTemplate 
{
	public Vector3 Acceleration = new Vector3(0, 0, 80);
	public float MaxSpeedIncrement = 20;
	public float Duration = 2;
	public float Tilt = -15;
}
