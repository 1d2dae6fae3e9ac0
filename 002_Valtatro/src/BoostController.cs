/*
 * Each frame, calls UpdateBoosts when the player's active boost count changes; frames without a
 * player controller are skipped.
 */
using UnityEngine;

public abstract class BoostController : MonoBehaviour
{
	/// <summary>
	/// Starts at -1 so the first poll normally triggers UpdateBoosts.
	/// </summary>
	private int _boosts = -1;

	public virtual void Update()
	{
		PlayerState player = GameManager.Instance.Player;
		if (player.Controller == null) {
			return;
		}

		int boosts = GameManager.Instance.Player.Boost.ActiveBoosts;
		if (_boosts != boosts) {
			UpdateBoosts(boosts);
		}
		_boosts = boosts;
	}

	protected abstract void UpdateBoosts (int boosts);
}
