/// <summary>
/// delegate for shield state events
/// </summary>
public delegate void ShieldEventHandler(ShieldState state);
