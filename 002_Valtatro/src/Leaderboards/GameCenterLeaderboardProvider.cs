/*
 * Adds nothing; all behaviour comes from LeaderboardProvider.
 */
using UnityEngine;

namespace Leaderboards
{
	public class GameCenterLeaderboardProvider : LeaderboardProvider
	{
	}
}
