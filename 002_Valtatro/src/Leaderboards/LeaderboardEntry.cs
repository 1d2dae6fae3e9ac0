/*
 * One row of a leaderboard. Rows on social boards that are not the local player count as friends,
 * who can be passed once. Passing records it with the leaderboard manager, grants an achievement
 * and logs an analytics event.
 */
using System;
using UnityEngine;

namespace Leaderboards
{
	public class LeaderboardEntry : IComparable<LeaderboardEntry>
	{
		public string Id;
		public string Name;
		public int Score;
		public int Rank;
		public bool Local;
		public LeaderboardIcon Icon;
		public Leaderboard Leaderboard;
		
		public bool Friend
		{
			get
			{
				return Leaderboard.Social && !Local;
			}
		}

		public bool CanPass
		{
			get
			{
				return Friend && !Passed;
			}
		}

		public bool Passed
		{
			get
			{
				return Singleton<LeaderboardManager>.Instance.PlayerPasses.HasPassed(this);
			}
		}
		
		public void Pass()
		{
			Singleton<LeaderboardManager>.Instance.PlayerPasses.Pass(this);
			
			Singleton<AchievementManager>.Instance.AddLeaderboardAchievement("passFriend", Name, Score);
			SendPassFriendAnalyticsEvent();
		}
		
		/// <summary>
		/// Orders higher scores first and breaks ties by name; a null other sorts before this
		/// entry.
		/// </summary>
		public int CompareTo(LeaderboardEntry other)
		{
			if (other == null)
				return 1;
			if (Score > other.Score)
				return -1;
			if (Score < other.Score)
				return 1;

			return Name.CompareTo(other.Name);
		}

		private void SendPassFriendAnalyticsEvent()
		{
			PassFriendEvent passFriendEvent = new PassFriendEvent();
			passFriendEvent.FriendHighScore = Score;
			Singleton<AnalyticsManager>.Instance.LogEvent(passFriendEvent, false);
		}
	}
}
