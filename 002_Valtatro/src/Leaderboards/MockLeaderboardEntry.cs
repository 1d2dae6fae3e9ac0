/*
 * Holds the inspector data for one MockLeaderboardEntry row.
 */
using UnityEngine;

namespace Leaderboards
{
    public class MockLeaderboardEntry : MonoBehaviour
    {

        public string Name;
        public int Score;
        public string Icon;

    }
}
