/*
 * Tracks whether the coin magnet is running and whether another may spawn, judged by distance
 * travelled. Activate turns it on, StartCountdown starts the timed expiry, and repeated Update
 * calls end it after Level.Duration seconds and recompute CanSpawn. Spawned records the spawn
 * distance, and Reset re-reads the level.
 */
using UnityEngine;


public class CoinMagnetState
{
	public event CoinMagnetEventHandler OnActiveChanged;

	private bool active;
	public bool Active
	{
		get
		{
			return active;
		}
		// Raises OnActiveChanged only on a real change; Reset writes the field directly, so it
		// raises nothing.
		private set
		{
			if (active == value) {
				return;
			}
			active = value;
			ActiveChanged();
		}
	}

	public bool CanSpawn { get; private set; }

	public GameObject HeldObject
	{
		get
		{
			return PowerUp.HeldObject;
		}
	}

	public Vector3 Range
	{
		get
		{
			return Level.Range;
		}
	}

	public float TravelTime
	{
		get
		{
			return Level.TravelTime;
		}
	}

	public bool AttractRubies
	{
		get
		{
			return Level.AttractRubies;
		}
	}

	public PowerUp PowerUp
	{
		get
		{
			return PowerUpManager.Instance.GetPowerUp("CoinMagnet");
		}
	}

	public CoinMagnetLevel Level { get; private set; }

	public Interpolate.Function Ease { get; private set; }

	private bool countdownStarted;
	private float countdownTime;

	private float lastActiveDistance;
	private float lastSpawnDistance;

	public CoinMagnetState()
	{
		Ease = Interpolate.Ease(Interpolate.EaseType.EaseInQuad);
		Reset();
	}

	public void Reset()
	{
		Level = PowerUpManager.Instance.GetCoinMagnetLevel();
		active = false;
		CanSpawn = false;
		countdownStarted = false;
		// Negative starting distances make the DistanceAfter and DistanceBetween gaps already met
		// at distance 0, leaving DistanceUntil as the only gate at the start.
		lastActiveDistance = -Level.DistanceAfter;
		lastSpawnDistance = -Level.DistanceBetween;
	}

	public void Activate()
	{
		Active = true;
		StatManager.Instance.Add("coinMagnetPickUps", 1);
	}

	public void Spawned()
	{
		lastSpawnDistance = GameManager.Instance.Player.DistanceTravelled;
		UpdateCanSpawn();
	}

	public void StartCountdown()
	{
		// Repeated calls keep the first start time, so the duration is not extended.
		if (countdownStarted) {
			return;
		}
		countdownStarted = true;
		countdownTime = Time.time;
	}

	public bool InRange(Vector3 p)
	{
		PlayerState player = GameManager.Instance.Player;
		if (player == null || player.Controller == null) {
			return false;
		}

		Vector3 pp = player.TrackPosition;
		float dx = Mathf.Abs(p.x - pp.x);
		float dy = Mathf.Abs(p.y - pp.y);
		float dz = Mathf.Abs(p.z - pp.z);

		// Box test: Range (2,1,5) accepts a point 1.5 across and 4 ahead, but not one 3 across.
		return dx <= Range.x && dy <= Range.y && dz <= Range.z;
	}

	public void Update()
	{
		UpdateActive();
		UpdateCanSpawn();
	}

	private void UpdateActive()
	{
		if (countdownStarted && Time.time - countdownTime >= Level.Duration) {
			Active = false;
			countdownStarted = false;
			lastActiveDistance = GameManager.Instance.Player.DistanceTravelled;
		}
	}

	private void UpdateCanSpawn()
	{
		if (Active) {
			CanSpawn = false;
			return;
		}

		PlayerState player = GameManager.Instance.Player;
		float d = player.DistanceTravelled;
		if (d < Level.DistanceUntil) {
			CanSpawn = false;
			return;
		}

		float d1 = d - lastActiveDistance;
		float d2 = d - lastSpawnDistance;
		// E.g. DistanceAfter 100, DistanceBetween 50, last active end at 200, last spawn at 280:
		// at 320, d1=120 passes but d2=40 fails.
		CanSpawn = d1 >= Level.DistanceAfter && d2 >= Level.DistanceBetween;
	}

	private void ActiveChanged()
	{
		if (OnActiveChanged != null) {
			OnActiveChanged(this);
		}
	}
}
