using UnityEngine;
using LitJson;

public enum CharacterRewardType {
	None,
	Reward,
	Ad
}

/// <summary>
/// Rider definition. Name, Bio and Coins can be overridden from the remote config, keyed by Id.
/// </summary>
public class Character : MonoBehaviour
{
	// ID
	public string Id;
	
	// Character name
	public string Name;
	
	// Description of the character
	public string Bio;
	
	// Cost in coins to unlock
	public int Coins;
	/// <summary>
	/// A coin price of zero or less means no coin unlock.
	/// </summary>
	public bool CoinUnlock
	{
		get { return Coins > 0; }
	}
	
	// Achievement unlock
	public string AchievementId;
	public bool AchievementUnlock
	{
		get { return AchievementId != null && AchievementId.Length > 0; }
	}
	
	public bool RequiresUnlock
	{
		get { return CoinUnlock || AchievementUnlock; }
	}
	
	// The reward token when unlocked
	public string RewardToken;
	// Type of reward
	public CharacterRewardType RewardType;
	
	// Model to use in the game, CharacterObject component for animations
	public GameObject GameCharacter;
	
	// Model to use on the title screen, CharacterObject component for animations
	public GameObject UICharacter;	
	// Model and materials to use out in the world, CharacterObject component for animations
	public GameObject DropshipCharacter;

	// Model and materials to use out in the world, CharacterObject component for animations
	public GameObject RagdollCharacter;
		
	// The skater's default board game prefab
	public GameObject Board;
	// The skater's default board ui prefab
	public GameObject UIBoard;
	
	// Sound to play when selected
	public AudioClip SelectSound;
	public float SelectSoundDelay;
	public float SelectDuration = 1.8f;
	public float SelectSoundPitch = 1f;
	public float SelectSoundVolume = 1f;

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	// Updates values from a config section
	public void UpdateFromConfig(ConfigSection config)
	{
		JsonData data = config.GetData(Id);
		
		if (data == null) {
			return;
		}
		
		// LitJson's indexer throws on a missing key, so an absent field stops the update instead
		// of being skipped.
		if (data["Name"] != null) {
			Name = (string)data["Name"];
		}
		
		if (data["Bio"] != null) {
			Bio = (string)data["Bio"];
		}
		
		if (data["Coins"] != null) {
			// The JsonData cast throws if Coins is not an integer in the config.
			Coins = (int)data["Coins"];
		}
	}
}
