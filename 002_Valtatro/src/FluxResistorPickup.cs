/*
 * A flux resistor pickup that is gated by FluxResistorState's CanSpawn and level probability.
 * Collecting it makes the resistor available, unless one is already available.
 */
using UnityEngine;

public class FluxResistorPickup : PowerUpProp
{
	public override PowerUpType GetPowerUpType() {
		return PowerUpType.FluxResistor;
	}
	
	public override bool SpawnActive() {
		FluxResistorState resistor = GameManager.Instance.Player.FluxResistor;
		if (!resistor.CanSpawn) {
			return false;
		}
		return Random.value < resistor.Level.Probability;
	}
	
	public override void Spawned() {
		FluxResistorState resistor = GameManager.Instance.Player.FluxResistor;
		// Reports the spawn to the resistor state; this is called only for the chosen pickup.
		resistor.Spawned();
	}
	
	void OnTriggerEnter() {
		if (!Trigger()) return;
		
		PlayerState player = GameManager.Instance.Player;
		// If a resistor is already held, the pickup stays in the world but its trigger is spent,
		// so it can't be collected later.
		if (player.FluxResistor.Available) {
			return;
		}
		
		PlayCollisionSound();
		player.FluxResistor.SetAvailable();
		gameObject.SetActive(false);
	}
}
