/*
 * A Coins2x power-up pickup that is gated by Coins2xState's CanSpawn and level probability. Unlike
 * the other pickups, it grants the effect on every collection without checking whether one is
 * already active.
 */
using UnityEngine;

public class Coins2xPickup : PowerUpProp
{
	public override PowerUpType GetPowerUpType() {
		return PowerUpType.Coins2x;
	}
	
	public override bool SpawnActive() {
		Coins2xState coins2x = GameManager.Instance.Player.Coins2x;

		if (!coins2x.CanSpawn) {
			return false;
		}
		
		// The comparison is <= here, where the other pickups use <.
		return Random.value <= coins2x.Level.Probability;
	}
	
	
	public override void Spawned() {
		Coins2xState coins2x = GameManager.Instance.Player.Coins2x;
		// Reports the spawn to the Coins2x state for the pickup PowerUpPickup finally chose.
		coins2x.Spawned();
	}
	
	void OnTriggerEnter() {
		if (!Trigger()) return;
		
		PlayerState player = GameManager.Instance.Player;
		player.AddCoins2x();
		PlayCollisionSound();
		
		gameObject.SetActive(false);
	}
}
