using UnityEngine;

/// <summary>
/// handles the event where characters has been updated
/// </summary>
public delegate void CharactersUpdatedEventHandler();
