/*
 * Holds one power-up's id and the player's upgrade level, bounded by that power-up's MaxLevel.
 * Level changes save all player power-ups and raise OnLevelChanged. Upgrades also log an analytics
 * event.
 */
using UnityEngine;
using LitJson;


public class PlayerPowerUp
{
	public event PlayerPowerUpEventHandler OnLevelChanged;

	public string PowerUpId;

	public int CurrentLevel { get; private set; }

	public PowerUp PowerUp
	{
		get
		{
			return PowerUpManager.Instance.GetPowerUp(PowerUpId);
		}
	}

	public int MaxLevel
	{
		get
		{
			return PowerUp.MaxLevel;
		}
	}

	public bool IsMaxLevel
	{
		get
		{
			return CurrentLevel >= MaxLevel;
		}
	}

	public bool CanUpgrade
	{
		get
		{
			return !IsMaxLevel;
		}
	}

	public PlayerPowerUp()
	{
		CurrentLevel = 0;
	}

	public PowerUpLevel GetPowerUpLevel()
	{
		// CurrentLevel indexes Levels; MaxLevel is Levels.Length - 1, so any level from 0 to
		// MaxLevel is a valid index.
		return PowerUp.Levels[CurrentLevel];
	}

	public void Reset()
	{
		CurrentLevel = 0;
		PowerUpManager.Instance.SavePlayerPowerUps();
		LevelChanged();
	}

	public void AddLevel()
	{
		if (!CanUpgrade) {
			return;
		}

		CurrentLevel++;
		CurrentLevel = Mathf.Min(CurrentLevel, MaxLevel);
		PowerUpManager.Instance.SavePlayerPowerUps();
		LevelChanged();
		SendUpgradeAnalyticsEvent();
	}

	private void LevelChanged()
	{
		if (OnLevelChanged != null) {
			OnLevelChanged(this);
		}
	}

	private void SendUpgradeAnalyticsEvent()
	{
		UpgradePowerUpEvent evt = new UpgradePowerUpEvent();
		evt.PowerUpId = PowerUpId;
		evt.UpgradeLevel = CurrentLevel;
		AnalyticsManager.Instance.LogEvent(evt, false);
	}

	public void ToJson(JsonWriter writer)
	{
		writer.WriteObjectStart();
		writer.WritePropertyName("PowerUpId");
		writer.Write(PowerUpId);
		writer.WritePropertyName("CurrentLevel");
		writer.Write(CurrentLevel);
		writer.WriteObjectEnd();
	}

	public void FromJson(JsonData data)
	{
		PowerUpId = (string)data["PowerUpId"];
		if (data["CurrentLevel"] != null) {
			CurrentLevel = (int)data["CurrentLevel"];
			// A stored level above MaxLevel, e.g. 5 when 4 levels exist (MaxLevel 3), is lowered
			// to 3; PowerUpId must be set first because MaxLevel looks up the power-up by it.
			CurrentLevel = Mathf.Min(CurrentLevel, MaxLevel);
		}
	}
}
