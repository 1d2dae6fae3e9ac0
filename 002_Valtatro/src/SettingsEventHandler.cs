/// <summary>
/// Raised by Settings when one of its values changes.
/// </summary>
public delegate void SettingsEventHandler(Settings settings);
