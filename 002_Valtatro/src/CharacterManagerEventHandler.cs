using UnityEngine;

/// <summary>
/// event handler that characters are alloed to use
/// </summary>
public delegate void CharacterManagerEventHandler(Character character);
