using UnityEngine;

/// <summary>
/// event handler for stats
/// </summary>
public delegate void PlayerStatEventHandler(PlayerStat stat);
