/*
 * Keeps one player's persistent account: coins, lives, high score, the unlimited-play flag, play
 * counts and timestamps, the first-time-use and spent flags, and pending local notification ids.
 * Most public mutators change a value through a private setter and then call Save, which passes
 * the whole object to SaveManager under SaveKey. ToJson and FromJson define the stored shape. The
 * Coins, Lives, HighScore and UnlimitedPlays setters raise their event only when the value
 * actually changes, and this also happens when FromJson restores values. Store prompts are
 * scheduled by play count, and configured starting lives apply only to an account that has never
 * been serialized.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;


public class Account : JsonSerializable {
	/// <summary>
	/// Play-count thresholds for the store prompt: the first prompt is due at 5 total plays, and
	/// later gaps range from 10 to 100 plays (see ScheduleStorePrompt).
	/// </summary>
	public const int PlaysBeforeInitialUpgradePrompt = 5;
	public const int MinPlaysPerUpgradePrompt = 10;
	public const int MaxPlaysPerUpgradePrompt = 100;

	public static string SaveKey = "Account";

	public event AccountEventHandler OnCoinsChanged;
	public event AccountEventHandler OnLivesChanged;
	public event AccountEventHandler OnHighScoreChanged;
	public event AccountEventHandler OnUnlimitedPlaysChanged;

	public int Coins {
		get { return coins; }
		private set {
			if (coins == value) { return; }
			coins = value;
			CoinsChanged();
		}
	}
	private int coins;

	public int Lives {
		get { return lives; }
		private set {
			if (lives == value) { return; }
			lives = value;
			LivesChanged();
		}
	}
	private int lives;

	public int HighScore {
		get { return highScore; }
		private set {
			if (highScore == value) { return; }
			highScore = value;
			HighScoreChanged();
		}
	}
	private int highScore;

	public bool UnlimitedPlays {
		get { return unlimitedPlays; }
		private set {
			if (unlimitedPlays == value) { return; }
			unlimitedPlays = value;
			UnlimitedPlaysChanged();
		}
	}
	private bool unlimitedPlays;

	public long LastPlayTime {
		get { return lastPlayTime; }
		private set {
			if (lastPlayTime == value) { return; }
			lastPlayTime = value;
		}
	}
	private long lastPlayTime;

	public long FirstPlayTime {
		get { return firstPlayTime; }
		private set {
			if (firstPlayTime == value) { return; }
			firstPlayTime = value;
		}
	}
	private long firstPlayTime;

	public int SessionPlays {
		get { return sessionPlays; }
		private set {
			if (sessionPlays == value) { return; }
			sessionPlays = value;
		}
	}
	private int sessionPlays;

	public int TotalPlays {
		get { return totalPlays; }
		private set {
			if (totalPlays == value) { return; }
			totalPlays = value;
		}
	}
	private int totalPlays;

	public int NextStorePromptPlays {
		get { return nextStorePromptPlays; }
		private set {
			if (nextStorePromptPlays == value) { return; }
			nextStorePromptPlays = value;
		}
	}
	/// <summary>
	/// Starts at the initial threshold, so IsDueForStorePrompt becomes true once TotalPlays reaches
	/// 5.
	/// </summary>
	private int nextStorePromptPlays = PlaysBeforeInitialUpgradePrompt;

	public bool IsDueForStorePrompt {
		get { return TotalPlays >= NextStorePromptPlays; }
	}

	/// <summary>
	/// Whole seconds since the last AddSessionPlay. The stored value is in UtcNow ticks (100 ns
	/// units), so the tick difference becomes a TimeSpan whose seconds are floored; for example,
	/// 1.9 s gives 1.
	/// </summary>
	public int TimeSinceLastPlay {
		get {
			return Mathf.FloorToInt((float)new System.TimeSpan(System.DateTime.UtcNow.Ticks - lastPlayTime).TotalSeconds);
		}
	}

	public int TimeSinceFirstPlay {
		get {
			return Mathf.FloorToInt((float)new System.TimeSpan(System.DateTime.UtcNow.Ticks - firstPlayTime).TotalSeconds);
		}
	}

	public bool FTU {
		get { return ftu; }
		private set { ftu = value; }
	}
	private bool ftu = true;

	public bool HasSpent {
		get { return hasSpent; }
		private set { hasSpent = value; }
	}
	private bool hasSpent;

	public List<int> LocalNotifications {
		get { return localNotifications; }
	}
	/// <summary>
	/// Saved with the account, but AddLocalNotification does not save by itself, so new ids are
	/// written by the next call that does.
	/// </summary>
	private List<int> localNotifications = new List<int>();

	/// <summary>
	/// Set by ToJson or FromJson; once it is true, SetStartingLives leaves Lives alone, so
	/// configured starting lives never overwrite a saved or loaded balance.
	/// </summary>
	private bool saved;

	public void Save() {
		Singleton<SaveManager>.Instance.Save(SaveKey, this);
	}

	public void Load() {
		Singleton<SaveManager>.Instance.Load(SaveKey, this);
	}

	/// <summary>
	/// Returns the listed fields to defaults and saves. NextStorePromptPlays becomes 0, so
	/// IsDueForStorePrompt is true at once, while TotalPlays, HasSpent and local notifications keep
	/// their values.
	/// </summary>
	public void Reset() {
		Coins = 0;
		Lives = 0;
		HighScore = 0;
		UnlimitedPlays = false;
		LastPlayTime = 0;
		FirstPlayTime = 0;
		SessionPlays = 0;
		NextStorePromptPlays = 0;
		FTU = true;
		Save();
	}

	public void ResetCoins() {
		Coins = 0;
		Save();
	}

	public void ResetLives() {
		Lives = 0;
		Save();
	}

	/// <summary>
	/// Has an effect only before the first ToJson or FromJson on this instance, and does not save.
	/// </summary>
	public void SetStartingLives(int startingLives) {
		if (!saved) {
			Lives = startingLives;
		}
	}

	public void ResetHighScore() {
		HighScore = 0;
		Save();
	}

	public void ResetSessionPlays() {
		if (SessionPlays == 0) { return; }
		SessionPlays = 0;
		Save();
	}

	public void ResetUnlimitedPlays() {
		UnlimitedPlays = false;
		Save();
	}

	public void AddCoins(int coins) {
		Coins += coins;
		Save();
	}

	/// <summary>
	/// Subtracts the amount as given; CanAffordCoins tests the same Coins value against a cost.
	/// </summary>
	public void RemoveCoins(int coins) {
		Coins -= coins;
		Save();
	}

	public void AddLives(int lives) {
		Lives += lives;
		Save();
	}

	public void RemoveLives(int lives) {
		Lives -= lives;
		Save();
	}

	/// <summary>
	/// Counts a play in both counters and stamps the time as UtcNow ticks. firstPlayTime is set
	/// only while it is still 0, so it records the first play after creation or Reset. Both time
	/// fields are written directly and raise no events.
	/// </summary>
	public void AddSessionPlay() {
		SessionPlays++;
		TotalPlays++;
		lastPlayTime = System.DateTime.UtcNow.Ticks;
		if (firstPlayTime == 0) {
			firstPlayTime = lastPlayTime;
		}
		Save();
	}

	public void AddUnlimitedPlays() {
		UnlimitedPlays = true;
		Save();
	}

	/// <summary>
	/// HighScore only rises here; coins are added whatever the score, and a single Save covers
	/// both.
	/// </summary>
	public void UpdateValues(int score, int coins) {
		//update score if new score is higher
		if (score > highScore) {
			HighScore = score;
		}
		//add coins
		Coins += coins;
		//save
		Save();
	}

	public bool CanAffordCoins(int cost) {
		return Coins >= cost;
	}

	public bool CanAffordLives(int cost) {
		return Lives >= cost;
	}

	public void ClearFTU() {
		if (!FTU) { return; }
		FTU = false;
		Save();
	}

	public void SetSpent() {
		HasSpent = true;
		Save();
	}

	/// <summary>
	/// Spaces prompts by the player's upgrade progress: Mathf.Lerp clamps the fraction to 0..1 and
	/// the cast truncates. For example, fraction 0.25 gives 32.5, truncated to 32 plays, so with
	/// TotalPlays at 20 the next prompt is due at 52.
	/// </summary>
	public void ScheduleStorePrompt() {
		float upgradeFraction = Singleton<PowerUpManager>.Instance.PlayerPowerUps.UpgradeFraction;
		
		int playsTilNextPrompt = (int)Mathf.Lerp(MinPlaysPerUpgradePrompt, MaxPlaysPerUpgradePrompt, upgradeFraction);
		NextStorePromptPlays = TotalPlays + playsTilNextPrompt;
		Save();
	}

	#region Local Notifications

	public void AddLocalNotification(int notificationId) {
		localNotifications.Add(notificationId);
	}

	public void ClearLocalNotifications() {
		localNotifications.Clear();
		Save();
	}

	#endregion

	#region Serialization

	public string ToJson() {
		StringBuilder stringBuilder = new StringBuilder();
		// Marks the account as serialized, so later SetStartingLives calls are ignored.
		saved = true;
		LitJson.JsonWriter writer = new LitJson.JsonWriter(stringBuilder);
		// These property names must match the keys FromJson reads.
		writer.WriteObjectStart();
		writer.WritePropertyName("Coins");
		writer.Write(Coins);
		writer.WritePropertyName("Lives");
		writer.Write(Lives);
		writer.WritePropertyName("HighScore");
		writer.Write(HighScore);
		writer.WritePropertyName("UnlimitedPlays");
		writer.Write(UnlimitedPlays);
		writer.WritePropertyName("SessionPlays");
		writer.Write(SessionPlays);
		writer.WritePropertyName("TotalPlays");
		writer.Write(TotalPlays);
		writer.WritePropertyName("NextStorePromptPlays");
		writer.Write(NextStorePromptPlays);
		writer.WritePropertyName("LastPlayTime");
		writer.Write(LastPlayTime);
		writer.WritePropertyName("FirstPlayTime");
		writer.Write(FirstPlayTime);
		writer.WritePropertyName("FTU");
		writer.Write(FTU);
		writer.WritePropertyName("HasSpent");
		writer.Write(HasSpent);
		writer.WritePropertyName("LocalNotifications");
		writer.WriteArrayStart();
		foreach (int id in localNotifications) {
			writer.Write(id);
		}
		writer.WriteArrayEnd();
		writer.WriteObjectEnd();
		return stringBuilder.ToString();
	}

	public void FromJson(string json) {
		// Each key is optional: a missing key leaves the current value, and values go through the
		// setters so change events fire.
		LitJson.JsonData data = LitJson.JsonMapper.ToObject(json);
		saved = true;
		if (data["Coins"] != null) { Coins = (int)data["Coins"]; }
		if (data["Lives"] != null) { Lives = (int)data["Lives"]; }
		if (data["HighScore"] != null) { HighScore = (int)data["HighScore"]; }
		if (data["UnlimitedPlays"] != null) { UnlimitedPlays = (bool)data["UnlimitedPlays"]; }
		if (data["SessionPlays"] != null) { SessionPlays = (int)data["SessionPlays"]; }
		if (data["TotalPlays"] != null) { TotalPlays = (int)data["TotalPlays"]; }
		if (data["NextStorePromptPlays"] != null) { NextStorePromptPlays = (int)data["NextStorePromptPlays"]; }
		if (data["LastPlayTime"] != null) { LastPlayTime = (long)data["LastPlayTime"]; }
		if (data["FirstPlayTime"] != null) { FirstPlayTime = (long)data["FirstPlayTime"]; }
		if (data["FTU"] != null) { FTU = (bool)data["FTU"]; }
		if (data["HasSpent"] != null) { HasSpent = (bool)data["HasSpent"]; }
		LitJson.JsonData notificationIds = data["LocalNotifications"];
		// The list is cleared even when the stored array is missing or is not an array, which
		// leaves it empty.
		localNotifications.Clear();
		if (notificationIds == null || !notificationIds.IsArray) { return; }
		for (int i = 0; i < notificationIds.Count; i++) {
			int id = (int)notificationIds[i];
			localNotifications.Add(id);
		}
	}

	#endregion

	/// <summary>
	/// Each helper invokes its event only when it has subscribers, passing this account as the
	/// sender.
	/// </summary>
	private void CoinsChanged() {
		if (OnCoinsChanged != null) {
			OnCoinsChanged(this);
		}
	}

	private void LivesChanged() {
		if (OnLivesChanged != null) {
			OnLivesChanged(this);
		}
	}

	private void HighScoreChanged() {
		if (OnHighScoreChanged != null) {
			OnHighScoreChanged(this);
		}
	}

	private void UnlimitedPlaysChanged() {
		if (OnUnlimitedPlaysChanged != null) {
			OnUnlimitedPlaysChanged(this);
		}
	}
}
