/*
 * Player achievement for beating a friend on a leaderboard, keyed by the base achievement id plus
 * the friend's name and score.
 */
using UnityEngine;

public class LeaderboardAchievement : PlayerAchievement {
	public string FriendName;
	public int FriendScore;
	private const string stripQuotes = "\u200E|“|”|\u202A|\u202C";

	public LeaderboardAchievement() : base() { }

	public LeaderboardAchievement(string achievementId, string friendName, int friendScore) : base(achievementId) {
		// Removes every match of the stripQuotes pattern from the name before storing it.
		FriendName = System.Text.RegularExpressions.Regex.Replace(friendName, stripQuotes, string.Empty);
		FriendScore = friendScore;
	}

	public override string Id {
		// For example, id "beat", name "Ana" and score 120 give "beatAna120", so each pairing of
		// friend and score is a separate record.
		get { return AchievementId + FriendName + FriendScore; }
	}

	public override string Description {
		get { return FriendName; }
	}

	public override PlayerAchievement Clone() {
		return new LeaderboardAchievement(AchievementId, FriendName, FriendScore) {
			Progress = Progress,
			Complete = Complete
		};
	}
}
