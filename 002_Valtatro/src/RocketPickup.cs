/*
 * A rocket pickup that only spawns, with a fixed probability, until the AchievementId achievement
 * is complete. Collecting it adds one step of progress to the "unlockGopher" achievement.
 */
using UnityEngine;

public class RocketPickup : PowerUpProp
{
	public float Probability = 0.5f;

	public string AchievementId = "unlockGopher";

	public override PowerUpType GetPowerUpType() 
	{
		return PowerUpType.Rocket;
	}
	
	public override bool SpawnActive() 
	{
		// Once the achievement is complete, this pickup is never chosen.
		if (AchievementManager.Instance.IsAchievementComplete(AchievementId)) {
			return false;
		}
		
		return Random.value < Probability;
	}

	public override void Spawned() 
	{
		// nothing to do
	}
		
	void OnTriggerEnter()
	{
		if (!Trigger()) return;
		PlayCollisionSound();
		// Progress goes to the literal "unlockGopher" ID, not to AchievementId.
		AchievementManager.Instance.AddAchievementProgress("unlockGopher", 1);
		gameObject.SetActive(false);
	}
}
