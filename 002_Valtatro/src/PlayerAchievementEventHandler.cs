using UnityEngine;

/// <summary>
/// event handler for player updates
/// </summary>
public delegate void PlayerAchievementEventHandler(PlayerAchievement achievement);
