/*
 * Keeps the player's saved per-character state and the selected character id. Load fills
 * Characters from SaveManager and indexes them by id. It then appends an entry for every catalogue
 * character that has none, unlocked unless that character requires unlocking. Save writes the
 * whole set back under SaveKey as a JSON object holding CurrentCharacterId and a Characters array.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using LitJson;

public class PlayerCharacters : JsonSerializable
{
    public static string SaveKey = "Characters";
    
    public List<PlayerCharacter> Characters { get; private set; }
    
    /// <summary>
    /// Kept when the saved data has no CurrentCharacterId.
    /// </summary>
    public string CurrentCharacterId = "Fox";

    private Dictionary<string, PlayerCharacter> characterMap;
    
    public PlayerCharacters()
    {
        Initialize();
    }
    
    public void Save()
    {
        Singleton<SaveManager>.Instance.Save(PlayerCharacters.SaveKey, this);  
    }
    
    public void Load()
    {
        Singleton<SaveManager>.Instance.Load(PlayerCharacters.SaveKey, this);  
        PopulateCharacterMap();
    }
    
    /// <summary>
    /// Throws KeyNotFoundException for an unknown id; the map is empty until Load has run.
    /// </summary>
    public PlayerCharacter GetPlayerCharacter(string id)
    {
        return characterMap[id];
    }
    
    private void Initialize()
    {
        Characters = new List<PlayerCharacter>();
        characterMap = new Dictionary<string, PlayerCharacter>();
    }
    
    private void PopulateCharacterMap()
    {
        foreach (PlayerCharacter character in Characters)
        {
            // Add throws if the saved list holds the same CharacterId twice.
            characterMap.Add(character.CharacterId, character);
        }   
        
        AddNewCharacters();
    }
    
    // if we add new characters to the game, they have to be added
    // to the player characters list
    private void AddNewCharacters()
    {
        List<Character> characters = Singleton<CharacterManager>.Instance.Characters;
        foreach (Character character in characters)
        {
            // create the player character for this character if it doesn't exist
            if (characterMap.ContainsKey(character.Id))
               continue;
                
            PlayerCharacter playerCharacter = new PlayerCharacter();
            playerCharacter.CharacterId = character.Id;
            // Characters that need no unlock start unlocked; new entries are also written by the
            // next Save.
            playerCharacter.Unlocked = !character.RequiresUnlock;
            
            Characters.Add(playerCharacter);
            characterMap.Add(playerCharacter.CharacterId, playerCharacter);
        }
    }
    
    public string ToJson()
    {
        StringBuilder builder = new StringBuilder();
        JsonWriter writer = new JsonWriter(builder);

        writer.WriteObjectStart();
        writer.WritePropertyName("CurrentCharacterId");
        writer.Write(CurrentCharacterId);
        writer.WritePropertyName("Characters");
        // Each PlayerCharacter writes its own object into the same writer, giving the array
        // elements in list order.
        writer.WriteArrayStart();
        foreach (PlayerCharacter character in Characters)
        {
            character.ToJson(writer);
		}  
        writer.WriteArrayEnd();
        writer.WriteObjectEnd();
        return builder.ToString();
    }
    
    public void FromJson(string json)
    {
        // Replaces the list but not characterMap, which only Load rebuilds after this runs.
        Characters = new List<PlayerCharacter>();

        JsonData data = JsonMapper.ToObject(json);
        if (data["CurrentCharacterId"] != null)
            CurrentCharacterId = (string)data["CurrentCharacterId"];
        
        JsonData characterData = data["Characters"];
        // A missing or non-array Characters entry leaves the list empty.
        if (characterData != null && characterData.IsArray) {
            for (int i = 0; i < characterData.Count; ++i)
            {
                JsonData item = characterData[i];
                PlayerCharacter character = new PlayerCharacter();
                character.FromJson(item);
                Characters.Add(character);
            }
        }
    }
}
