/*
 * Holds the player's saved progress for each power up plus the double-coins flag, and writes it as
 * JSON through SaveManager. Load fills the list through FromJson, then builds the id map and adds
 * an entry for each power up that has SaveState set but was missing from the save.
 * GetPlayerPowerUp reads only that map, so lookups work only after Load. Level sums drive the
 * upgrade fraction and the choice of which power up to upgrade next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class PlayerPowerUps : JsonSerializable
{
    // save key
    public static string SaveKey = "PowerUps";

    // power ups
    public List<PlayerPowerUp> PowerUps { get; private set; }

    private Dictionary<string, PlayerPowerUp> powerUpMap;
    private bool coins2x;

    // events
    public event PlayerPowerUpsEventHandler OnCoins2xChanged;

    public bool Coins2x
    {
        get { return coins2x; }
        private set
        {
            if (coins2x == value)
                return;

            coins2x = value;
            Coins2xChanged();
        }
    }

    public float UpgradeFraction
    {
        // For example, levels 2 and 3 out of maximums 5 and 5 give 5 / 10 = 0.5.
        get { return (float)GetCurrentLevelSum() / (float)GetMaxLevelSum(); }
    }

    public bool HasUpgradeable
    {
        get { return GetMostUpgradeable() != null; }
    }

    public PlayerPowerUps()
    {
        Initialize();
    }

    public void Save()
    {
        SaveManager.Instance.Save(SaveKey, this);
    }

    public void Load()
    {
        SaveManager.Instance.Load(SaveKey, this);
        PopulatePowerUpMap();
    }

    public PlayerPowerUp GetPlayerPowerUp(string id)
    {
        // The Dictionary indexer throws KeyNotFoundException for an id not in the map.
        return powerUpMap[id];
    }

    public void Reset()
    {
        // Neither step saves here, unlike AddCoins2x and ResetCoins2x, which persist immediately.
        Coins2x = false;

        foreach (PlayerPowerUp playerPowerUp in PowerUps)
            playerPowerUp.Reset();
    }

    public void AddCoins2x()
    {
        Coins2x = true;
        Save();
    }

    public void ResetCoins2x()
    {
        Coins2x = false;
        Save();
    }

    public int GetCurrentLevelSum()
    {
        int sum = 0;
        foreach (PlayerPowerUp powerUp in PowerUps)
            sum += powerUp.CurrentLevel;

        return sum;
    }

    public int GetMaxLevelSum()
    {
        int sum = 0;
        foreach (PlayerPowerUp powerUp in PowerUps)
            sum += powerUp.MaxLevel;

        return sum;
    }

    /// <summary>
    /// Picks the upgradeable power up with the lowest CurrentLevel, or null when none can upgrade.
    /// A tie is settled by a coin flip in which each later tied candidate wins with probability one
    /// half, so the choice among ties is not uniform: with three tied, the last wins half the time
    /// and the first only a quarter.
    /// </summary>
    public PlayerPowerUp GetMostUpgradeable()
    {
        PlayerPowerUp playerPowerUp = null;

        foreach (PlayerPowerUp candidate in PowerUps)
        {
            if (!candidate.CanUpgrade)
                continue;

            if (playerPowerUp == null)
            {
                playerPowerUp = candidate;
            }
            else if(candidate.CurrentLevel < playerPowerUp.CurrentLevel)
            {
                playerPowerUp = candidate;
            }
            else if (candidate.CurrentLevel == playerPowerUp.CurrentLevel &&
                UnityEngine.Random.value < 0.5f)
            {
                playerPowerUp = candidate;
            }
        }

        return playerPowerUp;
    }

    private void Initialize()
    {
        PowerUps = new List<PlayerPowerUp>();
        powerUpMap = new Dictionary<string, PlayerPowerUp>();
    }

    // build a lookup map for quick reference between power up id and player data
    private void PopulatePowerUpMap()
    {
        foreach (PlayerPowerUp playerPowerUp in PowerUps)
        {
            // Dictionary.Add throws ArgumentException if the saved list holds the same id twice.
            powerUpMap.Add(playerPowerUp.PowerUpId, playerPowerUp);
        }

        AddNewPowerUps();
    }

    private void AddNewPowerUps()
    {
        List<PowerUp> powerUps = PowerUpManager.Instance.PowerUps;

        // add new power up data
        foreach (PowerUp powerUp in powerUps)
        {
            // check if power up data already exists
            if (powerUpMap.ContainsKey(powerUp.Id))
                continue;

            // Power ups without SaveState get no entry, so GetPlayerPowerUp throws for their ids.
            if (!powerUp.SaveState)
                continue;

            // create a power up data entry
            PlayerPowerUp playerPowerUp = new PlayerPowerUp();
            playerPowerUp.PowerUpId = powerUp.Id;

            // add to player power ups
            PowerUps.Add(playerPowerUp);

            // add to lookup map
            powerUpMap.Add(playerPowerUp.PowerUpId, playerPowerUp);
        }
    }

    private void Coins2xChanged()
    {
        if (OnCoins2xChanged != null)
            OnCoins2xChanged(this);
    }

    #region Serialization

    /// <summary>
    /// Output has the shape {"Coins2x": bool, "PowerUps": [...]}, with each element written by
    /// PlayerPowerUp.ToJson.
    /// </summary>
    public string ToJson()
    {
        StringBuilder stringBuilder = new StringBuilder();
        JsonWriter writer = new JsonWriter(stringBuilder);

        writer.WriteObjectStart();

        writer.WritePropertyName("Coins2x");
        writer.Write(Coins2x);

        writer.WritePropertyName("PowerUps");
        writer.WriteArrayStart();

        foreach (PlayerPowerUp playerPowerUp in PowerUps)
        {
            playerPowerUp.ToJson(writer);
        }

        writer.WriteArrayEnd();

        writer.WriteObjectEnd();

        return stringBuilder.ToString();
    }

    public void FromJson(string json)
    {
        // The list is replaced but not the map; Load rebuilds the map afterwards.
        PowerUps = new List<PlayerPowerUp>();

        JsonData jsonData = JsonMapper.ToObject(json);

        if (jsonData["Coins2x"] != null)
            Coins2x = (bool)jsonData["Coins2x"];

        JsonData powerUpJsonData = jsonData["PowerUps"];

        if (powerUpJsonData != null && powerUpJsonData.IsArray)
        {
            for (int index = 0; index < powerUpJsonData.Count; index++)
            {
                JsonData powerUpData = powerUpJsonData[index];
                PlayerPowerUp playerPowerUp = new PlayerPowerUp();
                playerPowerUp.FromJson(powerUpData);
                PowerUps.Add(playerPowerUp);
            }
        }
    }

    #endregion
}
