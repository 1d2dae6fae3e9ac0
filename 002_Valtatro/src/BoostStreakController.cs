/*
 * Emits streak particles only while boosts are active, 128 per second per boost.
 */
using UnityEngine;

public class BoostStreakController : BoostController
{
	protected override void UpdateBoosts (int boosts)
	{
		particleSystem.enableEmission = boosts > 0;
		particleSystem.emissionRate = boosts * 128.0f;
	}
}
