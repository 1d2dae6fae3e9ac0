/*
 * Sets the renderer's material from Materials by boost count, clamping the count to a valid index.
 */
using UnityEngine;

public class BoostHaloController : BoostController
{
	public Material[] Materials;

	protected override void UpdateBoosts (int boosts)
	{
		int max = Materials.Length;
		if (boosts < 0) {
			boosts = 0;
		} else if (boosts >= max) {
			boosts = max - 1;
		}
		renderer.material = Materials[boosts];
	}
}
