/*
 * Per-type coin values read by CoinPickup; Coins is the base amount before any doubling.
 */
using UnityEngine;

public class CoinPickupTemplate : PropTemplate
{
	public bool IsRuby = false;
	public int Coins = 1;
	public float SoundInterval = 0.1f;
}
