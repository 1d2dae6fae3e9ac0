// Stand-in for the Google Play Games sign-in and leaderboard service (the plugin's manager); scores are kept in memory.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Signs in one local player and keeps that player's best score per leaderboard. LeaderboardIds
/// are the boards the service knows (set in the scene); any other id fails to load.
/// </summary>
public class GooglePlayManager : MonoBehaviour
{
	public string[] LeaderboardIds = new string[0];
	public string DisplayName = "Player";

	public bool SignedIn { get; private set; }
	public string PlayerId { get; private set; }

	public event System.Action SignedInChange;
	public event Action<List<GPGScore>> LoadScoresSucceeded;
	public event Action<string, string> LoadScoresFailed;
	public event Action<string> ProfileImageLoaded;

	readonly Dictionary<string, long> best = new Dictionary<string, long>();

	public void Authenticate()
	{
		SignedIn = true;
		PlayerId = "local";
		if (SignedInChange != null)
			SignedInChange();
	}

	public void SubmitScore(string leaderboardId, int score)
	{
		long current;
		if (Array.IndexOf(LeaderboardIds, leaderboardId) < 0)
			return;
		if (!best.TryGetValue(leaderboardId, out current) || score > current)
			best[leaderboardId] = score;
	}

	/// <summary>
	/// Answers the local player's entry (rank 1) or an empty list; the time scope, social and
	/// window flags do not change a one-player board.
	/// </summary>
	public void LoadScores(string leaderboardId, int timeScope, bool social, bool personalWindow)
	{
		if (Array.IndexOf(LeaderboardIds, leaderboardId) < 0)
		{
			if (LoadScoresFailed != null)
				LoadScoresFailed(leaderboardId, "Unknown leaderboard " + leaderboardId);
			return;
		}
		List<GPGScore> scores = new List<GPGScore>();
		long value;
		if (best.TryGetValue(leaderboardId, out value))
			scores.Add(new GPGScore { displayName = DisplayName, value = value, rank = 1, playerId = PlayerId });
		if (LoadScoresSucceeded != null)
			LoadScoresSucceeded(scores);
	}

	public void LoadProfileImage(string url)
	{
		// The local player has no avatar, so no file is written and ProfileImageLoaded is not raised.
	}
}
