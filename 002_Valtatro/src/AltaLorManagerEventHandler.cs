/// <summary>
/// event handler for AltaLorManager events
/// </summary>
public delegate void AltaLorManagerEventHandler();
