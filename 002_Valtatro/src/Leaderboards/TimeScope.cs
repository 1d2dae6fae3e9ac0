/// <summary>
/// Period of a leaderboard. The int value is passed straight to GooglePlayManager.LoadScores.
/// </summary>
public enum TimeScope
{
	Today,
	Week,
	AllTime
}
