using UnityEngine;

/// <summary>
/// event handler that characters are alloed to use
/// </summary>
public delegate void CharacterManagerEventHandler(Character character);


/// <summary>
/// Members take implicit values 0 to 4 by position, so inserting or reordering changes them.
/// </summary>
public enum CharacterRewardType
{
    Fox,
    Panther,
    Elephant,
    Weasel,
    Gopher
}
