/*
 * Feeds Google Play scores into the base provider's leaderboards. Refresh queues the leaderboards
 * and requests their scores one at a time, and each success or failure callback advances the
 * queue. While a request is outstanding, refreshing stays non-null, which blocks new refreshes.
 * The success callback does not say which board it belongs to, so results are attached to the
 * refreshing board, which relies on this one-at-a-time order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Leaderboards
{
	public class GooglePlayLeaderboardProvider : LeaderboardProvider
	{
		/// <summary>
		/// Set by Connect and cleared by the next sign-in change, so repeated Connect calls start
		/// only one authentication.
		/// </summary>
		bool connecting;
		Queue<Leaderboard> pending;
		Leaderboard refreshing;

		protected override void Awake()
		{
			base.Awake();
			
			Connected = Singleton<GooglePlayManager>.Instance.SignedIn;

			Singleton<GooglePlayManager>.Instance.SignedInChange += OnSignedInChange;
			Singleton<GooglePlayManager>.Instance.LoadScoresSucceeded += OnScoresLoaded;
			Singleton<GooglePlayManager>.Instance.LoadScoresFailed += OnScoresFailed;
		}

		public override bool IsAvailable()
		{
			return true;
		}

		public override bool ShowConnectButton()
		{
			return true;
		}

		public override void Connect()
		{
			if (connecting)
				return;

			connecting = true;
			Singleton<GooglePlayManager>.Instance.Authenticate();
		}

		public override void Refresh()
		{
			if (!Connected)
				return;
			if (connecting || refreshing != null)
				return;
			
			Debug.Log("Refreshing Google Play Provider");

			pending = new Queue<Leaderboard>(Leaderboards);
			RefreshNextPending ();
		}

		public override void SubmitScore(int score)
		{
			if (!Connected)
				return;
			
			List<string> ids = GetUniqueProviderIds ();
			foreach (string id in ids)
				Singleton<GooglePlayManager>.Instance.SubmitScore (id, score);
		}

		void OnSignedInChange()
		{
			connecting = false;
			Connected = Singleton<GooglePlayManager>.Instance.SignedIn;
		}

		void RefreshNextPending()
		{
			// An empty queue ends the refresh by clearing refreshing.
			if (pending.Count == 0) 
			{
				refreshing = null;
				return;
			}
				
			refreshing = pending.Dequeue();
			Singleton<GooglePlayManager>.Instance.LoadScores (refreshing.ProviderId, (int)refreshing.TimeScope, refreshing.Social, refreshing.PersonalWindow);
		}

		void OnScoresLoaded(List<GPGScore> scores)
		{
			Debug.Log("Received Google Play Leaderboard Scores!");

			List<LeaderboardEntry> entries = new List<LeaderboardEntry> ();
			foreach (GPGScore score in scores)
			{
				LeaderboardEntry entry = new LeaderboardEntry();
				entry.Name = score.displayName;
				entry.Score = (int)score.value;
				entry.Rank = (int)score.rank;
				entry.Icon = GooglePlayLeaderboardIcon.Get(score.avatarUrl);
				entry.Id = score.playerId + entry.Score + entry.Rank;
				entry.Local = score.playerId == Singleton<GooglePlayManager>.Instance.PlayerId;
				entry.Leaderboard = refreshing;

				entries.Add(entry);

				Debug.Log("Added Google Play Leaderboard Entry:   ID = " + entry.Id + ", Name = " + entry.Name +
					", Score = " + entry.Score + ", Rank = " + entry.Rank + ", Icon = " + entry.Icon.Url + ", Avatar URL = " + score.avatarUrl);
			}

			// Sorted by score, highest first, then by name; the assignment raises the
			// leaderboard's Changed event.
			entries.Sort();
			refreshing.Entries = entries;
			UpdateEntries();
			RefreshNextPending();
		}

		void OnScoresFailed(string leaderboardId, string error)
		{
			RefreshNextPending();
		}
	}
}
