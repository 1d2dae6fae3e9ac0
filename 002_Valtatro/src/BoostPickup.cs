/*
 * A boost canister pickup whose spawn chance depends on how many canisters the player holds. The
 * chance is damped for a while after any canister spawns. Collecting it adds a canister, but only
 * when there is room.
 */
using UnityEngine;

public class BoostPickup : PowerUpProp
{
	public AudioClip FailSound;
	public float[]	Probabilities;
	public float ProbabilityScaleTime = 5;
	/// <summary>
	/// Static, so one recent spawn of any BoostPickup lowers the chance for every other instance.
	/// </summary>
	static float lastActiveTime = 0;
	
	public override PowerUpType GetPowerUpType() {
		return PowerUpType.Boost;
	}

	public override bool SpawnActive() {
		PlayerState player = GameManager.Instance.Player;
		// Indexed by the current canister count, so Probabilities needs an entry for every count
		// the player can reach; a shorter array throws here.
		float probability = Probabilities[player.Boost.Canisters];
		
		// Make it less likely to spawn if already spawned recently.
		probability *= Mathf.Min(1, (Time.time - lastActiveTime) / ProbabilityScaleTime);
		
		// Example: with ProbabilityScaleTime 5, a base 0.5 and a last spawn 2 seconds ago, the
		// chance becomes 0.5 × 0.4 = 0.2. After 5 seconds or more the full 0.5 applies.
		bool spawned = Random.value < probability;

		if (spawned) {
			lastActiveTime = Time.time;
		}
		return spawned;
	}
	
	public override void Spawned() {
		// Nothing to do: the canister is added when collected.
	}
	
	void OnTriggerEnter() {
		if (!Trigger()) return;
		
		PlayerState player = GameManager.Instance.Player;
		// When the player has no room, the pickup stays visible but its trigger is spent, so it
		// cannot be collected on a later pass.
		if (player.Boost.CanistersFull) {
			PlayFailSound();
			
		} else {
			PlayCollisionSound();
			player.Boost.AddCanister();
			gameObject.SetActive(false);
		}
	}
	
	void PlayFailSound() {
		PlayerState player = GameManager.Instance.Player;
		if (FailSound != null) {
			player.Controller.PlayOneShot(FailSound);
		}
	}
}
