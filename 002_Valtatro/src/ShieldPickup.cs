/*
 * A shield pickup that is gated by ShieldState's CanSpawn and level probability. Collecting it
 * activates the shield, unless one is already active.
 */
using UnityEngine;

public class ShieldPickup : PowerUpProp
{
	public ShieldPickup() {
	}

	public override PowerUpType GetPowerUpType() {
		return PowerUpType.Shield;
	}
	
	public override bool SpawnActive() {
		ShieldState shield = GameManager.Instance.Player.Shield;
		if (!shield.CanSpawn) {
			return false;
		}
		
		return Random.value < shield.Level.Probability;
	}
	
	public override void Spawned() {
		ShieldState shield = GameManager.Instance.Player.Shield;
		// Reports the spawn to the shield state; this is called only for the pickup PowerUpPickup
		// finally chose.
		shield.Spawned();
	}
	
	void OnTriggerEnter() {
		if (!Trigger()) return;
		
		PlayerState player = GameManager.Instance.Player;
		// With an active shield the pickup stays visible, but Trigger() has already spent it.
		if (player.Shield.Active) {
			return;
		}
		
		PlayCollisionSound();
		player.Shield.Activate();
		gameObject.SetActive(false);
	}
}
