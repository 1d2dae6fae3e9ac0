/*
 * Base for pooled signs along the track. While the game is active it despawns signs outside the
 * window from DespawnDistance behind the player to SpawnDistance ahead, then lets the subclass
 * spawn. Signs come from and return to the object pool, and every tracked sign is despawned on
 * game reset.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class TrackSigns : MonoBehaviour
{
    public GameObject SignPrefab;
    public int PreinstantiateCount = 2;
    public float SpawnDistance = 150.0f;
    public float DespawnDistance = 20.0f;
    
    private List<TrackSign> signs = new List<TrackSign>();

    protected virtual void Start()
	{
		Singleton<ObjectPool>.Instance.Preinstantiate(SignPrefab, PreinstantiateCount, false);
		Singleton<GameManager>.Instance.Game.OnGameReset += OnGameReset;
	}

	protected virtual void Update()
	{
		if (!Singleton<GameManager>.Instance.Game.Active)
			return;

		// Iterates over a copy because Despawn removes from the list.
		foreach (TrackSign sign in signs.ToArray())
		{
			if (!IsSignVisible(sign.TrackPosition))
				Despawn(sign);
		}

		UpdateSpawns();
	}

	protected bool IsSignVisible(Vector3 p)
    {
        float playerTrackZ = Singleton<GameManager>.Instance.Player.Controller.TrackPosition.z;
        float trackMinZ = playerTrackZ - DespawnDistance;
        float trackMaxZ = playerTrackZ + SpawnDistance;
        // With the player at 1000 and default distances, z from 980 to 1150 counts as visible.
        return p.z >= trackMinZ && p.z <= trackMaxZ;
    }

    protected TrackSign Spawn(Vector3 p)
    {
		GameObject obj = Singleton<ObjectPool>.Instance.GetObject(SignPrefab, true);
		TrackSign sign = obj.GetComponent<TrackSign>();
        signs.Add(sign);

		sign.Place(p);
		return sign;
    }

    protected void Despawn(TrackSign sign)
    {
		Singleton<ObjectPool>.Instance.ReturnObject(sign.gameObject, false);
		signs.Remove(sign);
    }

	protected virtual void GameReset()
    {
        foreach (TrackSign sign in signs.ToArray())
            Despawn(sign);
    }

    protected abstract void UpdateSpawns();

	private void OnGameReset(GameState state)
	{
		GameReset();
	}
}
