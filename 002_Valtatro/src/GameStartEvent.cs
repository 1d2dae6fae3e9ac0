/*
 * Describes the game_start analytics event, which is not a checkpoint.
 */
using System.Collections.Generic;

public class GameStartEvent : CustomEvent
{

    public string Name
    {
        get { return "game_start"; }
    }

    public Dictionary<string, string> Parameters
    {
        get {
            // A new dictionary is built on each read, so the id comes from the character current
            // at the moment the event is logged.
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            Character character = CharacterManager.Instance.GetCurrentCharacter();
            parameters.Add("character", character.Id);
            
            return parameters;
        }
    }

    public bool IsCheckpoint
    {
        get { return false; }
    }
}
