using UnityEngine;

/// <summary>
/// Flux resistor event handler.
/// </summary>
public delegate void FluxResistorEventHandler(FluxResistorState state);
