/*
 * A provider that is always available and connects on request. Refresh rebuilds each
 * MockLeaderboard child and then publishes the merged entries.
 */
using UnityEngine;

namespace Leaderboards
{
    public class MockLeaderboardProvider : LeaderboardProvider
    {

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
            Connected = true;
        }

        public override void Refresh()
        {
            foreach (Leaderboard leaderboard in Leaderboards)
            {
                MockLeaderboard mockLeaderboard = leaderboard as MockLeaderboard;
                // Leaderboards of other types give null from the cast and are skipped.
                if (mockLeaderboard)
                {
                    mockLeaderboard.Refresh(this);
                }
            }

            UpdateEntries();
        }

        public override void SubmitScore(int score)
        {
            // Nothing to submit
        }

    }
}
