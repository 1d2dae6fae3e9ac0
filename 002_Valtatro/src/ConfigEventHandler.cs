/// <summary>
/// event handler for config events
/// </summary>
public delegate void ConfigEventHandler();
