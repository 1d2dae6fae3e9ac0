/*
 * Decides whether a double-coins pickup may spawn: Reset loads the level, and Update and Spawned
 * recompute CanSpawn from the player's distance since the last spawn.
 */
using UnityEngine;

public class Coins2xState
{
    // public coins 2x interface
    public bool CanSpawn { get; private set; }
    public Coins2xLevel Level { get; private set; }

    // last spawn distance
    private float lastSpawnDistance;

    public Coins2xState()
    {
        Reset();
    }

    public void Reset()
    {
        Level = PowerUpManager.Instance.GetCoins2xLevel();
        CanSpawn = false;
        // Starting one gap back means the gap is already met at distance zero, so CanSpawn turns
        // true once DistanceTravelled rises above zero.
        lastSpawnDistance = -Level.DistanceBetween;
    }

    public void Update()
    {
        UpdateCanSpawn();
    }

    public void Spawned()
    {
        lastSpawnDistance = GameManager.Instance.Player.DistanceTravelled;
        UpdateCanSpawn();
    }

    private void UpdateCanSpawn()
    {
        PlayerState player = GameManager.Instance.Player;

        // get distances
        float playerDistance = player.DistanceTravelled;
        float spawnedDistance = playerDistance - lastSpawnDistance;

        CanSpawn =
            !player.HasCoins2x &&
            spawnedDistance > Level.DistanceBetween;
    }
}
