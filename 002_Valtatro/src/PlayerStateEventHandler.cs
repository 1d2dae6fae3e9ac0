using UnityEngine;

/// <summary>
/// delegate for player state events
/// </summary>
public delegate void PlayerStateEventHandler(PlayerState state);
