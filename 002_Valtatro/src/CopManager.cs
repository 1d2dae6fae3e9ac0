/*
 * Keeps at most one cop in play, taken from the object pool. The next spawn is scheduled a random
 * MinSpawnInterval to MaxSpawnInterval beyond the player's travelled distance; once reached, a cop
 * is placed SpawnDistance ahead beside the track. Despawning returns it to the pool and schedules
 * the next one.
 */
using UnityEngine;

public class CopManager : Singleton<CopManager>
{
	public GameObject CopTemplate;
	public float SpawnDistance = 200.0f;
	public float MinSpawnInterval = 800.0f;
	public float MaxSpawnInterval = 1200.0f;

	private CopController activeCop;
	private float nextSpawnDistance;

	public bool CopActive { get { return activeCop != null; } }
	public CopController ActiveCop { get { return activeCop; } }

	private void Start()
	{
		ScheduleCop();
	}
	
	private void Update()
	{
		if (!Singleton<GameManager>.Instance.Game.Active)
			return;
		
		if (activeCop != null && activeCop.IsRetired)
			DespawnCop();
		
		SpawnCop();
	}

	public void ResetState()
	{
		DespawnCop();
		ScheduleCop();
	}

	public void RemoveCop()
	{
		DespawnCop();
	}

	private void ScheduleCop()
	{
		PlayerState player = Singleton<GameManager>.Instance.Player;
		// Falls back to 0 when no player exists yet.
		float startDistance = player != null ? player.DistanceTravelled : 0.0f;
		// Distance 1000 with a random interval of 900 schedules the next spawn at 1900.
		nextSpawnDistance = startDistance + Random.Range(MinSpawnInterval, MaxSpawnInterval);
	}

	private void DespawnCop()
	{
		if (activeCop == null)
			return;
		
		activeCop.CleanUp();
		Singleton<ObjectPool>.Instance.ReturnObject(activeCop.gameObject, false);
		activeCop = null;
		
		// Every despawn path measures the next interval from the player's current distance.
		ScheduleCop();
	}

	private void SpawnCop()
	{
		if (activeCop != null)
			return;
		
		PlayerState player = Singleton<GameManager>.Instance.Player;
		float distance = player.DistanceTravelled;
		float headroom = distance + SpawnDistance;
		
		if (distance >= nextSpawnDistance)
		{
			GameObject cop = Singleton<ObjectPool>.Instance.GetObject(CopTemplate, true);
			CopController controller = cop.GetComponent<CopController>();

			// Above 0.5 picks Left; track width 10 gives x = 5 + 6 = 11, negated to -11 on the
			// left.
			CopController.Side side = Random.value > 0.5 ? CopController.Side.Left : CopController.Side.Right;
			float x = Singleton<Track>.Instance.Width * 0.5f + 6.0f;
			if (side == CopController.Side.Left)
				x = -x;
			
			Vector3 position = new Vector3(x, 2.0f, headroom);
			controller.Initialize(position, side);
			
			activeCop = controller;
		}
	}
}
