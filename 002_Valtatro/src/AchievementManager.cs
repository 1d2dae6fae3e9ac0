/*
 * Central lookup for achievement definitions and the gateway to the player's saved achievement
 * state. Awake builds an Id-to-definition map and a group map from the Achievements list, then
 * creates and loads PlayerAchievements, so definitions are indexed before player data is loaded.
 * Progress, completion, redemption, reset and save calls are forwarded to PlayerAchievements.
 * Group progress spreads one call across every member of a group.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchievementManager : Singleton<AchievementManager> {
	public List<Achievement> Achievements = new List<Achievement>();

	public float BigAirTime1 = 2;
	public float BigAirTime2 = 3;
	public float BigAirTime3 = 4;

	private Dictionary<string, Achievement> achievementMap;
	private Dictionary<string, List<Achievement>> groupMap;
	public GameObject NotificationTemplate;

	public PlayerAchievements PlayerAchievements { get; private set; }

	private void Awake() {
		PopulateAchievementMap();
		PopulateGroupMap();
		LoadPlayerAchievements();
	}

	public bool HasAchievement(string id) {
		return achievementMap.ContainsKey(id);
	}

	public Achievement GetAchievement(string id) {
		if (!HasAchievement(id)) { return null; }
		return achievementMap[id];
	}

	public PlayerAchievement GetPlayerAchievement(string id) {
		return PlayerAchievements.GetPlayerAchievement(id);
	}

	public void AddAchievementProgress(string id, int amount=1) {
		PlayerAchievements.AddAchievementProgress(id, amount);
	}

	/// <summary>
	/// Unknown group ids are ignored; otherwise each achievement in the group gets the same amount,
	/// in Achievements list order.
	/// </summary>
	public void AddGroupProgress(string id, int amount=1) {
		if (!groupMap.ContainsKey(id)) { return; }

		List<Achievement> group = groupMap[id];
		foreach (Achievement achievement in group) {
			PlayerAchievements.AddAchievementProgress(achievement.Id, amount=amount);
		}
	}

	public void CompleteAchievement(string id) {
		PlayerAchievements.CompleteAchievement(id);
	}

	public void CompleteAchievement(PlayerAchievement playerAchievement) {
		PlayerAchievements.CompleteAchievement(playerAchievement);
	}

	/// <summary>
	/// False when no player record exists for the id.
	/// </summary>
	public bool IsAchievementComplete(string id) {
		PlayerAchievement playerAchievement = PlayerAchievements.GetPlayerAchievement(id);
		return playerAchievement != null && playerAchievement.Complete;
	}

	/// <summary>
	/// Builds a fresh record whose Id includes the friend's name and score, and completes it right
	/// away.
	/// </summary>
	public void AddLeaderboardAchievement(string achievementId, string friendName, int friendScore) {
		LeaderboardAchievement playerAchievement = new LeaderboardAchievement(achievementId, friendName, friendScore);
		CompleteAchievement(playerAchievement);
	}

	public void RedeemReward(string id) {
		PlayerAchievement playerAchievement = PlayerAchievements.GetPlayerAchievement(id);
		playerAchievement.RedeemReward();
	}

	public void ResetPlayerAchievements() {
		PlayerAchievements.Reset();
	}

	public void SavePlayerAchievements() {
		PlayerAchievements.Save();
	}

	private void PopulateAchievementMap() {
		achievementMap = new Dictionary<string, Achievement>();
		foreach (Achievement achievement in Achievements) {
			// Dictionary.Add throws ArgumentException if two achievements share an Id.
			achievementMap.Add(achievement.Id, achievement);
		}
	}

	private void PopulateGroupMap() {
		groupMap = new Dictionary<string, List<Achievement>>();
		foreach (Achievement achievement in Achievements) {
			string groupId = achievement.GroupId;
			// Achievements with a null or empty GroupId belong to no group.
			if (groupId == null || groupId.Length <= 0) { continue; }
			if (!groupMap.ContainsKey(groupId)) {
				groupMap.Add(groupId, new List<Achievement>());
			}
			List<Achievement> group = groupMap[groupId];
			group.Add(achievement);
		}
	}

	private void LoadPlayerAchievements() {
		PlayerAchievements = new PlayerAchievements();
		PlayerAchievements.Load();
	}
}
