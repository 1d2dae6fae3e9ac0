/*
 * Lists the power-up props that PowerUpPickup maps by type.
 */
using UnityEngine;

public class PowerUpPickupTemplate : PropTemplate
{
	public Prop[] PowerUps;
}
