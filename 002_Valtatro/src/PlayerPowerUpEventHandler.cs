/*
 * Two void callback signatures: one for a PlayerPowerUp, one for PlayerPowerUps.
 */
using UnityEngine;

public delegate void PlayerPowerUpEventHandler(PlayerPowerUp playerPowerUp);
public delegate void PlayerPowerUpsEventHandler(PlayerPowerUps playerPowerUps);
