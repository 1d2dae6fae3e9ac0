/*
 * Per-player state for one achievement (progress, completion and redemption), tied to its
 * Achievement definition, which each access looks up again through AchievementManager by
 * AchievementId. Progress is clamped to the definition's goal. SetComplete acts once, feeding
 * linked achievements and analytics, and RedeemReward pays out through the Account and then saves
 * the player achievement set. CompareTo orders general lists and GameOverComparison orders the
 * game-over screen, while ToJson and FromJson handle one JSON object per record and skip transient
 * ones.
 */
using UnityEngine;
using LitJson;

public class PlayerAchievement : System.IComparable<PlayerAchievement> {

	public string AchievementId;
	public virtual string Id {
		get { return AchievementId; }
	}
	public virtual string Name {
		get { return Achievement.Name; }
	}
	public virtual string Description {
		get { return Achievement.Description; }
	}
	public int Progress { get; protected set; }
	public bool Complete { get; protected set; }
	public bool Redeemed { get; protected set; }

	public Achievement Achievement {
		get { return Singleton<AchievementManager>.Instance.GetAchievement(AchievementId); }
	}
	public PlayerAchievement Parent {
		get { return Singleton<AchievementManager>.Instance.PlayerAchievements.GetPlayerAchievement(Achievement.ParentId); }
	}
	public bool HasParent {
		get { return Parent != null; }
	}
	public Notification Notification {
		get { return GetNotification(); }
	}
	/// <summary>
	/// Redeemed or transient achievements never show progress; an incomplete one follows the
	/// definition's ShowProgress flag.
	/// </summary>
	public bool ShowProgress {
		get {
			if (Redeemed) { return false; }
			if (Achievement.Transient) { return false; }
			if (Complete) { return Achievement.Redeemable; }	// Only show progress for redeemable achievements after complete
			return Achievement.ShowProgress;
		}
	}
	public float ProgressFraction {
		get {
			// A goal of 0 or less yields 0. For example, progress 3 of goal 4 gives 0.75, which
			// ProgressPercent rounds to 75.
			float goal = (float)Achievement.Goal;
			return goal > 0f ? (float)Progress / goal : 0f;
		}
	}
	public int ProgressPercent {
		get { return Mathf.RoundToInt(ProgressFraction * 100f); }
	}
	public bool ShowProgressNotification {
		get {
			if (Complete) { return false; }
			Achievement achievement = Achievement;

			// Only display notifications when parent achievement is complete
			if (HasParent && !Parent.Complete) { return false; }

			// A missing definition or an interval of 0 or less turns these notifications off.
			// Otherwise they fire at multiples of the interval, including 0; for example, interval
			// 5 shows at progress 5 and 10 but not at 7.
			int interval = (achievement != null) ? achievement.ProgressNotificationInterval : 0;
			if (interval <= 0) { return false; }
			return Progress % interval == 0;
		}
	}

	/// <summary>
	/// Delegate form of GameOverCompareTo for use with List.Sort.
	/// </summary>
	public static System.Comparison<PlayerAchievement> GameOverComparison = delegate(PlayerAchievement a, PlayerAchievement b){
    	return a.GameOverCompareTo(b);
	};

	#region Constructors

	public PlayerAchievement() {
	}

	public PlayerAchievement(string achievementId) {
		this.AchievementId = achievementId;
	}

	public virtual PlayerAchievement Clone() {
		return new PlayerAchievement() {
			AchievementId = this.AchievementId,
			Progress = this.Progress,
			Complete = this.Complete
		};
	}

	#endregion

	#region Sorting

	public int CompareTo(PlayerAchievement other) {
		float sortValue = SortValue(this);
		float otherSortValue = SortValue(other);

		// Equal sort values fall back to AchievementId string order, so distinct ids never compare
		// as equal.
		if (sortValue == otherSortValue) {
			return AchievementId.CompareTo(other.AchievementId);
		} else if (sortValue < otherSortValue) {
			return -1;
		} else {
			return 1;
		}
	}

	public int GameOverCompareTo(PlayerAchievement other) {
		float sortValue = GameOverSortValue(this);
		float otherSortValue = GameOverSortValue(other);
		
		// Unlike CompareTo, there is no tie-break here, so equal values compare as 0.
		if (sortValue == otherSortValue) {
			return 0;
		} else if (sortValue < otherSortValue) {
			return -1;
		} else {
			return 1;
		}
	}

	/// <summary>
	/// Values are: incomplete primary -10, unredeemed complete redeemable -5, incomplete secondary
	/// -ProgressFraction, completed primary its SortOrder, other completed 10. For example, a
	/// secondary at 40% gives -0.4 and sorts before one at 10% (-0.1).
	/// </summary>
	private static float SortValue(PlayerAchievement p) {
		Achievement achievement = p.Achievement;
		
		if (!p.Complete && achievement.Primary) {
			return -10;											// Incomplete primary achievements first
		} else if (p.Complete && achievement.Redeemable && !p.Redeemed) {
			return -5;											// Unredeemed completed redeemable achievements second
		} else if (p.Complete) {
			return achievement.Primary ? achievement.SortOrder : 10f;	// Completed primary achievements by sort order, other completed achievements after
		} else {
			return -p.ProgressFraction;								// Incomplete secondary achievements sort by unlock progress
		}
	}

	/// <summary>
	/// Incomplete records score -ProgressFraction, which stays at or above -1 while Progress is
	/// within the goal, so they sort after the completed kinds (-10, -5, -2).
	/// </summary>
	private static float GameOverSortValue(PlayerAchievement p) {
		Achievement achievement = p.Achievement;
		
		if (p.Complete && achievement.Primary) {
			return -10;						// Completed primary achievements first
		} else if (p.Complete && achievement.Redeemable && !p.Redeemed) {
			return -5;						// Completed redeemable achievements next
		} else if (p.Complete) {
			return -2;						// Other completed achievements next
		} else {
			return -p.ProgressFraction;		// Incomplete achievements last (by unlock progress)
		}
	}

	#endregion

	#region Reset

	public void Reset() {
		Progress = 0;
		Complete = false;
		Redeemed = false;
	}

	public void ResetProgress() {
		Progress = 0;
	}

	public void ResetComplete() {
		Complete = false;
	}

	#endregion

	#region Progress

	public void AddProgress(int amount=1) {
		// Without a definition the goal is 1. The result is clamped to 0..goal, so progress 9 plus
		// 5 with goal 10 stops at 10, and negative amounts stop at 0.
		int goal = (this.Achievement != null) ? this.Achievement.Goal : 1;
		Progress = Mathf.Clamp(Progress + amount, 0, goal);
	}

	public void SetComplete() {
		// The early return keeps linked progress and the analytics event from repeating on a
		// second call.
		if (Complete) { return; }
		Complete = true;
		AddLinkedAchievementProgress();
		if (Achievement.SaveComplete) {
			SendCompleteAnalyticsEvent();
		}
	}

	public void RedeemReward() {
		if (Redeemed || !Achievement.Redeemable) { return; }
		// Coins take precedence: when both rewards are set, only the coins are added.
		if (Achievement.Coins > 0) {
			Singleton<AccountManager>.Instance.Account.AddCoins(Achievement.Coins);
		} else if (Achievement.Lives > 0) {
			Singleton<AccountManager>.Instance.Account.AddLives(Achievement.Lives);
		}
		Redeemed = true;
		Singleton<AchievementManager>.Instance.SavePlayerAchievements();
		SendRedeemAnalyticsEvent();
	}

	private Notification GetNotification() {
		GameObject template = Singleton<AchievementManager>.Instance.NotificationTemplate;
		// Each read of Notification takes a new object from the pool. Incomplete records show
		// Name, a line break and a count such as "3/10", and only completed ones play a sound.
		GameObject notificationObject = Singleton<ObjectPool>.Instance.GetObject(template, false);
		Notification notification = notificationObject.GetComponent<Notification>();
		if (Complete) {
			notification.Text = Name;
			notification.PlaySound = true;
		} else {
			notification.Text = Name + "\n" + Progress + "/" + Achievement.Goal;
			notification.PlaySound = false;
		}
		return notification;
	}

	private void AddLinkedAchievementProgress() {
		foreach (Achievement achievement in Achievement.LinkedAchievements) {
			achievement.AddProgress();
		}
	}

	#endregion

	#region Analytics

	private void SendCompleteAnalyticsEvent() {
		AchievementCompleteEvent analyticsEvent = new AchievementCompleteEvent();
		analyticsEvent.AchievementId = AchievementId;
		Singleton<AnalyticsManager>.Instance.LogEvent(analyticsEvent, false);
	}

	private void SendRedeemAnalyticsEvent() {
		AchievementRedeemEvent analyticsEvent = new AchievementRedeemEvent();
		analyticsEvent.AchievementId = AchievementId;
		analyticsEvent.RewardCoins = Achievement.Coins;
		analyticsEvent.RewardLives = Achievement.Lives;
		Singleton<AnalyticsManager>.Instance.LogEvent(analyticsEvent, false);
	}

	#endregion

	#region Serialization

	public void ToJson(JsonWriter writer) {
		// Transient achievements write nothing, so the caller's writer gets no entry for them.
		if (Achievement.Transient) { return; }

		writer.WriteObjectStart();
		writer.WritePropertyName("AchievementId");
		writer.Write(AchievementId);
		writer.WritePropertyName("Progress");
		writer.Write(Progress);
		writer.WritePropertyName("Complete");
		writer.Write(Complete);
		writer.WritePropertyName("Redeemed");
		writer.Write(Redeemed);
		writer.WriteObjectEnd();
	}

	public void FromJson(JsonData data) {
		// Missing Progress, Complete or Redeemed keys keep their current values.
		AchievementId = (string)data["AchievementId"];
		if (data["Progress"] != null) { Progress = (int)data["Progress"]; }
		if (data["Complete"] != null) { Complete = (bool)data["Complete"]; }
		if (data["Redeemed"] != null) { Redeemed = (bool)data["Redeemed"]; }
	}

	#endregion
}
