using UnityEngine;

/// <summary>
/// Coin magnet event handler.
/// </summary>
public delegate void CoinMagnetEventHandler(CoinMagnetState state);
