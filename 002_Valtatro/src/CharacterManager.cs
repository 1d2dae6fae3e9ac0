using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the rider definitions from child objects, plus the saved player state (current rider and
/// unlock flags).
/// </summary>
public class CharacterManager : Singleton<CharacterManager>
{
	public List<Character> Characters { get; private set; }
	
	public Character Current
	{
		get { return GetCharacter(playerCharacters.CurrentCharacterId); }
	}
	
	public List<PlayerCharacter> PlayerCharacters
	{
		get { return playerCharacters.Characters; }
	}
	
	private const string ConfigSectionKey = "characters";
	
	private Dictionary<string, Character> characterMap;
	private PlayerCharacters playerCharacters;
	private ConfigSection config = new ConfigSection();
	
	public event CharacterManagerEventHandler OnCharacterSelected;
	public event CharacterManagerEventHandler OnCharacterUnlocked;
	public event CharactersUpdatedEventHandler OnCharactersUpdated;
	
	private void Awake()
	{
		// The map and saved state are built in Awake, so other components can query them from
		// Start onward.
		PopulateCharacters();
		LoadPlayerCharacters();
	}

	// Use this for initialization
	void Start ()
	{
		LoadConfig();
		// Runs at every launch, so riders tied to achievements completed earlier unlock here,
		// along with their events and analytics.
		UnlockAchievementCharacters();
	}
	
	// Saves the player characters to disk
	public void SavePlayerCharacters()
	{
		playerCharacters.Save();
	}
	
	// Select a character by ID
	public void SelectCharacter(string id)
	{
		// Skip selection of the character is the same
		if (id == playerCharacters.CurrentCharacterId) {
			return;
		}
		
		// Update player characters
		playerCharacters.CurrentCharacterId = id;
		playerCharacters.Save();
		
		// Notify listeners
		if (OnCharacterSelected != null) {
			OnCharacterSelected(GetCharacter(id));
		}
	}
	
	// Unlocks a character if it is still locked
	public void UnlockCharacter(string id)
	{
		PlayerCharacter character = GetPlayerCharacter(id);
		
		// Repeat unlocks are ignored, so the events and analytics fire only once per rider.
		if (character.Unlocked) {
			return;
		}
		
		// Update character unlocked
		character.Unlocked = true;
		playerCharacters.Save();
		
		// Notify listeners
		if (OnCharacterUnlocked != null) {
			OnCharacterUnlocked(GetCharacter(id));
		}
		
		SendUnlockAnalyticsEvent(id);
	}
	
	// Unlocks characters with achievement unlock type
	public void UnlockAchievementCharacters()
	{
		foreach (Character character in Characters) {
			if (!character.AchievementUnlock) {
				continue;
			}
			
			PlayerAchievement achievement = AchievementManager.Instance.GetPlayerAchievement(character.AchievementId);
			
			if (achievement.Complete) {
				UnlockCharacter(character.Id);
			}
		}
	}

	// Returns a character by its id
	public Character GetCharacter(string id)
	{
		// Throws KeyNotFoundException on unknown ids.
		return characterMap[id];
	}
	
	// Returns the next character
	public Character GetNextCharacter(string id)
	{
		// For an unknown id the index is -1, so next returns the first rider and previous the
		// rider before it, which is the last.
		int index = GetCharacterIndex(id);
		
		index++;
		
		if (index >= Characters.Count) {
			index = 0;
		}
		
		return Characters[index];
	}
	
	// Returns the previous character
	public Character GetPreviousCharacter(string id)
	{
		int index = GetCharacterIndex(id);
		
		index--;
		
		if (index < 0) {
			index = Characters.Count - 1;
		}
		
		return Characters[index];
	}
	
	// Returns the index of a character
	public int GetCharacterIndex(string id)
	{
		// Returns -1 when no rider matches.
		return Characters.FindIndex(p => p.Id == id);
	}
	
	// Returns the current character
	public Character GetCurrentCharacter()
	{
		return GetCharacter(playerCharacters.CurrentCharacterId);
	}
	
	// Returns player character object (with unlock info) by id
	public PlayerCharacter GetPlayerCharacter(string id)
	{
		return playerCharacters.GetPlayerCharacter(id);
	}
	
	private void OnConfigChanged()
	{
		ReadConfigSection();
	}
	
	// Loads data from the config
	private void LoadConfig()
	{
		// Load from disk
		ReadConfigSection();
		
		// Listen for updates
		Config.Instance.OnConfigChanged += OnConfigChanged;
	}
	
	// Reads the config section
	private void ReadConfigSection()
	{
		// The section key is repeated here instead of using ConfigSectionKey.
		Config.Instance.LoadSection("characters", config);
		UpdateCharactersFromConfig();
	}
	
	// Updates characters with latest config section
	private void UpdateCharactersFromConfig()
	{
		foreach (Character character in Characters) {
			character.UpdateFromConfig(config);
		}
		
		if (OnCharactersUpdated != null) {
			OnCharactersUpdated();
		}
	}
	
	// Populates characters list
	private void PopulateCharacters()
	{
		// Child order defines the Next and Previous cycle order.
		Characters = new List<Character>(GetComponentsInChildren<Character>());
		
		// Build character map
		characterMap = new Dictionary<string, Character>();
		
		foreach (Character character in Characters) {
			// A duplicate or null rider Id throws here.
			characterMap.Add(character.Id, character);
		}
	}
	
	// Loads the player characters
	private void LoadPlayerCharacters()
	{
		playerCharacters = new PlayerCharacters();
		playerCharacters.Load();
	}
	
	// Sends an analytics event for a character being unlocked
	private void SendUnlockAnalyticsEvent(string characterId)
	{
		UnlockCharacterEvent ev = new UnlockCharacterEvent();
		ev.CharacterId = characterId;
		AnalyticsManager.Instance.LogEvent(ev, false);
	}
}
