/*
 * Fills a leaderboard from MockLeaderboardEntry child components, ranking them in the order they
 * are found and replacing Entries on each Refresh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Leaderboards
{
    public class MockLeaderboard : Leaderboard
    {

        public void Refresh(MockLeaderboardProvider provider)
        {
            MockLeaderboardEntry[] entryArray = GetComponentsInChildren<MockLeaderboardEntry>();
            List<LeaderboardEntry> entryList = new List<LeaderboardEntry>();

            foreach (MockLeaderboardEntry entry in entryArray)
            {
                LeaderboardEntry leaderboardEntry = new LeaderboardEntry();
                leaderboardEntry.Name = entry.Name;
                leaderboardEntry.Score = entry.Score;
                leaderboardEntry.Rank = entryList.Count + 1;
                leaderboardEntry.Icon = LeaderboardIcon.Get(entry.Icon);
                // For provider Name "Mock" and an entry named "Racer" with score 120 at rank 1,
                // the id is "MockRacer120_1".
                leaderboardEntry.Id = provider.Name + leaderboardEntry.Name + leaderboardEntry.Score + "_" + leaderboardEntry.Rank;
                leaderboardEntry.Local = false;
                leaderboardEntry.Leaderboard = this;

                entryList.Add(leaderboardEntry);
            }

            Entries = entryList;
        }

    }
}
