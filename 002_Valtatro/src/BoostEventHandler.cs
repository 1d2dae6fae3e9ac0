using UnityEngine;

/// <summary>
/// Boost event handler.
/// </summary>
public delegate void BoostEventHandler(BoostState state);
