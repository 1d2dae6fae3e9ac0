/*
 * A coin magnet pickup. Its spawn depends on the player's CoinMagnetState being able to spawn and
 * on the level's probability. Collecting it activates the magnet unless one is already running.
 */
using UnityEngine;

public class CoinMagnetPickup : PowerUpProp
{
	public override PowerUpType GetPowerUpType() {
		return PowerUpType.CoinMagnet;
	}
	
	public override bool SpawnActive() {
		CoinMagnetState coinMagnet = GameManager.Instance.Player.CoinMagnet;
		
		if (!coinMagnet.CanSpawn) {
			return false;
		}
		
		return Random.value < coinMagnet.Level.Probability;
	}
	
	public override void Spawned() {
		CoinMagnetState coinMagnet = GameManager.Instance.Player.CoinMagnet;
		// Reports the spawn to the magnet state; this is called only for the pickup that
		// PowerUpPickup finally chose.
		coinMagnet.Spawned();
	}
	
	void OnTriggerEnter() {
		if (!Trigger()) return;
		
		PlayerState player = GameManager.Instance.Player;
		// While a magnet is active the pickup remains, but Trigger() has already marked it used,
		// so later contacts do nothing.
		if (player.CoinMagnet.Active) {
			return;
		}
		
		PlayCollisionSound();
		player.CoinMagnet.Activate();
		gameObject.SetActive(false);
	}
}
