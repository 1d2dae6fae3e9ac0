/*
 * Singleton that gathers the PowerUp components under its object, indexes them by Id, loads the
 * player's saved levels and applies the "powerUps" config section to each level. Awake builds the
 * map and loads player data. Start reads config and re-reads it whenever Config reports a change.
 * Level getters go through the player's current level, except Coins2x, which always uses level 0.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class PowerUpManager : Singleton<PowerUpManager>
{
	#region Config Keys

	private const string ConfigSectionKey = "powerUps";

	#endregion

	private ConfigSection config = new ConfigSection();

	public List<PowerUp> PowerUps { get; private set; }

	private Dictionary<string, PowerUp> powerUpMap;
	private PlayerPowerUps playerPowerUps;
	public PlayerPowerUps PlayerPowerUps { get { return playerPowerUps; } }

	private void Awake()
	{
		PopulatePowerUps();
		LoadPlayerPowerUps();
	}

	private void Start()
	{
		LoadConfig();
	}

	public PowerUp GetPowerUp(string id)
	{
		// Throws KeyNotFoundException for an unknown id, since the dictionary indexer is used.
		return powerUpMap[id];
	}

	public PlayerPowerUp GetPlayerPowerUp(string id)
	{
		return playerPowerUps.GetPlayerPowerUp(id);
	}

	public PowerUpLevel GetPowerUpLevel(string id)
	{
		PlayerPowerUp p = GetPlayerPowerUp(id);
		return p.GetPowerUpLevel();
	}

	public BoostLevel GetBoostLevel()
	{
		// The cast assumes the Boost power-up's level components are BoostLevel; any other type
		// throws InvalidCastException.
		return (BoostLevel)GetPowerUpLevel("Boost");
	}

	public ShieldLevel GetShieldLevel()
	{
		return (ShieldLevel)GetPowerUpLevel("Shield");
	}

	public CoinMagnetLevel GetCoinMagnetLevel()
	{
		return (CoinMagnetLevel)GetPowerUpLevel("CoinMagnet");
	}

	public FluxResistorLevel GetFluxResistorLevel()
	{
		return (FluxResistorLevel)GetPowerUpLevel("FluxResistor");
	}

	public Coins2xLevel GetCoins2xLevel()
	{
		return (Coins2xLevel)GetPowerUp("Coins2x").Levels[0];
	}

	public void SavePlayerPowerUps()
	{
		playerPowerUps.Save();
	}

	private void OnConfigChanged()
	{
		ReadConfigSection();
	}

	private void LoadConfig()
	{
		ReadConfigSection();
		Config.Instance.OnConfigChanged += OnConfigChanged;
	}

	private void ReadConfigSection()
	{
		Config.Instance.LoadSection(ConfigSectionKey, config);
		UpdatePowerUpsFromConfig();
	}

	private void UpdatePowerUpsFromConfig()
	{
		foreach (PowerUp p in PowerUps) {
			p.UpdateFromConfig(config);
		}
	}

	private void PopulatePowerUps()
	{
		PowerUps = new List<PowerUp>(GetComponentsInChildren<PowerUp>());
		powerUpMap = new Dictionary<string, PowerUp>();
		foreach (PowerUp p in PowerUps) {
			p.PopulateLevels();
			// Duplicate Ids throw here, because Add rejects existing keys.
			powerUpMap.Add(p.Id, p);
		}
	}

	private void LoadPlayerPowerUps()
	{
		playerPowerUps = new PlayerPowerUps();
		playerPowerUps.Load();
	}
}
