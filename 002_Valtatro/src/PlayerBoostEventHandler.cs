using UnityEngine;

/// <summary>
/// delegate for when boost's are received or redeemed
/// </summary>
public delegate void PlayerBoostEventHandler(PlayerBoost boost);
