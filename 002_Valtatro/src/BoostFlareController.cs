/*
 * Swaps the lens flare asset to match the boost count, clamped into the Flares index range.
 */
using UnityEngine;

public class BoostFlareController : BoostController
{
	public Flare[] Flares;

	private LensFlare lensFlare;

	public void Start()
	{
		lensFlare = GetComponent<LensFlare>();
	}

	protected override void UpdateBoosts (int boosts)
	{
		// E.g. with 3 flares, 5 boosts selects Flares[2].
		int max = Flares.Length;
		if (boosts < 0) {
			boosts = 0;
		} else if (boosts >= max) {
			boosts = max - 1;
		}

		if (lensFlare != null) {
			lensFlare.flare = Flares[boosts];
		}
	}
}
