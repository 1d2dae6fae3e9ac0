/*
 * A coin or ruby that adds coins to the player when touched, doubled while Coins2x is active. It
 * also counts toward achievements and stats. Each frame it checks the player's coin magnet; once
 * in range, it latches into an attracting state and eases toward the player. ResetState clears
 * that state so a reused instance starts still.
 */
using UnityEngine;

public class CoinPickup : Prop
{
	public int Coins  { get { return ((CoinPickupTemplate) Template).Coins; } }
	public bool		IsRuby { get { return ((CoinPickupTemplate) Template).IsRuby; } }
	public float SoundInterval { get { return ((CoinPickupTemplate) Template).SoundInterval; } }

	/// <summary>
	/// Static, so every coin shares one sound timer; a burst of pickups plays at most one sound per
	/// SoundInterval.
	/// </summary>
	static float soundStartedTime = 0;
	Vector3 attractStartPosition;
	float 	attractStartTime;
	bool 	attracting;

	void Update() {
		UpdateAttracting();
	}

	void OnTriggerEnter() {
		if (!Trigger()) return;
		
		PlayerState player = GameManager.Instance.Player;

		// Example: with SoundInterval 0.1, coins touched at t = 1.00, 1.05 and 1.12 play sounds at
		// 1.00 and 1.12 only.
		if (Time.time - soundStartedTime > SoundInterval) {
			PlayCollisionSound();
			soundStartedTime = Time.time;
		}

		gameObject.SetActive(false);

		// Example: a 5-coin pickup gives 10 while HasCoins2x is set. The doubled value also feeds
		// the coin stats, but a ruby always counts as 1 ruby.
		int coins = Coins * (player.HasCoins2x ? 2 : 1);
		player.AddCoins(coins);

		if (IsRuby) {
			AchievementManager.Instance.AddGroupProgress("rubies", 1);
			StatManager.Instance.Add("rubies", 1d);
			
		} else {
			AchievementManager.Instance.AddGroupProgress("coins", coins);
			StatManager.Instance.Add("coins", coins);
		}
	}

	public override void ResetState() {
		base.ResetState();
		attracting = false;
	}

	void UpdateAttracting() {
		PlayerState player = GameManager.Instance.Player;
		if (player == null || player.Controller == null) return;

		CoinMagnetState coinMagnet = player.CoinMagnet;
		// Once attraction has started it goes on even if the magnet runs out, so a coin already in
		// flight still reaches the player.
		if (!coinMagnet.Active && !attracting) return;

		if (IsRuby && !coinMagnet.AttractRubies) return;

		// The start position and time are recorded once, on the first frame in range; the magnet
		// countdown is also started from here.
		if (coinMagnet.InRange(TrackPosition) && !attracting) {
			attracting = true;
			attractStartPosition = transform.position;
			attractStartTime = Time.time;
			coinMagnet.StartCountdown();
		}

		if (attracting) {
			// The offset is measured from the fixed start point to the player's current position
			// each frame, so the path follows a moving player.
			Vector3 delta = player.Controller.transform.position - attractStartPosition;
			transform.localPosition = Interpolate.Ease(
				coinMagnet.Ease, 
				attractStartPosition, 
				delta, 
				Time.time - attractStartTime, 
				coinMagnet.TravelTime);
		}
	}
}
